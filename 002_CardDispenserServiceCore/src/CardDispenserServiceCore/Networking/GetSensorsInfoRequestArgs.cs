/*
 * Empty argument type for the sensors request, which needs no arguments.
 */
namespace CardDispenserServiceCore.Networking
{
    public class GetSensorsInfoRequestArgs : RequestArgs
    {
    }
}
