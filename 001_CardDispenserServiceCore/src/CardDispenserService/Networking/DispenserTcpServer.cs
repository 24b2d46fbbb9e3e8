using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Web.Script.Serialization;
using System.Text;
using GaldeDex;
using System.Linq;
using System.Threading;
using CardDispenserServiceCore.Networking;

namespace CardDispenserService.Networking
{
    /// <summary>
    /// Outcome a handler reports for one dispenser operation. _FromDispenserResult maps every
    /// member to a ServiceResult, so a new member needs a case there or that method throws.
    /// </summary>
    public enum DispenserResult
    {
        Success,
        NotFound,
        NoCard,
        IncorrectCard,
        InternalError
    }

	/// <summary>
	/// Класс описывает результат запроса, который идет от DispenserTcpServer к обработчику события.
	/// 
	/// Если обработчик должен вернуть ошибку состояния, то создается результат через CreateStateError.
	/// 
	/// Если же ошибка не покрывается перечислением DispenserResult,
	/// то создается DispenserResult.InternalError с дополнительной передачей кода ошибки через CreateInternalError.
	/// 
	/// При успешном выполнении запроса используется Success.
	/// </summary>
    public class DispenserRequestResult
    {
        /// <summary>
        /// The only success instance. The constructor is private and both factories reject Success.
        /// </summary>
        public static readonly DispenserRequestResult Success = new DispenserRequestResult(DispenserResult.Success, null);

        public DispenserResult Result { get; }
        public int? DispenserErrorCode { get; }

        public bool IsInternalError { get; }
        public bool IsStateError { get; }

        /// <summary>
        /// For Success both flags stay false; otherwise exactly one of them is set.
        /// </summary>
        private DispenserRequestResult(DispenserResult result, int? code)
        {
            IsInternalError = false;
            IsStateError = false;
            Result = result;
            if (result == DispenserResult.InternalError)
                IsInternalError = true;
            else if (result != DispenserResult.Success)
                IsStateError = true;
            DispenserErrorCode = code;
        }

        /// <summary>
        /// Accepts only NotFound, NoCard and IncorrectCard, so a state error never carries an error
        /// code.
        /// </summary>
        public static DispenserRequestResult CreateStateError(DispenserResult error)
        {
            if (error == DispenserResult.Success || error == DispenserResult.InternalError)
                throw new ArgumentException("error can't be equal to DispenserResult.Success or DispenserResult.InternalError");
            return new DispenserRequestResult(error, null);
        }

        /// <summary>
        /// DispenserErrorCode is non-null only for results built here; the code is sent to the
        /// client as an encoder error.
        /// </summary>
        public static DispenserRequestResult CreateInternalError(int dispenserErrorCode)
            => new DispenserRequestResult(DispenserResult.InternalError, dispenserErrorCode);

        /// <summary>
        /// Value equality over all four properties.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is DispenserRequestResult other))
                return false;

