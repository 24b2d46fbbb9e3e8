/*
 * Argument carrying the requested card move for the MoveCard request.
 */
namespace CardDispenserServiceCore.Networking
{
    public class MoveCardRequestArgs : RequestArgs
    {
        public MoveType moveMode;
    }
}
