/*
 * Names of the registry key and of the values holding the port, COM port and baud rate, plus a
 * helper that opens that key under LocalMachine.
 */
using Microsoft.Win32;

namespace CardDispenserServiceCore
{
    public static class RegistryInfo
    {
        public const string RegistryKeyName = "CardDispenserService";
        public const string RegistryKeyPath = @"LocalMachine\Software\" + RegistryKeyName;
        public const string TcpServerPortKeyName = "TcpServerPort";
        public const string ComportKeyName = "DispenserComPort";
        public const string BaudRateKeyName = "DispenerBaudRate";

        public static RegistryKey GetServiceRegistryKey()
        {
            // Opened writable; OpenSubKey returns null when the key is absent.
            return Registry.LocalMachine.OpenSubKey(@"Software\" + RegistryKeyName, true);
        }
    }
}
