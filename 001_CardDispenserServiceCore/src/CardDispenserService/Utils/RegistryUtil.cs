/*
 * Reads the service settings from the registry key given by RegistryInfo and builds a
 * ServiceSettings from them. It returns null after a fatal log entry when the key can't be opened
 * or a required value is missing or out of range. The TCP port and COM port are required. The baud
 * rate is optional: it falls back to 9600, and that default is written back to the registry so
 * later loads find a valid value.
 */
using CardDispenserServiceCore;

namespace CardDispenserService.Utils
{
    internal static class RegistryUtil
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Returns null instead of throwing for every failure it checks, so callers must test the
        /// result before using it.
        /// </summary>
        public static ServiceSettings LoadSettings()
        {
            Microsoft.Win32.RegistryKey key;
            try
            {
                key = RegistryInfo.GetServiceRegistryKey();
            }
            catch (System.ObjectDisposedException e)
            {
                Logger.Fatal(e, "Раздел реестра LocalMachine\\CardDispenserService закрыт для доступа.");
                return null;
            }
            // This is checked before the try block, so the finally below only runs with a non-null
            // key.
            if (key == null)
            {
                Logger.Fatal("Не удалось открыть раздел реестра LocalMachine\\CardDispenserService по неизвестной ошибке.");
                return null;
            }
            try
            {
                var tcpServerPortObj = key.GetValue("TcpServerPort", null);
                if (tcpServerPortObj == null)
                {
                    Logger.Fatal("Не установлено значение порта для tcp сервера.");
                    return null;
                }
                int tcpServerPort = (int)tcpServerPortObj;
                // The range is checked against ushort limits so the narrowing cast in the
                // constructor call cannot wrap; for example, 70000 is rejected instead of becoming
                // 4464.
                if (tcpServerPort > ushort.MaxValue || tcpServerPort < ushort.MinValue)
                {
                    Logger.Fatal($"Некорректное значение tcp порта: {tcpServerPort}. Должно быть от 1 до {ushort.MaxValue}");
                    return null;
                }
                var dispenserComPortObj = key.GetValue("DispenserComPort", null);
                if (dispenserComPortObj == null)
                {
                    Logger.Fatal("Нет значения Com порта для работы с диспенсером карт.");
                    return null;
                }
                int dispenserComPort = (int)dispenserComPortObj;
                // The same guard protects the byte cast: 300 is rejected instead of wrapping to
                // 44.
                if (dispenserComPort < byte.MinValue || dispenserComPort > byte.MaxValue)
                {
                    Logger.Fatal($"Некорректное значения для Com порта: {dispenserComPort}. Должно быть от 1 до {byte.MaxValue}.");
                    return null;
                }
                var dispenerBaudRateObj = key.GetValue("DispenerBaudRate", null);
                int dispenserBaudRate;
                // When the value is absent, the default is also stored as a DWord so the next load
                // reads it as an int without falling back again.
                if (dispenerBaudRateObj == null)
                {
                    dispenserBaudRate = 9600;
                    Logger.Info($"Не было установление значение BaudRate для диспенсера карт. Будет установлено значение по умолчанию: {dispenserBaudRate}");
                    key.SetValue("DispenerBaudRate", dispenserBaudRate, Microsoft.Win32.RegistryValueKind.DWord);
                }
                else
                {
                    dispenserBaudRate = (int)dispenerBaudRateObj;
                    switch (dispenserBaudRate)
                    {
                        case 9600:
                        case 19200:
                        case 38400:
                        case 57600:
                            break;
                        // Any other rate, such as 115200, is replaced by 9600 and overwritten in
                        // the registry.
                        default:
                            dispenserBaudRate = 9600;
                            Logger.Info($"Указано некорректное значение BaudRate для диспенсера карт. Будет установлено значение по умолчанию: {dispenserBaudRate}");
                            key.SetValue("DispenerBaudRate", dispenserBaudRate, Microsoft.Win32.RegistryValueKind.DWord);
                            break;
                    }
                }
                return new ServiceSettings(serverPort: (ushort)tcpServerPort, comport: (byte)dispenserComPort, baudRate: (uint)dispenserBaudRate);
            }
            catch (System.ObjectDisposedException e)
            {
                Logger.Fatal(e, "Раздел реестра LocalMachine\\CardDispenserService закрыт для доступа.");
                return null;
            }
            catch (System.IO.IOException e)
            {
                Logger.Fatal(e, "Один из параметров был помечен для удаления и не может быть прочитан.");
                return null;
            }
            finally
            {
                // This runs on every exit from the try, including the early null returns inside
                // it, so the opened key is always released.
                key.Close();
            }
        }
    }
}
