/*
 * Card type codes returned by AD3_DetectRfcType and cast directly to this enum.
 */
namespace CardDispenserServiceCore.CardDispenser
{
    public enum RFCardType
        : byte
    {
        MifareS50 = 0x10,
        MifareS70 = 0x11,
        MifareUL = 0x12,

        TypeA_CPU = 0x20,
        TypeB_CPU = 0x30,
            
        Unknown = 0x31
    }
}
