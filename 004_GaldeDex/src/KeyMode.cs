namespace GaldeDex
{
    /// <summary>
    /// The B keys start at 4, so bit 2 selects key B and the low bits the slot.
    /// </summary>
    public enum KeyMode : byte
    {
        KeyA0 = 0x00,
        KeyA1 = 0x01,
        KeyA2 = 0x02,
        KeyB0 = 0x04,
        KeyB1 = 0x05,
        KeyB2 = 0x06,
        // Key kinds of the card dispenser's AuthSector, each of which authenticates with key A.
        A = 0x08,
        AAndB = 0x09,
        BWithAccessSetting = 0x0A
    }
}
