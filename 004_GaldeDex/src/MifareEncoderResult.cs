/*
 * Holds an encoder outcome as a numeric error code plus text, where equality and hashing look only
 * at the code, so two results with the same code but different descriptions count as equal.
 */
namespace GaldeDex
{
    public struct MifareEncoderResult
    {
        public int ErrorCode { get; }
        public string Description { get; }

        public MifareEncoderResult(int errorCode, string description)
        {
            ErrorCode = errorCode;
            Description = description;
        }

        public override bool Equals(object obj)
        {
            if (obj is MifareEncoderResult)
            {
                var encoderResult = (MifareEncoderResult)obj;
                return encoderResult == this;
            }

            return false;
        }

        /// <summary>
        /// Mixes in only ErrorCode, matching ==, so results that compare equal always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -2137319199;
            hashCode = hashCode * -1521134295 + ErrorCode.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(MifareEncoderResult left, MifareEncoderResult right)
        {
            return left.ErrorCode == right.ErrorCode;
        }

        public static bool operator !=(MifareEncoderResult left, MifareEncoderResult right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Code 0 stands for success; checking a result with == Success tests its code alone.
        /// </summary>
        public static MifareEncoderResult Success = new MifareEncoderResult(0, "Success");
    }
}
