/*
 * Request envelope base holding only the request kind.
 */
namespace CardDispenserServiceCore.Networking
{
    public class TcpClientRequestBase
    {
        public RequestType request;
    }
}
