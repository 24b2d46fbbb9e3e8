using System;
using System.Collections.Generic;
using System.Linq;
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    /// <summary>
    /// Base class for service cards. The subtype byte in block 0 byte 5 is a single bit (1, 2, 4 or
    /// 8), so combined bits give Unknown and are rejected.
    /// </summary>
    public abstract class AccessCard : IxdezoCard
    {
        public AccessCardType AccessType { get; protected set; }
        public IEnumerable<SharedRoom> SharedRooms { get; protected set; }
        public IEnumerable<Light> Lights { get; protected set; }
        public bool IsCancelCard { get; protected set; }
        public int CancelledCardNumber { get; protected set; }

        public AccessCard() => AccessType = AccessCardType.Unknown;

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || Type != CardType.AccessCard) return false;
            // Cancel cards carry the cancelled number in block 0 bytes 12 to 14, and it must also
            // be six digits.
            if (IsCancelCard = (bytes[0][4] == 1))
                CancelledCardNumber = CardsUtils.SixDigitsNumberFrom3Bytes(bytes[0][12], bytes[0][13], bytes[0][14]);
            AccessType = CardsUtils.GetAccessType(bytes[0][5]);
            Number = CardsUtils.SixDigitsNumberFrom3Bytes(bytes[0][9], bytes[0][10], bytes[0][11]);
            SharedRooms = CardsUtils.GetSharedFromByte(bytes[0][15]).Select(sr => (SharedRoom)sr);
            Lights = CardsUtils.GetSharedFromByte(bytes[1][13]).Select(l => (Light)l);
            return AccessType != AccessCardType.Unknown && CardsUtils.CheckCardNumber(Number)
                && CardsUtils.CheckLights(Lights) && (!IsCancelCard || CardsUtils.CheckCardNumber(CancelledCardNumber));
        }
    }
}
