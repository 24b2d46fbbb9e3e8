/*
 * Accepts a shared-door settings card only of the Gate kind; it carries no further fields.
 */
namespace GaldeDex.Cards
{
    public class GateCard : SharedDoorCard
    {
        public GateCard()
            : base()
        {
        }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            return base.LoadFromBytes(bytes) && SharedDoorType == SharedDoorType.Gate;
        }
    }
}
