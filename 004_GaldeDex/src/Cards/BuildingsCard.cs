using GaldeDex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GaldeDex.Cards
{
    public class BuildingsCard : AccessCard
    {
        public IEnumerable<byte> Buildings { get; protected set; }
        public DateTime From { get; protected set; }
        public DateTime Until { get; protected set; }

        public BuildingsCard() { }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || AccessType != AccessCardType.Buildings) return false;
            var buildings = new List<byte>();
            // Two bitmask bytes cover buildings 1 to 8 and 9 to 16: bit 1 of the second byte is
            // building 9.
            for (int i = 0; i < 2; ++i)
                if (bytes[0][6 + i] != 0)
                    buildings.AddRange(CardsUtils.GetSharedFromByte(bytes[0][6 + i]).Select(b => (byte)(b + 8 * i)));
            Buildings = buildings;
            From = CardsUtils.FullTimeFromBytes(bytes[1][5], bytes[1][4], bytes[1][3], bytes[1][2], bytes[1][1], bytes[1][0]);
            // As on guest and maintenance cards, the stored start date is 100 days before the real one.
            From = From.AddDays(100);
            Until = CardsUtils.FullTimeFromBytes(bytes[1][11], bytes[1][10], bytes[1][9], bytes[1][8], bytes[1][7], bytes[1][6]);
            // At most eight buildings in total pass, even though the masks can mark up to sixteen.
            return CardsUtils.CheckBuildingsIds(Buildings);
        }
    }
}
