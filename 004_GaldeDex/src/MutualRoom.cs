/*
 * Wraps a mutual-room id. Create returns null outside the inclusive MinId–MaxId range, but the
 * protected constructor lets subclasses skip that check.
 */
namespace GaldeDex
{
	/// <summary>
	/// Номер смежного номера. 1 - 8.
	/// </summary>
	public class MutualRoom
	{
		public byte Id { get; }
		public const byte MinId = 1;
		public const byte MaxId = 8;

		protected MutualRoom(byte id)
		{
			Id = id;
		}

		public static MutualRoom Create(byte id)
		{
			if ((id < MinId) || (id > MaxId))
				return null;
			return new MutualRoom(id);
		}
	}
}
