using Microsoft.Win32;
using Xunit;

// The registry, the dispenser stand-in and the card files are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// The service's key in the test run's registry (MONO_REGISTRY_PATH points at a fresh folder).
    /// </summary>
    static class TestRegistry
    {
        const string KeyPath = @"Software\CardDispenserService";

        /// <summary>Replaces the service's key by one that holds just the given values.</summary>
        public static void SetServiceKey(int? tcpPort, int? comPort, int? baudRate)
        {
            DeleteServiceKey();
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                if (tcpPort != null) key.SetValue("TcpServerPort", tcpPort, RegistryValueKind.DWord);
                if (comPort != null) key.SetValue("DispenserComPort", comPort, RegistryValueKind.DWord);
                if (baudRate != null) key.SetValue("DispenerBaudRate", baudRate, RegistryValueKind.DWord);
            }
        }

        public static void DeleteServiceKey() => Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);

        public static object GetServiceValue(string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(KeyPath))
                return key?.GetValue(name);
        }
    }
}
