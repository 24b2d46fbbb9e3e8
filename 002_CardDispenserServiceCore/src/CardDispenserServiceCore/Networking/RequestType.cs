/*
 * Request kinds sent in TcpClientRequestBase.request to choose the service operation.
 */
namespace CardDispenserServiceCore.Networking
{
    public enum RequestType
    {
        GetSensorsInfo = 0,
        MoveCard = 1,
        IssueGuestCard = 2
    }
}
