/*
 * Byte codes for the RF card protocol: none, type A or type B.
 */
namespace CardDispenserServiceCore.CardDispenser
{
    public enum RfcProtocols : byte
    {
        None = 0x30,
        TypeA = 0x41,
        TypeB = 0x42,
    }
}
