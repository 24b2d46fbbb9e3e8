/*
 * Answer that also carries a result value. CreateSuccess sets the result to Success and leaves the
 * encoder code null.
 */
namespace CardDispenserServiceCore.Networking
{
    public class TcpServerAnswer<T> : TcpServerAnswer
    {
        public T resultValue;

        public static TcpServerAnswer<T> CreateSuccess(T value)
        {
            return new TcpServerAnswer<T>() { result = ServiceResult.Success, resultValue = value };
        }
    }
}
