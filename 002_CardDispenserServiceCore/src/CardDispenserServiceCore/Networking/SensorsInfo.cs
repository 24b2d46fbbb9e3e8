/*
 * Sensor states as sent in JSON replies, with public settable fields so the serializer can fill
 * them.
 */
namespace CardDispenserServiceCore.Networking
{
    public struct SensorsInfo
    {
        public bool hasCardInRfPosition; 
        public bool hasCardInICPosition;
        public bool hasCardInFrontHoldingPosition;

        public bool hasCardInCaptureBox;

        public bool hasCardInCardsBox;
        public bool hasInsufficientAmountInCardsBox;
    }
}
