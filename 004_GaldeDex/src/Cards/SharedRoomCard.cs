/*
 * Accepts a SharedRoom-kind settings card and derives its room id from byte 5 of block 0.
 */
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public class SharedRoomCard : SettingsCard
    {
        public byte RoomID { get; protected set; }

        public SharedRoomCard()
            : base()
        {
        }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || SettingsType != SettingsCardType.SharedRoom)
                return false;

            // The stored value minus 3: a stored 4 gives room 1.
            RoomID = (byte)(bytes[0][5] - 3);

            return RoomID.CheckSharedRoomId();
        }
    }
}
