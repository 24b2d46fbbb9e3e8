/*
 * RF protocol markers stored as ASCII character bytes: '0', 'A' or 'B'.
 */
namespace CardDispenserServiceCore.CardDispenser
{
    public enum RfcProtocols
        : byte
    {
        None = (byte)'0',
        TypeA = (byte)'A',
        TypeB = (byte)'B'
    }
}
