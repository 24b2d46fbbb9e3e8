/*
 * Decodes a Floors-kind access card into a floor list spread over twelve bytes, two daily time
 * windows and a building id, then validates building and floors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public class FloorsCard : AccessCard
    {
        public byte Building { get; protected set; }
        public IEnumerable<byte> Floors { get; protected set; }

        public DateTime From1 { get; protected set; }
        public DateTime Until1 { get; protected set; }
        public DateTime From2 { get; protected set; }
        public DateTime Until2 { get; protected set; }

        public FloorsCard()
            : base()
        {
        }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || AccessType != AccessCardType.Floors)
                return false;

            List<byte> floors = new List<byte>();

            // Each of block 0's bytes 6 to 8 shifts its values by 8 per byte, and block 2's nine
            // bytes continue from 24, so a value 2 from bytes[2][1] becomes 2 + 24 + 8 = 34.
            for (int i = 0; i < 3; ++i)
                floors.AddRange(bytes[0][6 + i].GetSharedFromByte().Select(f => (byte)(f + 8 * i)));

            for (int i = 0; i < 9; ++i)
                floors.AddRange(bytes[2][i].GetSharedFromByte().Select(f => (byte)(f + 8 * 3 + 8 * i)));

            Floors = floors;

            // Only the time of day matters, on day 1/1/1; the odd byte gives the hour and the even
            // one the minute, and an hour over 23 or a minute over 59 makes DateTime throw instead
            // of returning false.
            From1 = new DateTime(1, 1, 1, bytes[1][1].ByteToInt(), bytes[1][0].ByteToInt(), 0);
            From2 = new DateTime(1, 1, 1, bytes[1][5].ByteToInt(), bytes[1][4].ByteToInt(), 0);
            Until1 = new DateTime(1, 1, 1, bytes[1][3].ByteToInt(), bytes[1][2].ByteToInt(), 0);
            Until2 = new DateTime(1, 1, 1, bytes[1][7].ByteToInt(), bytes[1][6].ByteToInt(), 0);
            Building = bytes[1][12];

            return Building.CheckBuildingId() && Floors.CheckFloors();
        }
    }
}
