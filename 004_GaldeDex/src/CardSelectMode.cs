/*
 * Card selection modes passed to FindCard, stored as one byte.
 */
namespace GaldeDex
{
    public enum CardSelectMode : byte
    {
        Idle = 0,
        All = 1
    }
}
