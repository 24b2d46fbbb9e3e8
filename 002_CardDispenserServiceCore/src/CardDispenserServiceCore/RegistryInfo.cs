/*
 * Registry key and value names shared by the service and its client. GetServiceRegistryKey opens
 * HKEY_LOCAL_MACHINE\Software\CardDispenserService for writing and returns null if the key is
 * missing. The caller owns the returned key and must close it. Opening for writing can throw
 * SecurityException without sufficient rights.
 */
using Microsoft.Win32;

namespace CardDispenserServiceCore
{
    public static class RegistryInfo
    {
        public const string RegistryKeyName = "CardDispenserService";
        /// <summary>
        /// Display form of the key path, used in the client's error messages.
        /// </summary>
        public const string RegistryKeyPath = @"LocalMachine\Software\" + RegistryKeyName;

        public const string TcpServerPortKeyName = "TcpServerPort";
        public const string ComportKeyName = "DispenserComPort";
        public const string BaudRateKeyName = "DispenerBaudRate";

        public static RegistryKey GetServiceRegistryKey()
        {
            var localMachineSubKey = Registry.LocalMachine;
            var serviceSubKey = localMachineSubKey.OpenSubKey(@"Software\" + RegistryKeyName, true);

            return serviceSubKey;
        }
    }
}
