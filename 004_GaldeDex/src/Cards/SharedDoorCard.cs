/*
 * Requires a SharedDoor-kind settings card and reads its door kind from byte 15 of block 0.
 */
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public abstract class SharedDoorCard : SettingsCard
    {
        public SharedDoorType SharedDoorType { get; protected set; }

        protected SharedDoorCard()
            : base()
        {
            SharedDoorType = SharedDoorType.Unknown;
        }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || SettingsType != SettingsCardType.SharedDoor)
                return false;

            // The kind is stored before the test, so an Unknown read is kept even when false is
            // returned.
            return (SharedDoorType = bytes[0][15].GetSharedDoor()) != SharedDoorType.Unknown;
        }
    }
}
