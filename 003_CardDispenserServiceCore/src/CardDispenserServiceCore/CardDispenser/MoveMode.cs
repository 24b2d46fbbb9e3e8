/*
 * Byte codes that pick the target card position passed to MoveCard.
 */
namespace CardDispenserServiceCore.CardDispenser
{
    public enum MoveMode : byte
    {
        ToFront = 0x39,
        ToFrontHoldingPosition = 0x30,
        ToICPosition = 0x31,
        ToRFPosition = 0x32,
        ToCaptureBox = 0x33
    }
}
