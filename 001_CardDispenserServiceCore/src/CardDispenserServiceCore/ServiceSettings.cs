/*
 * Mutable holder for the TCP listening port, dispenser COM port number and serial baud rate.
 */
using System;

namespace CardDispenserServiceCore
{
	public class ServiceSettings
	{
		public ServiceSettings(ushort serverPort, byte comport, UInt32 baudRate)
		{
			ServerPort = serverPort;
			DispenserComPort = comport;
			BaudRate = baudRate;
		}

		public UInt16 ServerPort { get; set; }

		public Byte DispenserComPort { get; set; }

		public UInt32 BaudRate { get; set; }
	}
}
