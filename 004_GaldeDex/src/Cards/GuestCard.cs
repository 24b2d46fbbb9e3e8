using GaldeDex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GaldeDex.Cards
{
    public class GuestCard : IxdezoCard
    {
        public byte Building { get; protected set; }
        public IEnumerable<int> Rooms { get; protected set; }
        public IEnumerable<InnerDoor> InnerDoors { get; protected set; }
        public IEnumerable<SharedRoom> SharedRooms { get; protected set; }
        public DateTime From { get; protected set; }
        public DateTime Until { get; protected set; }
        public bool CannotOpenDeadbolt { get; protected set; }
        public bool IsCancelCard { get; protected set; }
        public int CancelledCardNumber { get; protected set; }

        public GuestCard() { }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            // Block 2 byte 8 is the deadbolt flag and must be 0 or 1.
            if (!base.LoadFromBytes(bytes) || Type != CardType.GuestCard
                || bytes[2][8] > 1) return false;
            // A value of 1 in block 0 byte 4 marks a cancel card, which carries the number of the
            // cancelled card in bytes 12 to 14.
            if (IsCancelCard = bytes[0][4] == 1)
                CancelledCardNumber = CardsUtils.SixDigitsNumberFrom3Bytes(bytes[0][12], bytes[0][13], bytes[0][14]);
            Building = bytes[0][5];
            // Rooms are given as floor times 100 plus room byte: floor 3 and byte 5 make room 305.
            // The room bytes are raw, not BCD.
            var floor = bytes[0][6] * 100;
            // Up to eight room bytes are read, stopping at the first zero.
            Rooms = bytes[2].Take(8).TakeWhile(b => b != 0).Select(b => floor + b);
            InnerDoors = CardsUtils.GetSharedFromByte(bytes[0][8]).Select(id => (InnerDoor)id);
            Number = CardsUtils.SixDigitsNumberFrom3Bytes(bytes[0][9], bytes[0][10], bytes[0][11]);
            SharedRooms = CardsUtils.GetSharedFromByte(bytes[0][15]).Select(sr => (SharedRoom)sr);
            // Dates are stored in reverse order, second first and year last, in block 1 bytes 0 to
            // 5 for From and 6 to 11 for Until.
            From = CardsUtils.FullTimeFromBytes(bytes[1][5], bytes[1][4], bytes[1][3], bytes[1][2], bytes[1][1], bytes[1][0]);
            // The stored start date is 100 days before the real one.
            From = From.AddDays(100);
            Until = CardsUtils.FullTimeFromBytes(bytes[1][11], bytes[1][10], bytes[1][9], bytes[1][8], bytes[1][7], bytes[1][6]);
            CannotOpenDeadbolt = bytes[2][8] == 1;
            return CardsUtils.CheckCardNumber(Number) && CardsUtils.CheckBuildingId(Building)
                && CardsUtils.CheckRoomsNumbers(Rooms) && CardsUtils.CheckInnerDoors(InnerDoors)
                && (!IsCancelCard || CardsUtils.CheckCardNumber(CancelledCardNumber));
        }
    }
}
