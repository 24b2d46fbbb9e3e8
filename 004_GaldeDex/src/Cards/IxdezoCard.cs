using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    /// <summary>
    /// Base of every card kind. Block 0 starts with the hotel key (bytes 0 to 2, BCD) and the card
    /// type (byte 3); subclasses read the rest of their layout.
    /// </summary>
    public abstract class IxdezoCard
    {
        public int HotelKey { get; protected set; }
        public CardType Type { get; protected set; }
        public int Number { get; protected set; }

        public virtual bool LoadFromBytes(byte[][] bytes)
        {
            HotelKey = CardsUtils.SixDigitsNumberFrom3Bytes(bytes[0][0], bytes[0][1], bytes[0][2]);
            Type = CardsUtils.GetCardType(bytes[0][3]);
            return CardsUtils.CheckHotelKey(HotelKey);
        }
    }
}
