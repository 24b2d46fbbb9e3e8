/*
 * Exception that carries a numeric dispenser error code alongside the usual message.
 */
using System;

namespace CardDispenserServiceCore.CardDispenser
{
	public class CardDispenserException : Exception
	{
		public CardDispenserException(int code)
			: base()
		{
			ErrorCode = code;
		}

		public CardDispenserException(int code, string message)
			: base(message)
		{
			ErrorCode = code;
		}

		public int ErrorCode { get; }

		public override string ToString()
		{
			// The error code always comes first; the description is appended after a separator
			// only when Message isn't null.
			return $"Код ошибки диспенсера: {ErrorCode}" + (Message == null ? "" : ". Описание: " + Message);
		}
	}
}
