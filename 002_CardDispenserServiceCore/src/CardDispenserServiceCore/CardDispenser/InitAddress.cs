/*
 * Device address values 0 to 14, sent to AD3_Connect as a byte.
 */
namespace CardDispenserServiceCore.CardDispenser
{
    public enum InitAddress
        : byte
    {
        Address0 = 0,
        Address1 = 1,
        Address2 = 2,
        Address3 = 3,
        Address4 = 4,
        Address5 = 5,
        Address6 = 6,
        Address7 = 7,
        Address8 = 8,
        Address9 = 9,
        Address10 = 10,
        Address11 = 11,
        Address12 = 12,
        Address13 = 13,
        Address14 = 14,
    }
}
