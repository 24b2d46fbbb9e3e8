/*
 * Immutable room-number value. Create returns null outside the inclusive Min–Max range, while the
 * protected constructor lets subclasses skip the check.
 */
namespace GaldeDex
{
	/// <summary>
	/// Номер комнаты. От 101 до 9999.
	/// </summary>
	public class RoomNumber
	{
		public int Value { get; }
		public const int Min = 101;
		public const int Max = 9999;

		protected RoomNumber(int number)
		{
			Value = number;
		}

		public static RoomNumber Create(int number)
		{
			if ((number < Min) || (number > Max))
				return null;
			return new RoomNumber(number);
		}
	}
}
