using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using CardDispenserService.Utils;
using CardDispenserServiceSettings.ViewModel;
using Xunit;

namespace Security.Tests
{
    public class SettingsViewModelTests
    {
        /// <summary>
        /// Records every message and always answers true, so no box is shown.
        /// </summary>
        class RecordingDialogs : IDialogsService
        {
            public readonly List<string> Messages = new List<string>();

            public bool? ShowMessageBox(string header, string message)
            {
                Messages.Add(message);
                return true;
            }
        }

        readonly RecordingDialogs _dialogs = new RecordingDialogs();
        readonly MainWindowViewModel _viewModel;

        public SettingsViewModelTests() => _viewModel = new MainWindowViewModel(_dialogs);

        [Fact]
        public void LoadSettingsFallsBackToDefaults()
        {
            TestRegistry.DeleteServiceKey();
            Assert.True(_viewModel.LoadSettings());
            // With no key, the defaults are port 0, COM 1 and 9600 baud.
            Assert.Equal((0, 1, 9600u), (_viewModel.TcpPort, _viewModel.ComPort, _viewModel.BaudRate));

            // A TCP port above 65535, COM 300 and baud 1234 all fall back to the defaults
            // silently, as the empty message list shows.
            TestRegistry.SetServiceKey(70000, 300, 1234);
            Assert.True(_viewModel.LoadSettings());
            Assert.Equal((0, 1, 9600u), (_viewModel.TcpPort, _viewModel.ComPort, _viewModel.BaudRate));
            Assert.Empty(_dialogs.Messages);
        }

        [Fact]
        public void SavedSettingsAreWhatTheServiceReads()
        {
            TestRegistry.DeleteServiceKey();
            _viewModel.TcpPort = 5055;
            _viewModel.ComPort = 4;
            _viewModel.BaudRate = 57600;
            // What is saved here must round-trip through the service's own RegistryUtil.
            _viewModel.SaveSettingsCmd.Execute(null);

            var settings = RegistryUtil.LoadSettings();
            Assert.Equal((5055, 4, 57600u), (settings.ServerPort, settings.DispenserComPort, settings.BaudRate));
        }

        [Fact]
        public void FoundTcpPortCanBeBound()
        {
            // The command picks a nonzero port that can be bound on any address.
            _viewModel.GetTcpPortCmd.Execute(null);
            Assert.NotEqual(0, _viewModel.TcpPort);
            var listener = new TcpListener(IPAddress.Any, _viewModel.TcpPort);
            listener.Start();
            listener.Stop();
        }

        [Fact]
        public void ConnectionCheckTellsWhetherTheDispenserAnswers()
        {
            _viewModel.ComPort = 1;
            _viewModel.CheckDispenserConnectionCmd.Execute(null);
            // The exact user-facing texts are compared, so changing them breaks this test. Only
            // COM 1 answers.
            Assert.Equal("Соединение успешно.", _viewModel.InfoMessage);

            _viewModel.ComPort = 7;
            _viewModel.CheckDispenserConnectionCmd.Execute(null);
            Assert.Equal("Не удалось подключиться к диспенсеру.", _viewModel.InfoMessage);
        }
    }
}
