/*
 * Initialize modes stored as ASCII digit bytes and passed to the native call.
 */
namespace CardDispenserServiceCore.CardDispenser
{
    public enum InitMode
        : byte
    {
        MoveCardToFrontHoldingPosition = (byte)'0',
        CaptureCardToCardBinBox = (byte)'1',
        NotMovesCard = (byte)'3',
    }
}
