/*
 * Holds the service settings: TCP server port, dispenser COM port and baud rate, each set through
 * the constructor or its property.
 */
namespace CardDispenserServiceCore
{
    public class ServiceSettings
    {
        public ushort ServerPort { get; set; }

        public byte DispenserComPort { get; set; }

        public uint BaudRate { get; set; }

        public ServiceSettings(ushort serverPort, byte comport, uint baudRate)
        {
            ServerPort = serverPort;
            DispenserComPort = comport;
            BaudRate = baudRate;
        }
    }
}
