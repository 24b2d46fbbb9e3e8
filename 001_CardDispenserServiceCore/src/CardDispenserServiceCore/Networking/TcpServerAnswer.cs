/*
 * Server reply objects: a result status plus an encoder error code, and a generic subclass
 * carrying a success value. The factory methods keep status and code consistent, so the code is
 * set only for encoder errors.
 */
using System;

namespace CardDispenserServiceCore.Networking
{
	public class TcpServerAnswer
	{
		public ServiceResult result;
		public int? encoderErrorCode;

		public static readonly TcpServerAnswer Success = new TcpServerAnswer(ServiceResult.Success, null);

		public TcpServerAnswer()
		{
		}

		protected TcpServerAnswer(ServiceResult result, int? encoderErrorCode)
		{
			this.result = result;
			this.encoderErrorCode = encoderErrorCode;
		}

		/// <summary>
		/// Compares only result and encoderErrorCode, so two generic answers with different
		/// resultValue compare equal, and a reply can be checked against Success by value.
		/// </summary>
		public override bool Equals(object obj)
		{
			var p = obj as TcpServerAnswer;
			return p != null && result == p.result && encoderErrorCode == p.encoderErrorCode;
		}

		public override string ToString()
		{
			return $"result = {result}, errorCode = {encoderErrorCode}";
		}

		/// <summary>
		/// EncoderError is rejected because that status needs a code; CreateEncoderError supplies
		/// one.
		/// </summary>
		public static TcpServerAnswer CreateStateError(ServiceResult serviceResult)
		{
			if (serviceResult == ServiceResult.EncoderError)
			{
				throw new ArgumentException($"Encoder State error can't be {ServiceResult.EncoderError}");
			}
			return new TcpServerAnswer(serviceResult, null);
		}

		public static TcpServerAnswer CreateEncoderError(int encoderErrorCode)
		{
			return new TcpServerAnswer(ServiceResult.EncoderError, encoderErrorCode);
		}
	}

	public class TcpServerAnswer<T> : TcpServerAnswer
	{
		public T resultValue;

		/// <summary>
		/// encoderErrorCode stays null, so this equals Success under Equals.
		/// </summary>
		public static TcpServerAnswer<T> CreateSuccess(T value)
		{
			return new TcpServerAnswer<T>
			       {
				       result = ServiceResult.Success,
				       resultValue = value
			       };
		}
	}
}
