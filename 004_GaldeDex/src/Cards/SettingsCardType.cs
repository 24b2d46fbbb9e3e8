/*
 * Settings card kinds, each a single bit in one byte, with zero meaning Unknown.
 */
namespace GaldeDex.Cards
{
    public enum SettingsCardType : byte
    {

        Room = (byte)(1 << 0),
        SharedDoor = (byte)(1 << 1),
        SharedRoom = (byte)(1 << 2),
        Group = (byte)(1 << 3),
        Unknown = 0
    }
}
