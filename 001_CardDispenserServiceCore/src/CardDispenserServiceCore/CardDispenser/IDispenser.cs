using GaldeDex;
using CardDispenserServiceCore.Networking;

namespace CardDispenserServiceCore.CardDispenser
{
    /// <summary>Код ошибки</summary>
    public enum CardDispenserError { Success, Error }

    /// <summary>Режим инициализации диспенсера</summary>
    public enum InitMode : byte
    {
        /// <summary> Перемещает карту в позицию задержания, пока карта удерживается</summary>
        MoveCardToFrontHoldingPosition = (byte)'0',

        /// <summary>Захватывает карту из RF позиции</summary>
        CaptureCardToCardBinBox = (byte)'1',

        /// <summary>Не перемещает карту</summary>
        NotMovesCard = (byte)'3',
    }

    /// <summary>Адрес инициализации диспенсера</summary>
    public enum InitAddress : byte
    {
        /// <summary>
        /// Fifteen device addresses, 0 through 14, passed to Connect.
        /// </summary>
        Address0 = 0,
        Address1 = 1,
        Address2 = 2,
        Address3 = 3,
        Address4 = 4,
        Address5 = 5,
        Address6 = 6,
        Address7 = 7,
        Address8 = 8,
        Address9 = 9,
        Address10 = 10,
        Address11 = 11,
        Address12 = 12,
        Address13 = 13,
        Address14 = 14
    }

    /// <summary>Режим передвижения карты</summary>
    public enum MoveMode : byte
    {
        /// <summary>Перемещает карту к Front Holding позиции</summary>
        ToFrontHoldingPosition = (byte)'0',

        /// <summary>Перемещает карту в позицию где карта контактирует с IC</summary>
        ToICPosition = (byte)'1',

        /// <summary>Перемещает карту в позицию контактирующую с RF</summary>
        ToRFPosition = (byte)'2',

        /// <summary>Перемещает карту в коробку захвата</summary>
        ToCaptureBox = (byte)'3',

        /// <summary>Перемещает карту к выходу</summary>
        ToFront = (byte)'9',
    }

    /// <summary>Тип RF карты</summary>
    public enum RFCardType : byte
    {
        /// <summary>
        /// The card types use plain numeric codes. Unknown instead uses the character code of '1',
        /// 0x31, which none of the other members share.
        /// </summary>
        MifareS50 = 0x10,
        MifareS70 = 0x11,
        MifareUL = 0x12,
        TypeA_CPU = 0x20,
        TypeB_CPU = 0x30,
        Unknown = (byte)'1'
    }

    /// <summary>Протокол RF карты</summary>
    public enum RfcProtocols : byte
    {
        /// <summary>
        /// These are character codes, so None is the character '0', not byte zero.
        /// </summary>
        None = (byte)'0',
        TypeA = (byte)'A',
        TypeB = (byte)'B'
    }

    /// <summary>
    /// Интерфейс реализует общие методы для работы с диспенсером SK-AD3.
    /// </summary>
    public interface IDispenser_SK_AD3 : System.IDisposable
    {
        /// <summary>
        /// Проверяет тип карты в текущей RF позиции.
        /// </summary>
        RFCardType CheckRfCardType();

        /// <summary>
        /// Проверяет, совпадает ли ключ с ключом сектора карты.
        /// </summary>
        bool AuthSector(byte sector, byte[] key, KeyMode keyMode);

        /// <summary>
        /// Подключается к диспенсеру
        /// </summary>
        void Connect(byte comPort, uint comPortSpeed, InitAddress address);

        /// <summary>
        /// Отключается от диспенсера
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Получает информацию от сенсоров диспенсера. 
        /// </summary>
        SensorsInfo GetSensorsInfo();

        /// <summary>
        /// Инициализирует диспенсер. Диспенсер должен быть проинициализирован, 
        /// прежде чем будут доступны все функции ввода и вывода электронных карт.
        /// </summary>
        void Initialize(InitMode initMode, bool enableCounter);

        /// <summary>
        /// Подает карту в соответствую позицию или захватывает её.
        /// </summary>
        void MoveCard(MoveMode moveMode);

        /// <summary>
        /// Читает блок карты с указанным номером.
        /// </summary>
        byte[] ReadBlock(byte blockNumber);

        /// <summary>
        /// Записывает данные в блок карты с указанным номером.
        /// </summary>
        void WriteBlock(byte blockNumber, byte[] data);
    }
}
