/*
 * A WPF window that sends requests to the card dispenser service over a loopback TCP connection
 * and logs each exchange in the output text box. When the window is built, it reads the service
 * port from the registry and closes itself if that fails. Each click on the send button builds a
 * typed request from the checked radio button and the form fields. The request is serialized to
 * JSON with one shared JavaScriptSerializer, written as one line, and the single reply line is
 * deserialized. A new connection is opened for every request, so requests share only the port and
 * the serializer.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows;
using Microsoft.Win32;
using GaldeDex;
using CardDispenserServiceCore;
using CardDispenserServiceCore.Networking;
using System.IO;

namespace CardDispenserServiceClient
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set by _LoadSettings before the window is usable; every request connects to this port on
        /// the loopback address.
        /// </summary>
        private ushort _servicePort;

        /// <summary>
        /// One instance both serializes outgoing requests and deserializes replies, so both sides
        /// of the exchange use the same JSON mapping of public fields.
        /// </summary>
        readonly JavaScriptSerializer serializer = new JavaScriptSerializer();

        public MainWindow()
        {
            InitializeComponent();

            // If the settings cannot be loaded, the window is closed and the combo box setup below
            // is skipped.
            var result = _LoadSettings();

            if (result == false)
            {
                Close();
                return;
            }

            // Fills the move combo box with every MoveType member, so SelectedValue holds a
            // MoveType for the MoveCard request.
            MoveTypeCb.ItemsSource = Enum.GetValues(typeof(MoveType));
        }

        /// <summary>
        /// Reads the TCP port from the service registry key into _servicePort. It returns true only
        /// after the value is found and range-checked; each failure shows a message box and returns
        /// false.
        /// </summary>
        bool _LoadSettings()
        {
            RegistryKey registryServiceKey = null;
            try
            {
                registryServiceKey = RegistryInfo.GetServiceRegistryKey();
            }
            catch (ObjectDisposedException)
            {
                MessageBox.Show("Раздел реестра " + RegistryInfo.RegistryKeyPath + " закрыт для доступа.");
                return false;
            }
            catch (System.Security.SecurityException)
            {
                MessageBox.Show("Нет прав на доступ к разделу реестра " + RegistryInfo.RegistryKeyPath + ".");
                return false;
            }

            if (registryServiceKey == null)
            {
                MessageBox.Show("Не удалось открыть раздел реестра " + RegistryInfo.RegistryKeyPath + " по неизвестной ошибке.");
                return false;
            }

            try
            {
                int serverPort;
                // GetValue returns null when the value name does not exist, which is reported
                // separately from a bad value.
                var tcpPortObj = registryServiceKey.GetValue(RegistryInfo.TcpServerPortKeyName);
                if (tcpPortObj == null)
                {
                    MessageBox.Show("Не установлено значение порта для tcp сервера.");
                    return false;
                }
                else
                {
                    // The cast assumes the value is stored as a 32-bit integer. For example, a
                    // stored 8080 becomes _servicePort 8080, while 70000 fails the range check
                    // below.
                    serverPort = (int)tcpPortObj;
                    if (serverPort > ushort.MaxValue || serverPort < 0)
                    {
                        MessageBox.Show(
                            string.Format("Некорректное значение tcp порта: {0}. Должно быть от 1 до {1}",
                            serverPort,
                            ushort.MaxValue));
                        return false;
                    }
                    else
                    {
                        _servicePort = (ushort)serverPort;
                        return true;
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                MessageBox.Show("Раздел реестра " + RegistryInfo.RegistryKeyPath + " закрыт для доступа.");
                return false;
            }
            catch (IOException)
            {
                MessageBox.Show("Один из параметров был помечен для удаления и не может быть прочитан.");
                return false;
            }
            finally
            {
                // Runs on every path after the key was opened, including the early returns, so the
                // registry handle is released.
                registryServiceKey.Close();
            }
        }

        /// <summary>
        /// Sends msg as one UTF-8 line. The service reads up to the newline, and Flush pushes the
        /// bytes out before the caller starts waiting for the reply. The writer is not disposed,
        /// because disposing it would close the network stream that the reply is read from.
        /// </summary>
        void WriteToClient(TcpClient client, string msg)
        {
            var stream = client.GetStream();

            var writer = new StreamWriter(stream, Encoding.UTF8);

            writer.WriteLine(msg);
            writer.Flush();
        }

        string ReadFromClient(TcpClient client)
        {
            // Waits on the UI thread, without spinning, until the first bytes of the reply arrive
            // or the service closes the connection.
            do
            {
            } while (client.Available == 0 && !client.Client.Poll(-1, SelectMode.SelectRead));

            var stream = client.GetStream();

            // Disposing the reader also disposes the network stream. After one reply line, this
            // connection cannot be used again.
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                // Returns null when the service closes the connection without sending a line,
                // which SendRequest turns into a null answer.
                var answer = reader.ReadLine();

                return answer;
            }
        }

        /// <summary>
        /// Opens a new loopback connection for each request, logs the request and the reply, and
        /// deserializes the reply into Answer. Returns null when the connection fails or no reply comes.
        /// </summary>
        Answer SendRequest<Args, Answer>(TcpClientRequest<Args> request)
            where Args : RequestArgs
            where Answer : TcpServerAnswer
        {
            // Fresh client per call; nothing is reused between requests.
            var client = new TcpClient();

            try
            {
                client.Connect(new IPEndPoint(IPAddress.Loopback, _servicePort));
            }
            catch (SocketException ex)
            {
                OuputTb.Text += (string.Format("Ошибка при подключении к сокету: {0}{1}", ex, Environment.NewLine));
                client.Close();
                // For the reference-type answers used here, default(Answer) is null, so a connect
                // failure looks the same to the caller as an empty reply.
                return default(Answer);
            }

            // отправляем запрос
            var msg = serializer.Serialize(request);

            // Log entry format, e.g. "14:05:09| request: GetSensorsInfo" followed by the JSON on
            // the next line.
            OuputTb.Text += (string.Format("{0}| request: {1}{2}{3}{4}", DateTime.Now.ToString("HH:mm:ss"), request.request, Environment.NewLine, msg, Environment.NewLine));

            WriteToClient(client, msg);

            // ждем ответа
            var result = ReadFromClient(client);

            OuputTb.Text += (string.Format("{0}| result: {1}{2}", DateTime.Now.ToString("HH:mm:ss"), Environment.NewLine, result + Environment.NewLine));

            // A reply line that is not valid JSON for Answer makes Deserialize throw here; only a
            // missing line is mapped to null.
            return result == null ? default(Answer) : serializer.Deserialize<Answer>(result);
        }

        /// <summary>
        /// Picks the request by the checked radio button. The returned answers are not used here;
        /// the log written by SendRequest is the only visible result.
        /// </summary>
        private void SendRequestClick(object sender, RoutedEventArgs e)
        {
            if (IsSensorsRb.IsChecked == true)
            {
                // The reply type resolves to the Networking SensorsInfo struct, because that
                // namespace is imported here and the CardDispenser one is not.
                SendRequest<GetSensorsInfoRequestArgs, TcpServerAnswer<SensorsInfo>>(new TcpClientRequest<GetSensorsInfoRequestArgs>()
                {
                    request = RequestType.GetSensorsInfo
                });
            }
            else if(IsMoveCardRb.IsChecked == true)
            {
                SendRequest<MoveCardRequestArgs, TcpServerAnswer>(new TcpClientRequest<MoveCardRequestArgs>
                {
                    request = RequestType.MoveCard,
                    args = new MoveCardRequestArgs
                    {
                        moveMode = (MoveType)MoveTypeCb.SelectedValue
                    }
                });
            }
            else if(IsIssueGuestCardRb.IsChecked == true)
            {
                // проверка полей формы
                var isError = false;
                // These stay null until their field parses and passes Create, so after the chain
                // below finishes with isError false, all four are non-null.
                HotelKey hotelKey = null;
                CardNumber cardNumber = null;
                Building building = null;
                RoomNumber room = null;

                int hotelKeyValue;
                // A field counts as invalid when it does not parse or when Create returns null for
                // the parsed value. Each later field is checked only if the earlier ones passed,
                // so at most one message is shown.
                isError = int.TryParse(HotelKeyTb.Text, out hotelKeyValue) == false ||
                    (hotelKey = HotelKey.Create(hotelKeyValue)) == null;

                if (isError)
                {
                    MessageBox.Show("Неверный код отеля");
                }
                else
                {
                    int cardNumberValue;
                    isError = int.TryParse(CardNumberTb.Text, out cardNumberValue) == false ||
                        (cardNumber = CardNumber.Create(cardNumberValue)) == null;

                    if (isError)
                    {
                        MessageBox.Show("Неверный номер карты");
                    }
                    else
                    {
                        byte buildingId;
                        // Parsed as a byte, so a building id such as 300 fails here before
                        // Building.Create is reached.
                        isError = byte.TryParse(BuildingTb.Text, out buildingId) == false ||
                            (building = Building.Create(buildingId)) == null;

                        if (isError)
                        {
                            MessageBox.Show("Неверный id здания");
                        }
                        else
                        {
                            short roomValue;
                            isError = short.TryParse(RoomTb.Text, out roomValue) == false ||
                                (room = RoomNumber.Create(roomValue)) == null;

                            if (isError)
                            {
                                MessageBox.Show("Неверный номер комнаты");
                            }
                        }
                    }
                }

                // Stops before building the request if any field failed, so the objects
                // dereferenced below are never null.
                if (isError) return;

                // Sends a single room, and leaves isLux, innerRooms, mutualRooms and
                // cardNumberToCancel at their defaults.
                var request = new TcpClientRequest<IssueGuestCardRequestArgs>
                {
                    request = RequestType.IssueGuestCard,
                    args = new IssueGuestCardRequestArgs
                    {
                        building = building.Id,
                        cardNumber = cardNumber.Value,
                        hotelKey = hotelKey.Value,
                        rooms = new short[] { (short)room.Value },
                        canForceOpen = IsOpenDeadboltCb.IsChecked == true,
                        
                        from = FromPicker.Value,
                        to = ToPicker.Value
                    }
                };
                        
                SendRequest<IssueGuestCardRequestArgs, TcpServerAnswer>(request);
            }
        }

        private void ClearClick(object sender, RoutedEventArgs e)
        {
            // Clears only the log text; no connection state is kept between requests.
            OuputTb.Text = null;
        }
    }
}
