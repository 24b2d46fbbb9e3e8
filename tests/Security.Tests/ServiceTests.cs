using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using CardDispenserService;
using CardDispenserService.Networking;
using CardDispenserService.Utils;
using CardDispenserServiceCore.CardDispenser;
using CardDispenserServiceCore.Networking;
using GaldeDex.Cards;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The service as Program joins it, over the AD3_API stand-in, with requests sent over
    /// loopback as the client sends them.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        static readonly JavaScriptSerializer Serializer = new JavaScriptSerializer();
        readonly string _cardPath = Path.GetTempFileName();
        readonly ushort _port = FreePort();
        readonly CardDispernserService _service;

        public ServiceTests()
        {
            // The card file is removed so each test starts with no image; the constructor's move
            // then acts on the dispenser's own card.
            File.Delete(_cardPath);
            Environment.SetEnvironmentVariable("AD3_CARD", _cardPath);
            _service = StartService(_port, comPort: 1);
            Move(MoveType.ToFront); // the stand-in keeps its card between tests
        }

        public void Dispose()
        {
            _service.Stop();
            File.Delete(_cardPath);
        }

        /// <summary>
        /// Port 0 lets the system pick a free port. Stopping releases it for the service to bind.
        /// </summary>
        static ushort FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static CardDispernserService StartService(ushort port, int comPort)
        {
            // The key must be written before LoadSettings reads it. COM port 1 answers; port 7
            // gives DispenserNotFound.
            TestRegistry.SetServiceKey(port, comPort, 9600);
            var server = new DispenserTcpServer();
            var dispenser = new Dispenser_SK_AD3();
            var service = new CardDispernserService(RegistryUtil.LoadSettings(), server, dispenser);
            service.StartDebug();
            return service;
        }

        /// <summary>
        /// One request per connection: a UTF-8 JSON line out, one line back. ReadLine gives null if
        /// the service closes without answering.
        /// </summary>
        static string SendLine(ushort port, string line)
        {
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, port);
                var stream = client.GetStream();
                var writer = new StreamWriter(stream, Encoding.UTF8);
                writer.WriteLine(line);
                writer.Flush();
                return new StreamReader(stream, Encoding.UTF8).ReadLine();
            }
        }

        static TcpServerAnswer<T> Send<T>(ushort port, TcpClientRequestBase request) =>
            Serializer.Deserialize<TcpServerAnswer<T>>(SendLine(port, Serializer.Serialize(request)));

        TcpServerAnswer Move(MoveType moveType) =>
            Send<object>(_port, new TcpClientRequest<MoveCardRequestArgs>
            {
                request = RequestType.MoveCard,
                args = new MoveCardRequestArgs { moveMode = moveType }
            });

        CardDispenserServiceCore.Networking.SensorsInfo Sensors()
        {
            var answer = Send<CardDispenserServiceCore.Networking.SensorsInfo>(_port,
                new TcpClientRequest<GetSensorsInfoRequestArgs> { request = RequestType.GetSensorsInfo });
            Assert.Equal(ServiceResult.Success, answer.result);
            return answer.resultValue;
        }

        /// <summary>
        /// Only hotelKey varies between calls. The times are Utc, so JavaScriptSerializer's
        /// epoch-millisecond form carries these clock values unchanged; a Local time would shift by
        /// the UTC offset. canForceOpen false is read back below as CannotOpenDeadbolt true.
        /// </summary>
        static TcpClientRequest<IssueGuestCardRequestArgs> GuestCardRequest(int hotelKey) =>
            new TcpClientRequest<IssueGuestCardRequestArgs>
            {
                request = RequestType.IssueGuestCard,
                args = new IssueGuestCardRequestArgs
                {
                    hotelKey = hotelKey,
                    cardNumber = 654321,
                    building = 2,
                    rooms = new short[] { 305, 307 },
                    canForceOpen = false,
                    from = new DateTime(2026, 12, 13, 14, 30, 15, DateTimeKind.Utc),
                    to = new DateTime(2026, 12, 20, 12, 0, 0, DateTimeKind.Utc)
                }
            };

        [Fact]
        public void SensorsFollowTheCardsMoves()
        {
            var idle = Sensors();
            // At the start no card is at any position and one is in the box.
            Assert.False(idle.hasCardInRfPosition || idle.hasCardInICPosition || idle.hasCardInFrontHoldingPosition);
            Assert.True(idle.hasCardInCardsBox);

            Assert.Equal(ServiceResult.Success, Move(MoveType.ToRFPosition).result);
            Assert.True(Sensors().hasCardInRfPosition);
            Assert.Equal(ServiceResult.Success, Move(MoveType.ToICPosition).result);
            var atIc = Sensors();
            Assert.True(atIc.hasCardInICPosition);
            Assert.False(atIc.hasCardInRfPosition);
            Assert.Equal(ServiceResult.Success, Move(MoveType.ToFrontHoldingPosition).result);
            Assert.True(Sensors().hasCardInFrontHoldingPosition);
            Assert.Equal(ServiceResult.Success, Move(MoveType.ToCaptureBox).result);
            var captured = Sensors();
            Assert.True(captured.hasCardInCaptureBox);
            Assert.False(captured.hasCardInFrontHoldingPosition);
        }

        [Fact]
        public void MoveOutsideMoveTypeIsAnIncorrectParameter()
        {
            // moveMode 9 lies outside MoveType; a request with no args at all is refused the same
            // way.
            var answer = SendLine(_port, "{\"request\":1,\"args\":{\"moveMode\":9}}");
            Assert.Equal(ServiceResult.IncorrectParameter, Serializer.Deserialize<TcpServerAnswer>(answer).result);
            Assert.Equal(ServiceResult.IncorrectParameter, Serializer.Deserialize<TcpServerAnswer>(SendLine(_port, "{\"request\":1}")).result);
        }

        [Fact]
        public void GuestCardIsWrittenIntoSectors12And13()
        {
            // A guest card is written only with a card in the RF position.
            Move(MoveType.ToRFPosition);
            var request = GuestCardRequest(123456);
            Assert.Equal(ServiceResult.Success, Send<object>(_port, request).result);

            var image = File.ReadAllBytes(_cardPath);
            foreach (var sector in new[] { 12, 13 })
            {
                // Blocks 0 to 2 of each sector, skipping the trailer. For example, sector 13
                // starts at byte 52 * 16 = 832.
                var blocks = Enumerable.Range(0, 3).Select(b => image.Skip((sector * 4 + b) * 16).Take(16).ToArray()).ToArray();
                var card = new GuestCard();
                Assert.True(card.LoadFromBytes(blocks));
                Assert.Equal(123456, card.HotelKey);
                Assert.Equal(654321, card.Number);
                Assert.Equal(2, card.Building);
                Assert.Equal(new[] { 305, 307 }, card.Rooms);
                Assert.Equal(request.args.from, card.From);
                Assert.Equal(request.args.to, card.Until);
                Assert.True(card.CannotOpenDeadbolt);
            }
        }

        [Fact]
        public void GuestCardNeedsValidValuesAndACardAtTheReader()
        {
            // No card is at the reader yet, so these answers show that parameters are checked
            // before the card position.
            Assert.Equal(ServiceResult.IncorrectParameter, Send<object>(_port, GuestCardRequest(99999)).result);
            Assert.Equal(ServiceResult.IncorrectParameter, Serializer.Deserialize<TcpServerAnswer>(SendLine(_port, "{\"request\":2}")).result);
            Assert.Equal(ServiceResult.IncorrectParameter, Serializer.Deserialize<TcpServerAnswer>(SendLine(_port, "{\"request\":2,\"args\":{\"building\":300}}")).result);
            var noRooms = GuestCardRequest(123456);
            noRooms.args.rooms = null;
            Assert.Equal(ServiceResult.IncorrectParameter, Send<object>(_port, noRooms).result);
            Move(MoveType.ToRFPosition);
            noRooms.args.rooms = new short[0];
            // Empty rooms is refused even with a card at the reader.
            Assert.Equal(ServiceResult.IncorrectParameter, Send<object>(_port, noRooms).result);
            Move(MoveType.ToFront);
            Assert.Equal(ServiceResult.NoCardInRfPosition, Send<object>(_port, GuestCardRequest(123456)).result);
            Move(MoveType.ToFrontHoldingPosition);
            // The front holding position does not count as the RF position.
            Assert.Equal(ServiceResult.NoCardInRfPosition, Send<object>(_port, GuestCardRequest(123456)).result);
        }

        [Fact]
        public void CardWithAnotherSectorKeyIsAnIncorrectCard()
        {
            var image = new byte[1024];
            for (var sector = 0; sector < 16; sector++)
                Array.Copy(new byte[] { 1, 2, 3, 4, 5, 6, 0xFF, 0x07, 0x80, 0x69 }, 0, image, sector * 64 + 48, 10);
            File.WriteAllBytes(_cardPath, image);
            // With the card at the IC position, the answer is IncorrectCard rather than
            // NoCardInRfPosition.
            Move(MoveType.ToICPosition);
            Assert.Equal(ServiceResult.IncorrectCard, Send<object>(_port, GuestCardRequest(123456)).result);
        }

        [Fact]
        public void FailuresAreAnswered()
        {
            Assert.Equal(ServiceResult.IncorrectInput, Serializer.Deserialize<TcpServerAnswer>(SendLine(_port, "not a request")).result);
            Assert.Equal(ServiceResult.IncorrectInput, Serializer.Deserialize<TcpServerAnswer>(SendLine(_port, "")).result);

            // The constructor already moved the card to the front, so this second move has nothing
            // to move.
            var ejectNothing = Move(MoveType.ToFront);
            Assert.Equal(ServiceResult.EncoderError, ejectNothing.result);
            Assert.Equal(0x5002, ejectNothing.encoderErrorCode);

            // A path inside _cardPath can never be opened, so the card image cannot be read.
            Environment.SetEnvironmentVariable("AD3_CARD", Path.Combine(_cardPath, "missing", "card.bin"));
            Move(MoveType.ToRFPosition);
            var unreadableCard = Send<object>(_port, GuestCardRequest(123456));
            Assert.Equal(ServiceResult.EncoderError, unreadableCard.result);
            Assert.Equal(0x5005, unreadableCard.encoderErrorCode);

            var otherPort = FreePort();
            // The second service still listens and answers even though its dispenser does not. It
            // is stopped in finally so its port is released if an assert fails.
            var noDispenser = StartService(otherPort, comPort: 7);
            try
            {
                var answer = Send<object>(otherPort, new TcpClientRequest<GetSensorsInfoRequestArgs> { request = RequestType.GetSensorsInfo });
                Assert.Equal(ServiceResult.DispenserNotFound, answer.result);
            }
            finally
            {
                noDispenser.Stop();
            }
        }

        [Fact]
        public void CustomCommand200MovesTheListenerToTheNewPort()
        {
            var newPort = FreePort();
            TestRegistry.SetServiceKey(newPort, 1, 9600);
            // OnCustomCommand is non-public, so it is reached through reflection. Command 200
            // rereads the port from the registry written just above.
            typeof(CardDispernserService).GetMethod("OnCustomCommand", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(_service, new object[] { 200 });

            // Connect to the old port is refused, which SendLine surfaces as SocketException.
            Assert.Throws<SocketException>(() => SendLine(_port, "{}"));
            Assert.Equal(ServiceResult.Success, Serializer.Deserialize<TcpServerAnswer>(SendLine(newPort, "{\"request\":0}")).result);
        }

        [Fact]
        public void StopClosesTheListener()
        {
            // Dispose calls Stop again, so a second Stop must not throw.
            _service.Stop();
            Assert.Throws<SocketException>(() => SendLine(_port, "{}"));
        }
    }
}
