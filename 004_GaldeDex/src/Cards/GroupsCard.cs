/*
 * Decodes a Groups-kind access card into up to eight group ids, two daily time windows laid out as
 * in FloorsCard, and a building id; only the building is validated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public class GroupsCard : AccessCard
    {
        public byte Building { get; protected set; }
        public IEnumerable<byte> Groups { get; protected set; }

        public DateTime From1 { get; protected set; }
        public DateTime Until1 { get; protected set; }
        public DateTime From2 { get; protected set; }
        public DateTime Until2 { get; protected set; }

        public GroupsCard()
            : base()
        {
        }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || AccessType != AccessCardType.Groups)
                return false;

            // Lazy query over block 2 that stops at the first zero and keeps at most eight, so {5,
            // 9, 0, 7} yields {5, 9}, and later changes to that array show up here.
            Groups = bytes[2].TakeWhile(b => b != 0).Take(8);

            From1 = new DateTime(1, 1, 1, bytes[1][1].ByteToInt(), bytes[1][0].ByteToInt(), 0);
            From2 = new DateTime(1, 1, 1, bytes[1][5].ByteToInt(), bytes[1][4].ByteToInt(), 0);
            Until1 = new DateTime(1, 1, 1, bytes[1][3].ByteToInt(), bytes[1][2].ByteToInt(), 0);
            Until2 = new DateTime(1, 1, 1, bytes[1][7].ByteToInt(), bytes[1][6].ByteToInt(), 0);
            Building = bytes[1][12];

            return Building.CheckBuildingId();
        }
    }
}
