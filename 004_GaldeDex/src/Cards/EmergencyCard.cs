using System;
using System.Collections.Generic;
using System.Linq;
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public class EmergencyCard : AllAccessCard
    {
        public byte Version { get; protected set; }
        public IEnumerable<SharedRoom> SharedRooms { get; protected set; }
        public IEnumerable<Light> Lights { get; protected set; }

        public EmergencyCard() { }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes)) return false;
            Version = bytes[0][8];
            SharedRooms = CardsUtils.GetSharedFromByte(bytes[0][15]).Select(sr => (SharedRoom)sr);
            // Lights are stored as bit positions in block 1 byte 13; at most three bits are
            // allowed.
            Lights = CardsUtils.GetSharedFromByte(bytes[1][13]).Select(l => (Light)l);
            return AllAccessType == AllAccessCardType.EmergencyCard
                && CardsUtils.CheckAllAccessCardVersion(Version)
                && CardsUtils.CheckLights(Lights);
        }
    }
}
