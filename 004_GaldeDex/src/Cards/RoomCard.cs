/*
 * Accepts a Room-kind settings card, reading building, room number and inner door type from block
 * 0, then validating all three.
 */
using System;
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public class RoomCard : SettingsCard
    {
        public byte Building { get; protected set; }
        public Int32 RoomNumber { get; protected set; }
        public InnerDoor DoorType { get; protected set; }

        public RoomCard()
            : base()
        {
            DoorType = InnerDoor.Unknown;
        }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || SettingsType != SettingsCardType.Room)
                return false;

            Building = bytes[0][5];
            // Byte 6 gives the hundreds and byte 7 the rest: 3 and 12 give room 312.
            RoomNumber = bytes[0][6] * 100 + bytes[0][7];
            DoorType = bytes[0][15].GetDoorType();

            // Standart is accepted without calling CheckInnerDoor.
            return Building.CheckBuildingId() && RoomNumber.CheckRoomNumber() &&
                   (DoorType == InnerDoor.Standart || DoorType.CheckInnerDoor());
        }
    }
}
