/*
 * Enums and a struct that the TCP server uses as the JSON vocabulary for requests and answers.
 */
namespace CardDispenserServiceCore.Networking
{
    /// <summary>
    /// The values start at 1, so a zero moveMode fails the server's Enum.IsDefined check and gets
    /// IncorrectParameter.
    /// </summary>
    public enum MoveType : byte
    {
        ToFront = 1,
        ToFrontHoldingPosition = 2,
        ToICPosition = 3,
        ToRFPosition = 4,
        ToCaptureBox = 5
    }

    public enum RequestType
    {
        GetSensorsInfo,
        MoveCard,
        IssueGuestCard
    }

    public struct SensorsInfo
    {
        public bool hasCardInRfPosition;
        public bool hasCardInICPosition;
        public bool hasCardInFrontHoldingPosition;
        public bool hasCardInCaptureBox;
        public bool hasCardInCardsBox;
        public bool hasInsufficientAmountInCardsBox;
    }

    public enum ServiceResult
    {
        Success,
        IncorrectInput,
        IncorrectParameter,
        DispenserNotFound,
        NoCardInRfPosition,
        IncorrectCard,
        EncoderError
    }
}
