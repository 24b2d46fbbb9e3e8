/*
 * Card movement targets stored as ASCII digit bytes; the front target uses '9'.
 */
namespace CardDispenserServiceCore.CardDispenser
{
    public enum MoveMode
        : byte
    {
        ToFrontHoldingPosition = (byte)'0',
        ToICPosition = (byte)'1',
        ToRFPosition = (byte)'2',
        ToCaptureBox = (byte)'3',
        ToFront = (byte)'9',
    }
}
