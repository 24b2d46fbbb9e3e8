using System;
using System.Collections.Generic;
using System.Linq;
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public class MasterCard : AllAccessCard
    {
        public byte Version { get; protected set; }
        public IEnumerable<SharedRoom> SharedRooms { get; protected set; }
        public bool CannotOpenDeadbolt { get; protected set; }

        public MasterCard() { }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || bytes[2][8] > 1) return false;
            Version = bytes[0][8];
            // Bit positions in block 0 byte 15 give the shared rooms.
            SharedRooms = CardsUtils.GetSharedFromByte(bytes[0][15]).Select(sr => (SharedRoom)sr);
            CannotOpenDeadbolt = bytes[2][8] == 1;
            // Block 2 byte 8 is a flag and must be 0 or 1; any other value rejects the card.
            return AllAccessType == AllAccessCardType.MasterCard
                && CardsUtils.CheckAllAccessCardVersion(Version);
        }
    }
}
