/*
 * Request envelope adding typed arguments to the request kind.
 */
namespace CardDispenserServiceCore.Networking
{
    public class TcpClientRequest<T> : TcpClientRequestBase
        where T: RequestArgs
    {
        public T args;
    }
}
