/*
 * Request shapes the TCP server receives, marked for Orbita TLV serialization: a base carrying the
 * request type, a generic subclass adding typed arguments, and argument classes for sensor
 * queries, guest card issue and card moves.
 */
using System;
using Orbita.Transport.DataStructures;

namespace CardDispenserServiceCore.Networking
{
	[OrbitaTlvObject]
	public class TcpClientRequestBase
	{
		public RequestType request;
	}

	[OrbitaTlvObject]
	public class TcpClientRequest<T> : TcpClientRequestBase where T : RequestArgs
	{
		public T args;
	}

	[OrbitaTlvObject]
	public abstract class RequestArgs
	{
		protected RequestArgs()
		{
		}
	}

	public class GetSensorsInfoRequestArgs : RequestArgs
	{
	}

	public class IssueGuestCardRequestArgs : RequestArgs
	{
		public int hotelKey;
		public byte building;
		public bool isLux;

		/// <summary>
		/// The setter ignores null, so the backing array starts empty and the getter never returns
		/// null.
		/// </summary>
		public byte[] innerRooms
		{
			get { return _innerRooms; }
			set
			{
				if (value != null)
				{
					_innerRooms = value;
				}
			}
		}

		/// <summary>
		/// Same null-ignoring rule as innerRooms.
		/// </summary>
		public byte[] mutualRooms
		{
			get { return _mutualRooms; }
			set
			{
				if (value != null)
				{
					_mutualRooms = value;
				}
			}
		}

		public short[] rooms;
		public int cardNumber;
		public int cardNumberToCancel;

		/// <summary>
		/// Starts true; the other fields start at their type defaults.
		/// </summary>
		public bool canForceOpen = true;

		/// <summary>
		/// Serialized as a count of total seconds, per the attribute's mode.
		/// </summary>
		[DateTimeSerialization(DateTimeSerializationMode.TotalSeconds)]
		public DateTime from;

		[DateTimeSerialization(DateTimeSerializationMode.TotalSeconds)]
		public DateTime to;

		private byte[] _innerRooms = new byte[0];
		private byte[] _mutualRooms = new byte[0];
	}

	[OrbitaTlvObject]
	public class MoveCardRequestArgs : RequestArgs
	{
		public MoveType moveMode;
	}
}
