/*
 * Service outcome codes sent in TcpServerAnswer.result; zero is success.
 */
namespace CardDispenserServiceCore.Networking
{
    public enum ServiceResult
    {
        Success = 0,
        IncorrectInput,
        IncorrectParameter,
        DispenserNotFound,
        NoCardInRfPosition,
        IncorrectCard,
        EncoderError
    }
}
