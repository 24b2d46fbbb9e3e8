/*
 * Result codes for dispenser operations: zero for success, one for error.
 */
namespace CardDispenserServiceCore.CardDispenser
{
    public enum CardDispenserError
    {
        Success = 0,
        Error = 1,
    }
}
