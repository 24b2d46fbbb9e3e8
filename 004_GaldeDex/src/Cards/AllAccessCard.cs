using System;
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    /// <summary>
    /// Base class for emergency, blocking and master cards; the number is in bytes 4 to 6 of block
    /// 0 and the subtype in byte 7.
    /// </summary>
    public abstract class AllAccessCard : IxdezoCard
    {
        public AllAccessCardType AllAccessType { get; protected set; }

        public AllAccessCard() => AllAccessType = AllAccessCardType.Unknown;

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || Type != CardType.AllAccessCard) return false;
            Number = CardsUtils.SixDigitsNumberFrom3Bytes(bytes[0][4], bytes[0][5], bytes[0][6]);
            AllAccessType = CardsUtils.GetAllAccesType(bytes[0][7]);
            return AllAccessType != AllAccessCardType.Unknown && CardsUtils.CheckCardNumber(Number);
        }
    }
}
