/*
 * Network-side card move targets numbered from 1, so the default value 0 matches no named member.
 */
namespace CardDispenserServiceCore.Networking
{
    public enum MoveType : byte
    {
        ToFront = 1,
        ToFrontHoldingPosition,
        ToICPosition,
        ToRFPosition,
        ToCaptureBox,
    }
}
