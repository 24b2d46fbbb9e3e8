namespace GaldeDex.Cards
{
    public class BlockingCard : AllAccessCard
    {
        /// <summary>
        /// Blocking cards have no fields beyond the base ones.
        /// </summary>
        public override bool LoadFromBytes(byte[][] bytes) =>
            base.LoadFromBytes(bytes) && AllAccessType == AllAccessCardType.BlockingCard;
    }
}
