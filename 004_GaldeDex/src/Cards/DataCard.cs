/*
 * Holds a data card built from values already known rather than parsed from card bytes, together
 * with the openings it carries; each Opening is an immutable record of one card's type, number and
 * time.
 */
using System;

namespace GaldeDex.Cards
{
    public class DataCard : IxdezoCard
    {
        public byte Building { get; }
        public Int32 RoomNumber { get; }
        public Opening[] Opens { get; }

        public DataCard(Int32 hotelKey, byte building, Int32 roomNumber, Opening[] opens)
        {
            HotelKey = hotelKey;
            // Set here because no LoadFromBytes runs for this card.
            Type = CardType.DataCard;

            Building = building;
            RoomNumber = roomNumber;
            Opens = opens;
        }
    }

    public class Opening
    {
        public readonly CardType cardType;
        public readonly Int32 cardNumber;
        public readonly DateTime time;

        public Opening(CardType cardType, Int32 cardNumber, DateTime time)
        {
            this.cardType = cardType;
            this.cardNumber = cardNumber;
            this.time = time;
        }
    }
}
