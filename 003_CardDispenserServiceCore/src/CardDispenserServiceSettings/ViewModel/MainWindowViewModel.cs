/*
 * Backs the card dispenser service's settings window. It exposes the TCP port, COM port and baud
 * rate stored in one ServiceSettings object, with commands to pick a free TCP port, scan the
 * serial ports for a dispenser, test the entered port, save to
 * LocalMachine\Software\CardDispenserService and close the window. The scan, the test and
 * LoadSettings all change values through the public properties, so the view is notified of each
 * change. LoadSettings reads back the same three registry value names that _SaveSettings writes
 * and replaces out-of-range values with defaults, so the two methods must keep those names in
 * step.
 */
using CardDispenserServiceCore.CardDispenser;
using CardDispenserServiceCore.Networking;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using Microsoft.Win32;
using GaldeDex;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;

namespace CardDispenserServiceSettings.ViewModel
{
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// The three editable values live here, and the properties read and write it directly; it
        /// is built with 0, 0 and 9600 until LoadSettings or a scan replaces the values.
        /// </summary>
        private CardDispenserServiceCore.ServiceSettings _settings;

        private IDialogsService _dialogsService;

        /// <summary>
        /// Backing field for the status text set after a scan or a connection test.
        /// </summary>
        private string _infoMessage;

        /// <summary>
        /// Each command is created on the first read of its property and then reused.
        /// </summary>
        private RelayCommand _getTcpPortCmd;
        private RelayCommand _findCardDispenserCmd;
        private RelayCommand _saveSettingsCmd;
        private RelayCommand<IClosable> _closeWindowCmd;
        private RelayCommand _checkDispenserConnectionCmd;

        public ushort TcpPort
        {
            get { return _settings.ServerPort; }
            set
            {
                // Notifies only on a real change; ComPort and BaudRate follow the same pattern.
                if (_settings.ServerPort != value)
                {
                    _settings.ServerPort = value;
                    RaisePropertyChanged("TcpPort");
                }
            }
        }

        public byte ComPort
        {
            get { return _settings.DispenserComPort; }
            set
            {
                if (_settings.DispenserComPort != value)
                {
                    _settings.DispenserComPort = value;
                    RaisePropertyChanged("ComPort");
                }
            }
        }

        public uint BaudRate
        {
            get { return _settings.BaudRate; }
            set
            {
                if (_settings.BaudRate != value)
                {
                    _settings.BaudRate = value;
                    RaisePropertyChanged("BaudRate");
                }
            }
        }

        public string InfoMessage
        {
            get { return _infoMessage; }
            // Unlike the other setters, raises the notification even when the text is the same.
            private set
            {
                _infoMessage = value;
                RaisePropertyChanged("InfoMessage");
            }
        }

        /// <summary>
        /// The scan tries these speeds in this order, and LoadSettings accepts only these same four
        /// values in its switch, so a new speed must be added in both places.
        /// </summary>
        public IList<uint> BaudRates { get; } = new[] { 9600u, 19200u, 38400u, 57600u };

        public MainWindowViewModel(IDialogsService dialogsService)
        {
            _settings = new CardDispenserServiceCore.ServiceSettings(0, 0, 9600);
            _dialogsService = dialogsService;
        }

        public ICommand GetTcpPortCmd => _getTcpPortCmd ?? (_getTcpPortCmd = new RelayCommand(_FindAvailableTcpPort));

        public ICommand FindCardDispenserCmd => _findCardDispenserCmd ?? (_findCardDispenserCmd = new RelayCommand(_GetCardDispenser));

        public ICommand SaveSettingsCmd => _saveSettingsCmd ?? (_saveSettingsCmd = new RelayCommand(_SaveSettings));

        public ICommand CloseWindowCmd => _closeWindowCmd ?? (_closeWindowCmd = new RelayCommand<IClosable>((window) => window.Close(), false));

        public ICommand CheckDispenserConnectionCmd => _checkDispenserConnectionCmd ??
            (_checkDispenserConnectionCmd = new RelayCommand(_CheckCardDispenserConenction));

