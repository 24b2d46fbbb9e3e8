/*
 * JSON reply envelope from the service: an outcome code plus an encoder error code that is set
 * only for EncoderError. The public parameterless constructor lets the serializer build instances.
 * The factory methods keep the pairing rule: CreateStateError refuses EncoderError, and
 * CreateEncoderError always sets the code. Equals compares only these two fields. For example,
 * CreateEncoderError(5) equals any answer with result EncoderError and code 5, and prints "result
 * = EncoderError, errorCode = 5".
 */
using CardDispenserServiceCore.CardDispenser;

namespace CardDispenserServiceCore.Networking
{
    public class TcpServerAnswer
    {
        public ServiceResult result;
        public int? encoderErrorCode;

        public TcpServerAnswer() { }

        protected TcpServerAnswer(ServiceResult result, int? encoderErrorCode)
        {
            this.result = result;
            this.encoderErrorCode = encoderErrorCode;
        }

        /// <summary>
        /// Shared instance with result Success and no encoder code.
        /// </summary>
        public static readonly TcpServerAnswer Success = new TcpServerAnswer(ServiceResult.Success, null);

        public override bool Equals(object obj)
        {
            var other = obj as TcpServerAnswer;
            if (other == null)
                return false;

            var equals = result == other.result && encoderErrorCode == other.encoderErrorCode;

            return equals;
        }

        public override string ToString()
        {
            return string.Format("result = {0}, errorCode = {1}", result, encoderErrorCode);
        }

        public static TcpServerAnswer CreateStateError(ServiceResult serviceResult)
        {
            // EncoderError must go through CreateEncoderError so that it carries a code.
            if(serviceResult == ServiceResult.EncoderError)
                throw new System.ArgumentException(string.Format("Encoder State error can't be {0}", ServiceResult.EncoderError));

            return new TcpServerAnswer(serviceResult, null);
        }

        public static TcpServerAnswer CreateEncoderError(int encoderErrorCode)
        {
            return new TcpServerAnswer(ServiceResult.EncoderError, encoderErrorCode);
        }
    }
}
