/*
 * Shared door kinds one to three, with zero meaning Unknown.
 */
namespace GaldeDex.Cards
{
    public enum SharedDoorType : byte
    {
        Unknown = 0,
        Gate = 1,
        Building = 2,
        Floor = 3
    }
}
