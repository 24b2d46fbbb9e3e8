/*
 * Base for settings cards: after the common checks it requires the SettingsCard type, then reads
 * the kind, a timestamp and a card number; each subclass calls it first before testing the kind.
 */
using System;
using GaldeDex.Utils;

namespace GaldeDex.Cards
{
    public abstract class SettingsCard : IxdezoCard
    {
        public SettingsCardType SettingsType { get; protected set; }
        public DateTime Time { get; protected set; }

        public SettingsCard()
            : base()
        {
            SettingsType = SettingsCardType.Unknown;
        }

        public override bool LoadFromBytes(byte[][] bytes)
        {
            if (!base.LoadFromBytes(bytes) || Type != CardType.SettingsCard)
                return false;

            SettingsType = bytes[0][4].GetSettingType();
            // Takes bytes 14 down to 8 of block 0, with 13 skipped.
            Time = CardsUtils.FullTimeFromBytes(bytes[0][14], bytes[0][12], bytes[0][11],
                                                    bytes[0][10], bytes[0][9], bytes[0][8]);
            Number = CardsUtils.SixDigitsNumberFrom3Bytes(bytes[1][0], bytes[1][1], bytes[1][2]);

            return SettingsType != SettingsCardType.Unknown && Number.CheckCardNumber();
        }
    }
}
