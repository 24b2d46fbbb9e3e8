/*
 * Immutable snapshot of dispenser sensor states built by Dispenser_SK_AD3.GetSensorsInfo. It holds
 * three card-position flags decoded from the first four sensor bytes and three box flags taken
 * from single sensors. Its get-only properties are set only through the constructor.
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

        public SensorsInfo(
            bool hasCardInRfPosition,
            bool hasCardInICPosition,
            bool hasCardInFrontHoldingPosition,
            bool captureBoxIsFilled,
            bool hasCardInCardsBox,
            bool hasInsufficientCardsInCardsBox)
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
