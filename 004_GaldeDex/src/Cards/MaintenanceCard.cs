using System;
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public class MaintenanceCard : AccessCard
    {
        public byte Building { get; protected set; }
        public int RoomNumber { get; protected set; }
        public byte OpensLeft { get; protected set; }
        public DateTime From { get; protected set; }
        public DateTime Until { get; protected set; }

        public MaintenanceCard() { }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || AccessType != AccessCardType.Room) return false;
            Building = bytes[0][6];
            // Both bytes are raw, not BCD: floor 0x0C and room 0x05 make room 1205.
            RoomNumber = bytes[0][7] * 100 + bytes[0][8];
            From = CardsUtils.FullTimeFromBytes(bytes[1][5], bytes[1][4], bytes[1][3], bytes[1][2], bytes[1][1], bytes[1][0]);
            // As on guest cards, the stored start date is 100 days before the real one.
            From = From.AddDays(100);
            Until = CardsUtils.FullTimeFromBytes(bytes[1][11], bytes[1][10], bytes[1][9], bytes[1][8], bytes[1][7], bytes[1][6]);
            // OpensLeft is not range-checked.
            OpensLeft = bytes[1][12];
            return CardsUtils.CheckBuildingId(Building) && CardsUtils.CheckRoomNumber(RoomNumber);
        }
    }
}
