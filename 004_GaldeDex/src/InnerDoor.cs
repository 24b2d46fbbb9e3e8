/*
 * Inner door kinds numbered 0 to 6, with Standart first and Unknown last.
 */
namespace GaldeDex
{
    public enum InnerDoor : int
    {
        Standart = 0,
        LuxMain = 1,
        LuxA = 2,
        LuxB = 3,
        LuxC = 4,
        LuxD = 5,
        Unknown = 6
    }
}
