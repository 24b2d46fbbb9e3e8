/*
 * Accepts a Group-kind settings card, reading the building from byte 5 and the group from byte 15
 * of block 0, and succeeds only if both ids check out.
 */
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public class GroupCard : SettingsCard
    {
        public byte Building { get; protected set; }
        public byte Group { get; protected set; }

        public GroupCard()
            : base()
        {
        }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || SettingsType != SettingsCardType.Group)
                return false;

            Building = bytes[0][5];
            Group = bytes[0][15];

            return Building.CheckBuildingId() && Group.CheckGroupId();
        }
    }
}
