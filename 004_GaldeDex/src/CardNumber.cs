/*
 * Immutable card-number value that only Create can build, because the constructor is private.
 * Input outside the inclusive Min–Max range gives null instead of an exception.
 */
namespace GaldeDex
{
	/// <summary>
	/// Номер карты к отелю. 100 000 - 999 999.
	/// </summary>
	public class CardNumber
	{
		public int Value { get; }

		public const int Min = 100_000;
		public const int Max = 999_999;

		private CardNumber(int value)
		{
			Value = value;
		}

		public static CardNumber Create(int value)
		{
			if ((value >= Min) && (value <= Max))
				return new CardNumber(value);
			return null;
		}
	}
}
