/*
 * Accepts a shared-door settings card only of the Building kind, then reads its building id from
 * byte 5 of block 0 and returns whether that id checks out.
 */
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public class BuildingCard : SharedDoorCard
    {
        public byte Building { get; protected set; }

        public BuildingCard()
            : base()
        {
        }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || SharedDoorType != SharedDoorType.Building)
                return false;

            Building = bytes[0][5];

            return Building.CheckBuildingId();
        }
    }
}
