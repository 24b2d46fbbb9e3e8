/*
 * Holds a building's byte id, made only through Create, which checks the id's range.
 */
namespace GaldeDex
{
    public class Building
    {
        public const byte MinId = 1;
        public const byte MaxId = 16;

        public byte Id { get; }

        protected Building(byte id)
        {
            Id = id;
        }

        public static Building Create(byte id)
        {
            // Ids such as 0 or 17 give null, so callers must check the result.
            if (id < MinId || id > MaxId)
                return null;

            return new Building(id);
        }
    }
}