        /// <summary>
        /// Binding a loopback listener to port 0 makes the OS pick a free port, for example 54012;
        /// that number is copied into TcpPort and the listener is stopped at once, freeing the
        /// port.
        /// </summary>
        private void _FindAvailableTcpPort()
        {
            TcpListener tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            TcpPort = (ushort) ((IPEndPoint) tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();
        }

        /// <summary>
        /// Starts a new thread and passes it the result callback as the start argument; the
        /// callback therefore runs on that worker thread and sets ComPort, BaudRate and InfoMessage
        /// from there.
        /// </summary>
        private void _GetCardDispenser()
        {
            (new Thread((resultAction) =>
                {
                    CardDispenserSettings? settings = _FindCardDispenser();
                    ((Action<CardDispenserSettings?>) resultAction).Invoke(settings);
                })
            )
                .Start((Action<CardDispenserSettings?>) ((settings) =>
                {
                    // Null means that no port and speed pair answered.
                    if (settings == null)
                    {
                        InfoMessage = "Диспенсер карт не найден.";
                        return;
                    }
                    var s = settings.Value;
                    ComPort = s.ComPort;
                    BaudRate = s.BaudRate;
                    InfoMessage = "Диспенсер карт найден.";
                })
                );
        }

        /// <summary>
        /// Uses one dispenser object to try each COMn port with each speed from BaudRates, in
        /// order, and returns the first pair for which both Connect and Initialize succeed. For
        /// example, COM1 and COM3 give comPort 1 and then 3, and each is tried at 9600, 19200,
        /// 38400 and 57600.
        /// </summary>
        private CardDispenserSettings? _FindCardDispenser()
        {
            {
                string[] portNames = SerialPort.GetPortNames();
                {
                    using (Dispenser_SK_AD3 d = new Dispenser_SK_AD3())
                    {
                        foreach (string portName in portNames)
                        {
                            byte comPort;
                            // Only names of the form COM plus a number are tried, and the number
                            // must parse as a byte, so COM256 and non-numeric names are skipped.
                            if (portName.StartsWith("COM", StringComparison.OrdinalIgnoreCase) &&
                                byte.TryParse(portName.Substring(3), out comPort))
                            {
                                foreach (uint baudRate in BaudRates)
                                {
                                    // A CardDispenserException means no answer on this pair, so
                                    // the loop moves on; any other exception leaves the scan.
                                    try
                                    {
                                        d.Connect(comPort, baudRate, InitAddress.Address0);
                                        // NotMovesCard initializes without moving cards or
                                        // touching the card sensors, so probing a port leaves any
                                        // card where it is.
                                        d.Initialize(InitMode.NotMovesCard, false);
                                        // Returning from inside the using block still disposes the
                                        // dispenser.
                                        return new CardDispenserSettings() { BaudRate = baudRate, ComPort = comPort };
                                    }
                                    catch (CardDispenserException) { }
                                }
                            }
                        }

                        // Reached when no pair answered, including when there are no serial ports
                        // at all.
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the entered ComPort and BaudRate with the same Connect and Initialize sequence as
        /// the scan, but on the calling thread; only a CardDispenserException becomes the failure
        /// message.
        /// </summary>
        private void _CheckCardDispenserConenction()
        {
            using (Dispenser_SK_AD3 dispenser = new Dispenser_SK_AD3())
            {
                try
                {
                    dispenser.Connect(ComPort, BaudRate, InitAddress.Address0);
                    dispenser.Initialize(InitMode.NotMovesCard, false);
                    InfoMessage = "Соединение успешно.";
                }
                catch (CardDispenserException)
                {
                    InfoMessage = "Не удалось подключиться к диспенсеру.";
                }
            }
        }

        private void _SaveSettings()
        {
            RegistryKey registryKey;
            try
            {
                // CreateSubKey opens the key if it already exists; writing under LocalMachine
                // usually needs administrator rights, and the UnauthorizedAccessException branch
                // reports their absence.
                registryKey = Registry.LocalMachine.CreateSubKey(@"Software\CardDispenserService");
            }
            catch (ObjectDisposedException)
            {
                _dialogsService.ShowMessageBox("Ошибка реестра", @"Раздел реестра LocalMachine\CardDispenserService закрыт для доступа.");
                return;
            }
            catch (UnauthorizedAccessException)
            {
                _dialogsService.ShowMessageBox("Ошибка реестра", @"Нет прав на запись в раздел реестра LocalMachine\Software\CardDispenserService.");
                return;
            }

            if (registryKey == null)
            {
                _dialogsService.ShowMessageBox("Ошибка реестра",
                    @"Не удалось открыть раздел реестра LocalMachine\CardDispenserService по неизвестной ошибке.");
                return;
            }

            try
            {
                // Each value is written as a DWORD under exactly the name that LoadSettings reads,
                // including the DispenerBaudRate spelling.
                registryKey.SetValue("TcpServerPort", TcpPort, RegistryValueKind.DWord);
                registryKey.SetValue("DispenserComPort", ComPort, RegistryValueKind.DWord);
                registryKey.SetValue("DispenerBaudRate", BaudRate, RegistryValueKind.DWord);
            }
            catch (ObjectDisposedException)
            {
                _dialogsService.ShowMessageBox("Ошибка реестра",
                    @"Раздел реестра LocalMachine\Software\CardDispenserService закрыт для доступа.");
            }

            // Reached after the writes whether they succeeded or ended in the caught
            // ObjectDisposedException.
            registryKey.Close();
        }

        /// <summary>
        /// Returns true only if the key opened and all three values were read. A failure partway
        /// through keeps any values already applied to the properties.
        /// </summary>
        public bool LoadSettings()
        {
            RegistryKey registryKey;
            try
            {
                // CreateSubKey is used for reading as well, so on a first run it creates an empty
                // key and every value below falls back to its default.
                registryKey = Registry.LocalMachine.CreateSubKey(@"Software\CardDispenserService");
            }
            catch (ObjectDisposedException)
            {
                _dialogsService.ShowMessageBox("Ошибка реестра",
                    @"Раздел реестра LocalMachine\Software\CardDispenserService закрыт для доступа.");
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                _dialogsService.ShowMessageBox("Ошибка реестра",
                    @"Нет прав на доступ к разделу реестра LocalMachine\Software\CardDispenserService.");
                return false;
            }

            if (registryKey == null)
            {
                _dialogsService.ShowMessageBox("Ошибка реестра",
                    @"Не удалось открыть раздел реестра LocalMachine\Software\CardDispenserService по неизвестной ошибке.");
                return false;
            }

            try
            {
                // A missing value yields 0; a value above 65535 or below 0 is reset to 0, so 70000
                // becomes 0.
                int tcpPort = (int) registryKey.GetValue("TcpServerPort", 0);
                if (tcpPort > ushort.MaxValue || tcpPort < ushort.MinValue)
                {
                    tcpPort = 0;
                }
                TcpPort = (ushort) tcpPort;

                // A missing value or one outside 0–255 falls back to 1, so 300 becomes COM1.
                int comPort = (int) registryKey.GetValue("DispenserComPort", 1);
                if (comPort < byte.MinValue || comPort > byte.MaxValue)
                {
                    comPort = 1;
                }
                ComPort = (byte) comPort;

                // Only the four speeds in BaudRates are kept; any other value, such as 115200,
                // becomes 9600.
                int baudRate = (int) registryKey.GetValue("DispenerBaudRate", 9600);
                switch (baudRate)
                {
                    case 9600:
                    case 19200:
                    case 38400:
                    case 57600:
                        break;
                    default:
                        baudRate = 9600;
                        break;
                }
                BaudRate = (uint) baudRate;

                return true;
            }
            catch (ObjectDisposedException)
            {
                _dialogsService.ShowMessageBox("Ошибка реестра",
                    @"Раздел реестра LocalMachine\Software\CardDispenserService закрыт для доступа.");
                return false;
            }
            catch (System.IO.IOException)
            {
                _dialogsService.ShowMessageBox("Ошибка реестра", "Один из параметров был помечен для удаления и не может быть прочитан.");
                return false;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so the key is
                // closed on success and on the caught failures.
                registryKey.Close();
            }
        }

        /// <summary>
        /// Carries a found port and speed out of the worker thread; the scan returns it as a
        /// nullable, with null for no dispenser.
        /// </summary>
        private struct CardDispenserSettings
        {
            public byte ComPort { get; set; }
            public uint BaudRate { get; set; }
        }
    }
}
