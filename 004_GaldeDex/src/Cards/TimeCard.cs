/*
 * Reads a TimeCard-type card, taking a timestamp from block 0 bytes 10 down to 4 with 9 skipped
 * and a card number from bytes 12 to 14; only the number is validated.
 */
using System;
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public class TimeCard : IxdezoCard
    {
        public DateTime Time { get; protected set; }

        public TimeCard() : base()
        {
        }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || Type != CardType.TimeCard)
                return false;

            Time = CardsUtils.FullTimeFromBytes(bytes[0][10], bytes[0][8], bytes[0][7],
                                                    bytes[0][6], bytes[0][5], bytes[0][4]);
            Number = CardsUtils.SixDigitsNumberFrom3Bytes(bytes[0][12], bytes[0][13], bytes[0][14]);

            return Number.CheckCardNumber();
        }
    }
}
