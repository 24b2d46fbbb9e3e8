/*
 * Accepts a shared-door settings card only of the Floor kind, reading the building from byte 5 and
 * the floor from byte 6 of block 0.
 */
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public class FloorCard : SharedDoorCard
    {
        public byte Building { get; protected set; }
        public byte Floor { get; protected set; }

        public FloorCard()
            : base()
        {
        }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || SharedDoorType != SharedDoorType.Floor)
                return false;

            Building = bytes[0][5];
            Floor = bytes[0][6];

            // Both must pass, so a valid building with a bad floor still fails.
            return Building.CheckBuildingId() && Floor.CheckFloor();
        }
    }
}
