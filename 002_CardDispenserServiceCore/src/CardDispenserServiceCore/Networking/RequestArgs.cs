/*
 * Base type for all request arguments; TcpClientRequest<T> accepts only its subclasses.
 */
namespace CardDispenserServiceCore.Networking
{
    public abstract class RequestArgs
    {
    }
}
