/*
 * Lists the fifteen dispenser bus addresses, 0x00 through 0x0E, passed to Connect; the settings
 * tool connects only at Address0.
 */
namespace CardDispenserServiceCore.CardDispenser
{
    public enum InitAddress : byte
    {
        Address0 = 0x00,
        Address1 = 0x01,
        Address2 = 0x02,
        Address3 = 0x03,
        Address4 = 0x04,
        Address5 = 0x05,
        Address6 = 0x06,
        Address7 = 0x07,
        Address8 = 0x08,
        Address9 = 0x09,
        Address10 = 0x0A,
        Address11 = 0x0B,
        Address12 = 0x0C,
        Address13 = 0x0D,
        Address14 = 0x0E
    }
}
