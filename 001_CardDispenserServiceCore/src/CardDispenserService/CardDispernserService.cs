/*
 * Runs as a Windows service that lets a card dispenser be driven over TCP. Requests arrive as
 * IDispenserTcpServer events, and each handler writes a DispenserRequestResult back into the event
 * arguments. Every handler connects to the dispenser on the configured COM port, initializes it,
 * does its work and disposes it, so no connection stays open between requests. Handlers read
 * _settings on every request, so a reload through custom command 200 changes the COM port and baud
 * rate for the next request. A changed server port restarts the listener. Guest card issuing
 * builds three 16-byte blocks with two checksums and writes them to two sectors of a Mifare card.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.ServiceProcess;
using CardDispenserService.Networking;
using NLog;
using CardDispenserService.Utils;
using CardDispenserServiceCore.CardDispenser;
using GaldeDex;
using GaldeDex.Utils;
using CardDispenserServiceCore;
using CardDispenserServiceCore.Networking;

namespace CardDispenserService
{
    public class CardDispernserService : ServiceBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// OnCustomCommand replaces this object as a whole, and handlers read it when they run, so
        /// each request uses whichever settings object is current at that moment.
        /// </summary>
        ServiceSettings _settings;

        private readonly IDispenserTcpServer _dispenserTcpServer;
        private readonly IDispenser_SK_AD3 _dispenser;

        /// <summary>
        /// Each dependency is null-checked and the four server events are subscribed here, but the
        /// listener itself is only started by OnStart.
        /// </summary>
        public CardDispernserService(ServiceSettings settigs, IDispenserTcpServer dispenserTcpServer, IDispenser_SK_AD3 dispenser)
        {
            InitializeComponent();
            _settings = settigs ?? throw new ArgumentNullException("Settings can't be null");
            _dispenserTcpServer = dispenserTcpServer ?? throw new ArgumentNullException("Tcp server can't be null");
            _dispenser = dispenser ?? throw new ArgumentNullException("Card dispenser can't be null");
            _dispenserTcpServer.OnCardMoveRequest += _server_OnCardMoveRequest;
            _dispenserTcpServer.OnIssueCardRequest += _server_OnIssueCardRequest;
            _dispenserTcpServer.OnGetSensorsInfoRequest += _server_OnGetSensorsInfoRequest;
            _dispenserTcpServer.OnInvalidStop += _server_OnStop;
        }

        /// <summary>
        /// Exposes the protected OnStart so the start path can be invoked from outside; args
        /// defaults to null, which OnStart does not use.
        /// </summary>
        public void StartDebug(string[] args = null)
        {
            OnStart(args);
        }

        protected override void OnStart(string[] args)
        {
            // _StartTcpServer has already logged the failure; Stop ends the service instead of
            // leaving it running without a listener.
            if (!_StartTcpServer())
            {
                Stop();
                return;
            }
        }

        protected override void OnStop()
        {
            _StopTcpServer();
            Logger.Info("Служба остановлена");
        }

        protected override void OnCustomCommand(int command)
        {
            // Command 200 reloads settings from the registry; any other code goes to the base
            // handler.
            if(command == 200)
            {
                Logger.Info("Перезагузка настроек...");
                var currentSettings = _settings;
                // If loading returns null, _settings is left null and the service stops.
                _settings = RegistryUtil.LoadSettings();
                if (_settings == null)
                {
                    Stop();
                    return;
                }
                // Only a port change restarts the listener, because COM port and baud rate are
                // read per request. Example: moving from port 5000 to 5001 stops the listener on
                // 5000 and starts one on 5001; if 5001 cannot be opened, the service stops.
                if (currentSettings.ServerPort != _settings.ServerPort)
                {
                    _StopTcpServer();
                    if (!_StartTcpServer())
                    {
                        Stop();
                        return;
                    }
                }
            }
            else
            {
                base.OnCustomCommand(command);
            }
        }

        /// <summary>
        /// The server raises this after a socket error has stopped it; one restart on the current
        /// port is attempted, and the service stops if that fails.
        /// </summary>
        private void _server_OnStop(SocketException obj)
        {
            Logger.Error(obj, "Ошибка при работе tcp сервера. Сервер был остановлен. Попытка перезапустить его...");
            if (!_StartTcpServer())
            {
                Stop();
            }
        }


        /// <summary>
        /// Only a Mifare S50 card sitting in the RF or IC position is written. Sectors 12 and 13
        /// receive the same three blocks from GetGuestCardBytes, and a failed authentication
        /// reports IncorrectCard. Dispenser errors are mapped by _ProcessCardDispenserException,
        /// while other exceptions, such as one from an empty rooms array, propagate out of the
        /// handler.
        /// </summary>
        private void _server_OnIssueCardRequest(object sender, RequestEventArgs<IssueGuestCardRequestArgs> e)
        {
            try
            {
                // Disposing the injected dispenser disconnects it at the end of every request;
                // Connect clears its disposed flag, so the same instance can be reopened by the
                // next request.
                using (_dispenser)
                {
                    _dispenser.Connect(_settings.DispenserComPort, _settings.BaudRate, InitAddress.Address0);
                    _dispenser.Initialize(InitMode.NotMovesCard, true);
                    // With neither the RF nor the IC position occupied, the result is NoCard and
                    // nothing else is sent to the card.
                    var sensorsInfo = _dispenser.GetSensorsInfo();
                    if(sensorsInfo.HasCardInRfPosition || sensorsInfo.HasCardInICPosition)
                    {
                        var cardType = _dispenser.CheckRfCardType();
                        if (cardType == RFCardType.MifareS50)
                        {
                            // The card bytes are built before authentication, so a request that
                            // fails to build stops before anything is written.
                            var guestCardBytes = GetGuestCardBytes(e.Args);
                            // AuthSector records sector 12, and every WriteBlock below addresses a
                            // block of that sector until the next successful AuthSector.
                            if(_dispenser.AuthSector(12, new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, KeyMode.A))
                            {
                                // Block 3 is written twice, once before and once after blocks 0 to
                                // 2, each time with a different fixed 16-byte value, so the data
                                // writes happen between the two.
                                _dispenser.WriteBlock(3, new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xff, 0x07, 0x80, 0x69, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
                                _dispenser.WriteBlock(0, guestCardBytes[0]);
                                _dispenser.WriteBlock(1, guestCardBytes[1]);
                                _dispenser.WriteBlock(2, guestCardBytes[2]);
                                _dispenser.WriteBlock(3, new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x8f, 0x07, 0x87, 0x69, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
                                // The same three blocks are then written to sector 13; block 3 of
                                // that sector is not written.
                                if (_dispenser.AuthSector(13, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, KeyMode.A))
                                {
                                    _dispenser.WriteBlock(0, guestCardBytes[0]);
                                    _dispenser.WriteBlock(1, guestCardBytes[1]);
                                    _dispenser.WriteBlock(2, guestCardBytes[2]);
                                    // Success is reported only after both sectors are written; a
                                    // write that throws is mapped in the catch, possibly after
                                    // sector 12 was already changed.
                                    e.DispenserResult = DispenserRequestResult.Success;
                                }    
                                else
                                {
                                    e.DispenserResult = DispenserRequestResult.CreateStateError(DispenserResult.IncorrectCard);
                                }
                            }
                            else
                            {
                                e.DispenserResult = DispenserRequestResult.CreateStateError(DispenserResult.IncorrectCard);
                            }
                        }
                        else
                        {
                            // An Unknown card type is reported as no card, and any other non-S50
                            // type as the wrong card.
                            e.DispenserResult = cardType == RFCardType.Unknown ?
                                DispenserRequestResult.CreateStateError(DispenserResult.NoCard) : DispenserRequestResult.CreateStateError(DispenserResult.IncorrectCard);
                        }
                    }
                    else
                    {
                        e.DispenserResult = DispenserRequestResult.CreateStateError(DispenserResult.NoCard);
                    }
                }
            }
            catch (CardDispenserException cde)
            {
                e.DispenserResult = _ProcessCardDispenserException(cde);
            }
        }

        /// <summary>
        /// Translates the network MoveType to the dispenser's MoveMode; an unmapped value throws a
        /// plain Exception, which the move handler does not catch.
        /// </summary>
        MoveMode _GetMoveModeFromModeType(MoveType moveType)
        {
            switch (moveType)
            {
                case MoveType.ToFront:
                    return MoveMode.ToFront;
                case MoveType.ToFrontHoldingPosition:
                    return MoveMode.ToFrontHoldingPosition;
                case MoveType.ToICPosition:
                    return MoveMode.ToICPosition;
                case MoveType.ToRFPosition:
                    return MoveMode.ToRFPosition;
                case MoveType.ToCaptureBox:
                    return MoveMode.ToCaptureBox;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Uses the same connect and initialize sequence as the other handlers, then moves the card
        /// to the requested position.
        /// </summary>
        private void _server_OnCardMoveRequest(object sender, RequestEventArgs<MoveCardRequestArgs> e)
        {
            try
            {
                using (_dispenser)
                {
                    _dispenser.Connect(_settings.DispenserComPort, _settings.BaudRate, InitAddress.Address0);
                    _dispenser.Initialize(InitMode.NotMovesCard, true);
                    var dispenserMoveMode = _GetMoveModeFromModeType(e.Args.moveMode);
                    _dispenser.MoveCard(dispenserMoveMode);
                    e.DispenserResult = DispenserRequestResult.Success;
                }
            }
            catch (CardDispenserException cde)
            {
                e.DispenserResult = _ProcessCardDispenserException(cde);
            }
        }

        /// <summary>
        /// DispenserResult and ResultValue are set together on success; on a dispenser error only
        /// DispenserResult is set, and ResultValue keeps what the event args already held.
        /// </summary>
        void _server_OnGetSensorsInfoRequest(object sender, RequestEventArgs<GetSensorsInfoRequestArgs, CardDispenserServiceCore.Networking.SensorsInfo> e)
        {
            try
            {
                using (_dispenser)
                {
                    _dispenser.Connect(_settings.DispenserComPort, _settings.BaudRate, InitAddress.Address0);
                    _dispenser.Initialize(InitMode.NotMovesCard, true);
                    var sensorsInfo = _dispenser.GetSensorsInfo();
                    e.DispenserResult = DispenserRequestResult.Success;
                    // Copies the dispenser's sensor flags one to one into the network type; the
                    // capture box flag comes from CaptureBoxIsFilled.
                    e.ResultValue = new CardDispenserServiceCore.Networking.SensorsInfo
                    {
                        hasCardInCaptureBox = sensorsInfo.CaptureBoxIsFilled,
                        hasCardInCardsBox = sensorsInfo.HasCardInCardsBox,
                        hasCardInFrontHoldingPosition = sensorsInfo.HasCardInFrontHoldingPosition,
                        hasCardInICPosition = sensorsInfo.HasCardInICPosition,
                        hasCardInRfPosition = sensorsInfo.HasCardInRfPosition,
                        hasInsufficientAmountInCardsBox = sensorsInfo.HasInsufficientCardsInCardsBox,
                    };
                }
            }
            catch (CardDispenserException cde)
            {
                e.DispenserResult = _ProcessCardDispenserException(cde);
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the listener cannot start, so each caller decides
        /// to stop the service; only SocketException is caught.
        /// </summary>
        private bool _StartTcpServer()
        {
            Logger.Info($"Запуск tcp сервера с портом {_settings.ServerPort}");
            try
            {
                _dispenserTcpServer.Start(_settings.ServerPort);
                return true;
            }
            catch (SocketException e)
            {
                Logger.Fatal(e, "Ошибка при запуске tcp сервера");
                return false;
            }
        }
        private void _StopTcpServer()
        {
            Logger.Info($"Остановка tcp сервера с портом: {_dispenserTcpServer.Port}");
            _dispenserTcpServer.Stop();
        }

        /// <summary>
        /// Builds the three 16-byte data blocks. Numbers of up to six digits are split into three
        /// two-digit groups, each passed through CardsUtils.IntToByte; for example, hotelKey 123456
        /// gives 12, 34 and 56 in block 0 bytes 0 to 2. A room number is the floor times 100 plus
        /// the room, so 305 puts floor 3 in block 0 byte 6 and room 5 in block 2 byte 0. rooms must
        /// have at least one element.
        /// </summary>
        byte[][] GetGuestCardBytes(IssueGuestCardRequestArgs issueGuestCardRequest)
        {
            var cardBytes = new byte[3][];
            for (int i = 0; i < 3; i++)
            {
                cardBytes[i] = new byte[16];
            }
            var byte0 = cardBytes[0];
            var hotelKey = issueGuestCardRequest.hotelKey;
            byte0[0] = CardsUtils.IntToByte(hotelKey / 10000);
            byte0[1] = CardsUtils.IntToByte((hotelKey / 100) % 100);
            byte0[2] = CardsUtils.IntToByte(hotelKey % 100);
            // The same constant 13 also starts the additive checksum in block 1 byte 12.
            byte0[3] = 13;
            var cardNumberToCancel = issueGuestCardRequest.cardNumberToCancel;
            // A cardNumberToCancel of 0 means none: byte 4 and bytes 12 to 14 stay 0.
            if (cardNumberToCancel != 0)
            {
                byte0[4] = 1;
                byte0[12] = CardsUtils.IntToByte(cardNumberToCancel / 10000);
                byte0[13] = CardsUtils.IntToByte((cardNumberToCancel / 100) % 100);
                byte0[14] = CardsUtils.IntToByte(cardNumberToCancel % 100);
            }

            var building = issueGuestCardRequest.building;
            // The floor is taken from the first room only; the other rooms contribute just their
            // last two digits.
            var floor = (byte)(issueGuestCardRequest.rooms[0] / 100);
            byte0[5] = building;
            byte0[6] = floor;
            var rooms = issueGuestCardRequest.rooms;
            var byte2 = cardBytes[2];
            byte2[0] = (byte)(rooms[0] % 100);
            // A lux card gets the inner rooms as a bit set in block 0 byte 8 with the lowest bit
            // forced on, and its extra rooms are not written. Otherwise the second and later rooms
            // go to block 2 from byte 1 on. Bytes 8 to 15 are overwritten below, so only the first
            // eight rooms survive, and more than sixteen rooms throws.
            if (issueGuestCardRequest.isLux)
            {
                byte0[8] = (byte)(CardsUtils.GetByteFromShared(issueGuestCardRequest.innerRooms) | 1);
            }
            else if (rooms.Length > 1)
            {
                for (int i = 1; i < rooms.Length; i++)
                {
                    byte2[i] = (byte)(rooms[i] % 100);
                }
            }
            var cardNumber = issueGuestCardRequest.cardNumber;
            byte0[9] = CardsUtils.IntToByte(cardNumber / 10000);
            byte0[10] = CardsUtils.IntToByte((cardNumber / 100) % 100);
            byte0[11] = CardsUtils.IntToByte(cardNumber % 100);
            byte0[15] = CardsUtils.GetByteFromShared(issueGuestCardRequest.mutualRooms);
            // The start time is stored 100 days earlier than requested, while the end time is
            // stored as given.
            var fromTime = issueGuestCardRequest.from.AddDays(-100);
            var toTime = issueGuestCardRequest.to;
            var byte1 = cardBytes[1];
            byte1[0] = CardsUtils.IntToByte(fromTime.Second);
            byte1[1] = CardsUtils.IntToByte(fromTime.Minute);
            byte1[2] = CardsUtils.IntToByte(fromTime.Hour);
            byte1[3] = CardsUtils.IntToByte(fromTime.Day);
            byte1[4] = CardsUtils.IntToByte(fromTime.Month);
            // Years are stored as the offset from 2000.
            byte1[5] = CardsUtils.IntToByte(fromTime.Year - 2000);
            byte1[6] = CardsUtils.IntToByte(toTime.Second);
            byte1[7] = CardsUtils.IntToByte(toTime.Minute);
            byte1[8] = CardsUtils.IntToByte(toTime.Hour);
            byte1[9] = CardsUtils.IntToByte(toTime.Day);
            byte1[10] = CardsUtils.IntToByte(toTime.Month);
            byte1[11] = CardsUtils.IntToByte(toTime.Year - 2000);
            // Additive checksum over building, floor and the last two digits of every room,
            // truncated to a byte; lux cards include rooms that were not written. Example:
            // building 1 with rooms 305 and 306 gives 13 + 1 + 3 + 5 + 6 = 28.
            byte1[12] = (byte)(13 + building + floor + rooms.Select(rn => rn % 100).Sum());
            byte1[13] = 7;
            byte2[9] = 0x53;
            // 0 when the card may force open, 1 otherwise.
            byte2[8] = (byte)(issueGuestCardRequest.canForceOpen ? 0 : 1);
            byte2[12] = 1;
            byte2[13] = 1;
            byte2[14] = 2;
            byte2[15] = 5;

            // Computed only after every byte it covers is final, then stored low byte first in
            // block 2 bytes 10 and 11.
            var crc16 = _GetCrc16FromArrays(cardBytes[0], cardBytes[1], cardBytes[2]);
            byte2[10] = (byte)(crc16 & 0xff);
            byte2[11] = (byte)((crc16 >> 8) & 0xff);
            return cardBytes;
        }
        /// <summary>
        /// Covers block 0 bytes 3, 5, 6 and 7 and block 2 bytes 0 to 7, where the rooms are; card
        /// numbers, dates and the hotel key lie outside it.
        /// </summary>
        short _GetCrc16FromArrays(byte[] data0, byte[] data1, byte[] data2)
        {
            var crc16Data = new byte[]
            {
                data0[3], data0[5], data0[6], data0[7],
                data2[0], data2[1], data2[2], data2[3], data2[4], data2[5], data2[6], data2[7]
            };
            return _Crc16(crc16Data, 12);
        }
        /// <summary>
        /// CRC-16 with polynomial 0x1021, initial value 0xFFFF and no final XOR. Bytes are fed from
        /// the last index down to the first, most significant bit first. length must not exceed
        /// pData.Length. Each step is cast back to short, so only the low 16 bits carry over.
        /// </summary>
        private short _Crc16(byte[] pData, int length)
        {
            short i;
            short wCrc = unchecked((short)0xffff);
            while (length-- > 0)
            {
                wCrc = (short)(wCrc ^ pData[length]);
                for (i = 0; i < 8; i++)
                {
                    wCrc = (short)((wCrc & 0x8000) > 0 ? (wCrc << 1) ^ 0x1021 : wCrc << 1);
                }
            }
            return (short)(wCrc & 0xffff);
        }

        /// <summary>
        /// Codes 0x3000 and 0x3002 are reported as NotFound; every other code is passed back
        /// unchanged as an internal error.
        /// </summary>
        private DispenserRequestResult _ProcessCardDispenserException(CardDispenserException cde)
        {
            switch (cde.ErrorCode)
            {
                case 0x3000:
                case 0x3002:
                    return DispenserRequestResult.CreateStateError(DispenserResult.NotFound);
                default:
                    return DispenserRequestResult.CreateInternalError(cde.ErrorCode);
            }
        }

        #region components
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
        #endregion components
    }
}
