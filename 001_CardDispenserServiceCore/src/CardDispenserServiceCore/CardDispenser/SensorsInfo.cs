/*
 * Immutable snapshot of six dispenser sensor flags: whether a card sits at the RF, IC or front
 * holding position, whether the capture box is full, and the card box state.
 */
namespace CardDispenserServiceCore.CardDispenser
{
	public struct SensorsInfo
	{
		public bool HasCardInRfPosition { get; }
		public bool HasCardInICPosition { get; }
		public bool HasCardInFrontHoldingPosition { get; }
		public bool CaptureBoxIsFilled { get; }
		public bool HasCardInCardsBox { get; }
		public bool HasInsufficientCardsInCardsBox { get; }

		/// <summary>
		/// Arguments map one-to-one to properties in declared order; default(SensorsInfo) has every
		/// flag false.
		/// </summary>
		public SensorsInfo(bool hasCardInRfPosition, bool hasCardInICPosition, bool hasCardInFrontHoldingPosition,
			bool captureBoxIsFilled, bool hasCardInCardsBox, bool hasInsufficientCardsInCardsBox)
		{
			HasCardInRfPosition = hasCardInRfPosition;
			HasCardInICPosition = hasCardInICPosition;
			HasCardInFrontHoldingPosition = hasCardInFrontHoldingPosition;
			CaptureBoxIsFilled = captureBoxIsFilled;
			HasCardInCardsBox = hasCardInCardsBox;
			HasInsufficientCardsInCardsBox = hasInsufficientCardsInCardsBox;
		}
	}
}
