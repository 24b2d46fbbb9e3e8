/*
 * Kinds of network request: sensor query, card move, or guest card issue.
 */
using CardDispenserServiceCore.Networking;

namespace CardDispenserServiceCore.Networking
{
    public enum RequestType
    {
        GetSensorsInfo = 0,
        MoveCard = 1,
        IssueGuestCard = 2
    }
}