            return Result == other.Result && DispenserErrorCode == other.DispenserErrorCode && IsInternalError == other.IsInternalError && IsStateError == other.IsStateError;
        }
    }

    /// <summary>
    /// Класс описывает аргумент события, который вызывается из DispenserTcpServer, когда обрабатывается 
    /// запрос от клиента.
    /// Содержит результат взаимодействия с диспенсером - DispenserRequestResult.
    /// </summary>
    public class RequestEventArgs : EventArgs
    {
        /// <summary>
        /// Stays null unless a handler assigns it. _ProcessMessage reads its Result once the event
        /// returns, so a subscribed handler must always set it.
        /// </summary>
        public DispenserRequestResult DispenserResult { get; set; }
    }

    /// <summary>
    /// Класс описывает аргумент события, который вызывается из DispenserTcpServer, когда обрабатывается 
    /// запрос от клиента.
    /// Содержит данные запроса клиента.
    /// </summary>
    public class RequestEventArgs<ArgsType> : RequestEventArgs
        where ArgsType : RequestArgs
    {
        public ArgsType Args { get; }

        public RequestEventArgs(ArgsType args)
            => Args = args;
    }

    /// <summary>
    /// Класс описывает аргумент события, который вызывается из DispenserTcpServer, когда обрабатывается 
    /// запрос от клиента.
    /// Содержит данные запроса клиента и значение результата запроса.
    /// </summary>
    public class RequestEventArgs<ArgsType, ResultValueType> : RequestEventArgs<ArgsType>
        where ArgsType : RequestArgs
    {
        /// <summary>
        /// SensorsInfo is a struct, so after boxing this is never null for the sensors request,
        /// even if the handler leaves it unset.
        /// </summary>
        public ResultValueType ResultValue { get; set; }

        public RequestEventArgs(ArgsType args) : base(args) { }
    }

    /// <summary>
    /// Класс описывает сервер, что отвечает на запросы клиентов.
    /// Уведомляет об запросах путем вызова события: 
    ///     OnIssueCardRequest
    ///     OnCardMoveRequest
    ///     OnGetSensorsInfoRequest
    ///     
	/// Слушает через создаваемый ТСР сервер на указанном порте.
    /// Отлавливает исключения: ObjectDisposedException, InvalidOperationException, OutOfMemoryException, IOException
    /// в случае таковых обработка клиента прекращается. 
    /// </summary>
    public interface IDispenserTcpServer
    {
        event EventHandler<RequestEventArgs<IssueGuestCardRequestArgs>> OnIssueCardRequest;
        event EventHandler<RequestEventArgs<MoveCardRequestArgs>> OnCardMoveRequest;
        event EventHandler<RequestEventArgs<GetSensorsInfoRequestArgs, SensorsInfo>> OnGetSensorsInfoRequest;

        /// <summary>Вызывается, когда: непредвиденно остановился слушатель запросов</summary>
        event Action<SocketException> OnInvalidStop;
        /// <summary>Работает ли сервер</summary>
        bool Running { get; }
        /// <summary>Номер порта</summary>
        ushort Port { get; }

        /// <summary>
        /// Запускает ТСР сервер на указанном порте
        /// </summary>
		void Start(ushort port);

        /// <summary>
        /// Останавливает и закрывает ТСР сервер
        /// </summary>
        void Stop();
    }

    /// <summary>
    /// Класс описывает сервер, что отвечает на запросы клиентов.
    /// Уведомляет об запросах путем вызова события: 
    ///     OnIssueCardRequest
    ///     OnCardMoveRequest
    ///     OnGetSensorsInfoRequest
    ///     
	/// Слушает через создаваемый ТСР сервер на указанном порте.
    /// Отлавливает исключения: ObjectDisposedException, InvalidOperationException, OutOfMemoryException, IOException
    /// в случае таковых обработка клиента прекращается. 
    /// </summary>
    public class DispenserTcpServer : IDispenserTcpServer
    {
        /// <summary>
        /// Created once, bound to all interfaces; Start assigns the port to its endpoint before
        /// listening.
        /// </summary>
        private readonly TcpListener _server;

        /// <summary>Вызывается, когда: получен запрос на выдачу гостевой карты</summary>
        public event EventHandler<RequestEventArgs<IssueGuestCardRequestArgs>> OnIssueCardRequest;

        /// <summary>Вызывается, когда: получен запрос на перемещение карты</summary>
        public event EventHandler<RequestEventArgs<MoveCardRequestArgs>> OnCardMoveRequest;

        /// <summary>Вызывается, когда: получен запрос на получение информации от сенсоров</summary>
        public event EventHandler<RequestEventArgs<GetSensorsInfoRequestArgs, SensorsInfo>> OnGetSensorsInfoRequest;

        /// <summary>Вызывается, когда: непредвиденно остановился слушатель запросов</summary>
        public event Action<SocketException> OnInvalidStop;
        /// <summary>Работает ли сервер</summary>
        public bool Running { get; private set; }
        /// <summary>Номер порта</summary>
        public ushort Port => (ushort)((IPEndPoint)_server.LocalEndpoint).Port;

        /// <summary>
		/// Создаёт экземпляр ТСР сервера
        /// </summary>
        public DispenserTcpServer()
        {
            _server = new TcpListener(IPAddress.Any, port: 0);
        }

        /// <summary>
        /// Запускает ТСР сервер.
        /// Оборачивает TcpListener, слушает поступающие запросы и обрабатывает их в методе HandleClient
        /// </summary>
        public void Start(ushort port)
        {
            (_server.LocalEndpoint as IPEndPoint).Port = port;
            _server.Start();
            Running = true;
            // The accept loop runs on a foreground thread, so it keeps the process alive until the
            // listener stops.
            new Thread(() =>
            {
                try
                {
                    while (Running)
                    {
                        // Blocks until a client connects. Stop makes this throw SocketException,
                        // which ends the loop.
                        var client = _server.AcceptTcpClient();
                        // Each client runs on its own background thread, so open connections do
                        // not hold the process open.
                        new Thread(() => { _HandleClient(client); })
                        { IsBackground = true }.Start();
                    }
                }
                catch (SocketException exception)
                {
                    // After Stop, Running is already false, so only an unexpected listener failure
                    // raises OnInvalidStop.
                    if (Running) 
                    { 
                        Running = false;
                        OnInvalidStop?.Invoke(exception);
                    }
                }
            })
            { IsBackground = false }.Start();
        }
        /// <summary>
        /// Останавливает и закрывает ТСР сервер
        /// </summary>
        public void Stop()
        {
            // Cleared before stopping the listener so the accept thread treats the resulting
            // SocketException as a normal stop.
            Running = false;
            _server.Stop();
        }

        /// <summary>
        /// Метод обрабатывает запрос клиента:
        ///     Считывается строка сообщения.
        ///     Сообщение обрабатывается в _ProcessMessage.
        ///     Сериализованный ответ отправляется клиенту.
		///     
        /// Ошибки при работе с потоком клиента отлавливаются, и обработка клиента прекращается.
        /// </summary>
        private void _HandleClient(TcpClient client)
        {
            NetworkStream targetClientConnection;
            try
            {
                // A closed or unconnected client is dropped without an answer.
                targetClientConnection = client.GetStream();
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (InvalidOperationException)
            {
                return;
            }
            string receivedMessage;
            try
            {
                // One UTF-8 line is one request. If the client closes before sending, the line is
                // null and the answer is IncorrectInput.
                receivedMessage = new StreamReader(targetClientConnection, Encoding.UTF8).ReadLine();
            }
            catch (OutOfMemoryException)
            {
                client.Close();
                return;
            }
            catch (IOException)
            {
                client.Close();
                return;
            }
            string serializedRequestResult = _ProcessMessage(receivedMessage);
            try
            {
                // Disposing the writer also closes the network stream, so each connection gets
                // exactly one reply.
                using (var writer = new StreamWriter(targetClientConnection, Encoding.UTF8))
                    writer.WriteLine(serializedRequestResult);
            }
            catch (ObjectDisposedException)
            { }
            catch (IOException)
            { }
        }

        /// <summary>
        /// Parses the message twice: first as TcpClientRequestBase to learn the request type, then
        /// as the typed request to get its args. Always returns a serialized TcpServerAnswer.
        /// </summary>
        private string _ProcessMessage(string message) 
        {
            var serializer = new JavaScriptSerializer();
            TcpClientRequestBase request;

            try
            {
                request = serializer.Deserialize<TcpClientRequestBase>(message);
            }
            catch
            {
                // Malformed JSON of any kind yields IncorrectInput. A failure on the typed args
                // yields IncorrectParameter instead.
                return serializer.Serialize(TcpServerAnswer.CreateStateError(ServiceResult.IncorrectInput));
            }
            if (request == null)
                return serializer.Serialize(TcpServerAnswer.CreateStateError(ServiceResult.IncorrectInput));

            DispenserRequestResult dispenserResult;
            object resultValue = null;
            switch (request.request)
            {
                case RequestType.IssueGuestCard:
                    {
                        IssueGuestCardRequestArgs args;
                        try
                        {
                            args = serializer.Deserialize<TcpClientRequest<IssueGuestCardRequestArgs>>(message).args;
                        }
                        catch
                        {
                            // A value that does not fit its field, such as building 300.
                            return serializer.Serialize(TcpServerAnswer.CreateStateError(ServiceResult.IncorrectParameter));
                        }
                        // Validation runs before the event, so handlers only see args whose values
                        // all convert.
                        if (!_CheckIssueGuestCardRequestArgs(args))
                            return serializer.Serialize(TcpServerAnswer.CreateStateError(ServiceResult.IncorrectParameter));

                        var eventArgs = new RequestEventArgs<IssueGuestCardRequestArgs>(args);
                        OnIssueCardRequest?.Invoke(this, eventArgs);
                        dispenserResult = eventArgs.DispenserResult;
                        break;
                    }
                case RequestType.MoveCard:
                    {
                        var args = serializer.Deserialize<TcpClientRequest<MoveCardRequestArgs>>(message).args;
                        if (!_CheckMoveCardRequestArgs(args))
                            return serializer.Serialize(TcpServerAnswer.CreateStateError(ServiceResult.IncorrectParameter));

                        var eventArs = new RequestEventArgs<MoveCardRequestArgs>(args);
                        OnCardMoveRequest?.Invoke(this, eventArs);
                        dispenserResult = eventArs.DispenserResult;
                        break;
                    }
                case RequestType.GetSensorsInfo:
                    {
                        var args = serializer.Deserialize<TcpClientRequest<GetSensorsInfoRequestArgs>>(message).args;
                        var eventArgs = new RequestEventArgs<GetSensorsInfoRequestArgs, SensorsInfo>(args);
                        OnGetSensorsInfoRequest?.Invoke(this, eventArgs);
                        dispenserResult = eventArgs.DispenserResult;
                        resultValue = eventArgs.ResultValue;
                        break;
                    }
                default:
                    // Numeric request values outside RequestType end up here.
                    return serializer.Serialize(TcpServerAnswer.CreateStateError(ServiceResult.IncorrectParameter));
            }

            // Success sends the sensors value when present. Internal errors send the dispenser
            // code as an encoder error. State errors send the mapped ServiceResult.
            var serviceResult = _FromDispenserResult(dispenserResult.Result);
            object answer;
            if (serviceResult == ServiceResult.Success)
                answer = resultValue == null ? TcpServerAnswer.Success : TcpServerAnswer<SensorsInfo>.CreateSuccess((SensorsInfo)resultValue);
            else
            {
                // InternalError only comes from CreateInternalError, so the code is always
                // present.
                if (dispenserResult.IsInternalError) 
                    answer = TcpServerAnswer.CreateEncoderError(dispenserResult.DispenserErrorCode.Value);
                else 
                    answer = TcpServerAnswer.CreateStateError(serviceResult);
            }

            return serializer.Serialize(answer);
        }

        /// <summary>
        /// A field counts as valid when its Create returns non-null. At least one room is required.
        /// A cardNumberToCancel of 0 means nothing to cancel and skips conversion. Select is lazy,
        /// so the room conversions run inside All.
        /// </summary>
        private bool _CheckIssueGuestCardRequestArgs(IssueGuestCardRequestArgs args)
        {
            if (args?.rooms == null || args.rooms.Length == 0)
                return false;
            var hotelKey = HotelKey.Create(args.hotelKey);
            var building = Building.Create(args.building);
            var rooms = args.rooms.Select(rId => RoomNumber.Create(rId));
            var newCardNumber = CardNumber.Create(args.cardNumber);
            var cardNumberToCancel = CardNumber.Create(args.cardNumberToCancel);
            var mutualRooms = args.mutualRooms.Select(mRId => MutualRoom.Create(mRId));

            return hotelKey != null
                && building != null
                && newCardNumber != null
                && (args.cardNumberToCancel == 0 || cardNumberToCancel != null)
                && rooms.All(r => r != null)
                && mutualRooms.All(r => r != null);
        }

        /// <summary>
        /// Only declared MoveType members pass, i.e. values 1 to 5.
        /// </summary>
        private bool _CheckMoveCardRequestArgs(MoveCardRequestArgs args)
            => args != null && Enum.IsDefined(typeof(MoveType), args.moveMode);

        /// <summary>
        /// The default branch is reached only by a value cast from an undefined number.
        /// </summary>
        private ServiceResult _FromDispenserResult(DispenserResult dispenserResult)
        {
            switch (dispenserResult)
            {
                case DispenserResult.Success:
                    return ServiceResult.Success;
                case DispenserResult.NotFound:
                    return ServiceResult.DispenserNotFound;
                case DispenserResult.NoCard:
                    return ServiceResult.NoCardInRfPosition;
                case DispenserResult.IncorrectCard:
                    return ServiceResult.IncorrectCard;
                case DispenserResult.InternalError:
                    return ServiceResult.EncoderError;
                default:
                    throw new ArgumentException($"invalid dispnserResult value {dispenserResult}");
            }
        }
    }
}
