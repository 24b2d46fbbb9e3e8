/*
 * Card target positions numbered from 1, unlike the byte codes in MoveMode.
 */
namespace CardDispenserServiceCore.Networking
{
    public enum MoveType : byte
    {
        ToFront = 1,
        ToFrontHoldingPosition = 2,
        ToICPosition = 3,
        ToRFPosition = 4,
        ToCaptureBox = 5
    }
}
