using System;
using System.Runtime.InteropServices;

namespace GaldeDex.MifareEncoder
{
    /// <summary>
    /// Wraps the dcrf32.dll card encoder. InitializeCom or InitializeUsb must succeed first,
    /// because every call passes the handle they store.
    /// </summary>
    public class D3CardEncoder : IMifareCardEncoder, IDisposable
    {
        /// <summary>
        /// Zero means no open device; Dispose relies on this.
        /// </summary>
        private int _deviceHandle = 0;
        private const string DLL_NAME = "dcrf32.dll";

        #region DLL functions
        [DllImport(DLL_NAME, EntryPoint = "dc_init")]
        private static extern int dc_init(int port, int baud); // Инициализация 
        [DllImport(DLL_NAME, EntryPoint = "dc_exit")]
        private static extern int dc_exit(int icdev); // Закрытие
        [DllImport(DLL_NAME, EntryPoint = "dc_request")]
        private static extern int dc_request(int icdev, byte mode, out uint tag); // Поиск карт
        [DllImport(DLL_NAME, EntryPoint = "dc_anticoll")]
        private static extern Int16 dc_anticoll(int icdev, byte bytesCount, out uint serial); // Вычисление серийного номера карты
        [DllImport(DLL_NAME, EntryPoint = "dc_select")]
        private static extern int dc_select(int icdev, uint serialNum, out byte size); // Выбор карты
        [DllImport(DLL_NAME, EntryPoint = "dc_load_key")]
        private static extern int dc_load_key(int icdev, byte mode, byte sector, byte[] key); // Загрузка ключа
        [DllImport(DLL_NAME, EntryPoint = "dc_authentication")]
        private static extern int dc_authentication(int icdev, byte mode, byte sector); // Аутентификация
        [DllImport(DLL_NAME, EntryPoint = "dc_read")]
        private static extern int dc_read(int icdev, byte adr, [Out] byte[] sdata); // Чтение с блока
        [DllImport(DLL_NAME, EntryPoint = "dc_write")]
        private static extern int dc_write(int icdev, int adr, byte[] sdata); // Запись в блок
        [DllImport(DLL_NAME, EntryPoint = "dc_halt")]
        private static extern int dc_halt(int deviceHandle); // Завершение работы с картой
        [DllImport(DLL_NAME, EntryPoint = "dc_beep")]
        private static extern Int16 dc_beep(int icdev, int msec); // Звуковой сигнал
        #endregion

        /// <summary>
        /// These keep the values from the last successful step of FindCard.
        /// </summary>
        public uint LastCardTag { get; private set; }
        public uint LastCardSerial { get; private set; }
        public byte LastCardMemorySize { get; private set; }

        /// <summary>
        /// Maps the library's codes to MifareEncoderError; any unknown code is cast through
        /// unchanged.
        /// </summary>
        private static MifareEncoderError D3ErrorConvert(D3ErrorCode error)
        {
            switch (error)
            {
                case D3ErrorCode.EncoderNotFound: return MifareEncoderError.EncoderNotFound;
                case D3ErrorCode.OpenPortError: return MifareEncoderError.OpenPortError;
                case D3ErrorCode.ClosePortError: return MifareEncoderError.ClosePortError;
                case D3ErrorCode.PortIsBusy: return MifareEncoderError.PortIsBusy;
                case D3ErrorCode.Success: return MifareEncoderError.Success;
                case D3ErrorCode.NoOrIncorrectCard: return MifareEncoderError.NoOrIncorrectCard;
                case D3ErrorCode.AuthenticationError: return MifareEncoderError.AuthenticationError;
                case D3ErrorCode.WriteCardError: return MifareEncoderError.CardWriteError;
                case D3ErrorCode.IncrementError: return MifareEncoderError.CardIncrementError;
                case D3ErrorCode.DecrementError: return MifareEncoderError.CardDecrementError;
                case D3ErrorCode.ReadCardError: return MifareEncoderError.CardReadError;
                default: return (MifareEncoderError)error;
            }
        }

        private static MifareEncoderError D3ErrorConvert(int error) => D3ErrorConvert((D3ErrorCode)error);

        public MifareEncoderError InitializeCom(int port, int baudRate)
        {
            // A device opened before is closed first, so its handle is not lost.
            Dispose();
            _deviceHandle = dc_init(port, baudRate);
            // dc_init returns a positive handle on success; other values are error codes.
            return _deviceHandle > 0 ? MifareEncoderError.Success : D3ErrorConvert(_deviceHandle);
        }

        public MifareEncoderError InitializeUsb()
        {
            Dispose();
            // Port 100 selects the USB connection on this library; the baud value goes along with
            // it.
            _deviceHandle = dc_init(100, 115200);
            return _deviceHandle > 0 ? MifareEncoderError.Success : D3ErrorConvert(_deviceHandle);
        }

        /// <summary>
        /// The steps must run in order: request, anticollision, then select by the serial returned.
        /// Any failure stops the sequence, so the Last properties can mix values from older cards.
        /// </summary>
        public MifareEncoderError FindCard(CardSelectMode selectMode = CardSelectMode.All)
        {
            var result = (D3ErrorCode)dc_request(_deviceHandle, (byte)selectMode, out var tag);
            if (result != D3ErrorCode.Success) return D3ErrorConvert(result);
            LastCardTag = tag;
            // A bytes count of 0 is passed as is.
            result = (D3ErrorCode)dc_anticoll(_deviceHandle, 0, out var serial);
            if (result != D3ErrorCode.Success) return D3ErrorConvert(result);
            LastCardSerial = serial;
            result = (D3ErrorCode)dc_select(_deviceHandle, serial, out var memsize);
            if (result == D3ErrorCode.Success)
                LastCardMemorySize = memsize;
            return D3ErrorConvert(result);
        }

        /// <summary>
        /// The key has to be loaded before authentication, and both use the same key mode and
        /// sector.
        /// </summary>
        public MifareEncoderError AuthenticateSector(byte sector, byte[] key, KeyMode keyMode = KeyMode.KeyA0)
        {
            var result = (D3ErrorCode)dc_load_key(_deviceHandle, (byte)keyMode, sector, key);
            if (result != D3ErrorCode.Success) return D3ErrorConvert(result);
            return D3ErrorConvert((D3ErrorCode)dc_authentication(_deviceHandle, (byte)keyMode, sector));
        }

        public MifareEncoderError ReadBlock(byte address, out byte[] data)
        {
            // A block is 16 bytes; the library fills this buffer in place.
            data = new byte[16];
            return D3ErrorConvert((D3ErrorCode)dc_read(_deviceHandle, address, data));
        }

        public MifareEncoderError WriteBlock(byte address, byte[] data)
        {
            // Writes are always a full 16-byte block.
            if (data == null || data.Length != 16)
                throw new ArgumentException("Data has to be not null with length == 16");
            return D3ErrorConvert((D3ErrorCode)dc_write(_deviceHandle, address, data));
        }

        public MifareEncoderError HaltCard() =>
            D3ErrorConvert((D3ErrorCode)dc_halt(_deviceHandle));

        public MifareEncoderError Beep(int duration = 10) =>
            D3ErrorConvert((D3ErrorCode)dc_beep(_deviceHandle, duration));

        /// <summary>
        /// Closes the device only when it is open and resets the handle, so a second call does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (_deviceHandle > 0)
            {
                dc_exit(_deviceHandle);
                _deviceHandle = 0;
            }
        }
    }
}
