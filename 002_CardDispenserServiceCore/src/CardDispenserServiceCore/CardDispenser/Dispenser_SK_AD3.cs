/*
 * Wraps the native AD3_API.dll card dispenser functions behind IDispenser_SK_AD3 and turns nonzero
 * native return codes into CardDispenserException. Connect stores the native handle that every
 * later native call passes back. Initialize must run before DllVersion can be read. ReadBlock and
 * WriteBlock act on the sector recorded by the last successful AuthSector, so the expected order
 * is Connect, Initialize, AuthSector, then block access. Dispose disconnects through the handle
 * once, and Connect clears the disposed flag so a disposed object can be connected again.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace CardDispenserServiceCore.CardDispenser
{
    public class Dispenser_SK_AD3 : IDispenser_SK_AD3
    {
        private const string DllName = "AD3_API.dll";

        /// <summary>
        /// Native handle filled by AD3_Connect and passed to every other native call.
        /// </summary>
        private uint _dispenserHandler;
        /// <summary>
        /// Sector recorded by the last successful AuthSector; block reads and writes target this
        /// sector.
        /// </summary>
        private byte _authenticatedSector;
        private string _dllVersion = null;

        private bool _alreadyDisposed = false;

        public string DllVersion
        {
            get
            {
                // Null until Initialize succeeds, and null again after Dispose, so reading the
                // version is only valid between those two calls.
                if (_dllVersion == null)
                    throw new System.InvalidOperationException("Call initilize method first");
                
                return _dllVersion;
            }
            private set
            {
                _dllVersion = value;
            }
        }

        #region IDispenser_SK_AD3
        public void Connect(byte comPort, uint comPortSpeed, InitAddress address)
        {
            // The address enum is passed as its byte value (0 to 14). A nonzero result throws
            // before the disposed flag is reset.
            var result = AD3_Connect(comPort, comPortSpeed, (byte)address, out _dispenserHandler);
            _ProcessEncoderResult(result);

            _alreadyDisposed = false;
        }

        /// <summary>
        /// Disconnects without marking the object disposed, so a later Dispose(true) calls
        /// AD3_Disconnect again on the same handle.
        /// </summary>
        public void Disconnect()
        {
            AD3_Disconnect(_dispenserHandler);
        }

        public void Initialize(InitMode initMode, bool enableCounter)
        {
            // Buffer capacity passed by ref; the native side receives 32 and reports the received
            // length back through it.
            uint versionArrayLenth = 32;
            var versionStr = new StringBuilder((int)versionArrayLenth);

            var result = AD3_Initialize(_dispenserHandler, (byte)initMode, enableCounter, versionStr, ref versionArrayLenth);
            _ProcessEncoderResult(result);

            _dllVersion = versionStr.ToString();
        }

        public SensorsInfo GetSensorsInfo()
        {
            // The native call fills twelve status bytes, one per sensor.
            var sensorsStatuses = new byte[12];

            var result = AD3_GetSenserDetail(_dispenserHandler, sensorsStatuses);
            _ProcessEncoderResult(result);

            // A sensor counts as active when its byte is the character '1' (0x31), not the number
            // 1.
            var sensorsData = sensorsStatuses.Select(b => b == '1').ToArray();

            // The first four sensors together encode the card position. For example,
            // '1','1','1','0' gives RF position only, '1','1','1','1' gives IC position, and
            // '0','0','1','1' gives front holding. Any other pattern sets none of the three.
            bool hasCardInRfPosition = sensorsData[0] && sensorsData[1] && sensorsData[2] && !sensorsData[3];
            bool hasCardInICPosition = sensorsData[0] && sensorsData[1] && sensorsData[2] && sensorsData[3];
            bool hasCardInFrontHoldingPosition = !sensorsData[0] && !sensorsData[1] && sensorsData[2] && sensorsData[3];

            // Sensors 4, 6 and 7 map to the box flags; bytes 5 and 8 to 11 are read but not
            // reported.
            bool captureBoxIsFilled = sensorsData[7];
            bool hasCardInCardsBox = sensorsData[6];
            bool hasInsufficientCardsInCardsBox = sensorsData[4];

            var info = new SensorsInfo(
                hasCardInRfPosition,
                hasCardInICPosition,
                hasCardInFrontHoldingPosition,
                captureBoxIsFilled,
                hasCardInCardsBox,
                hasInsufficientCardsInCardsBox);

            return info;
        }

        public void MoveCard(MoveMode moveMode)
        {
            var result = AD3_MoveCard(_dispenserHandler, (byte)moveMode);
            _ProcessEncoderResult(result);
        }

        public RFCardType CheckRfCardType()
        {
            byte rf_atq;
            var result = AD3_DetectRfcType(_dispenserHandler, out rf_atq);
            _ProcessEncoderResult(result);

            // The native byte is cast directly, so a value outside the listed members yields an
            // unnamed RFCardType value.
            return (RFCardType)rf_atq;
        }

        public bool AuthSector(byte sector, byte[] key, GaldeDex.KeyMode keyMode)
        {
            // The Default key mode is treated the same as KeyA; any other mode authenticates with
            // key B.
            var with_key_A = 
                keyMode == GaldeDex.KeyMode.Default ||
                keyMode == GaldeDex.KeyMode.KeyA;

            var result = AD3_MfVerifyPassword(_dispenserHandler, sector, with_key_A, key);
            // Results 0x6F00 and 0x6F01 do not throw and make the method return false. Any other
            // nonzero code throws a CardDispenserException.
            if(result != 0x6F00 &&
            result != 0x6F01)
                _ProcessEncoderResult(result);
            
            var equals = result == 0;

            if (equals == true)
            {
                // Only a successful check changes the recorded sector; after a failure, later
                // block access still uses the previous sector.
                _authenticatedSector = sector;
            }

            return equals;
        }

        public byte[] ReadBlock(byte blockNumber)
        {
            // Block numbers 0 to 3 are accepted; anything larger throws before the native call.
            if (blockNumber > 3)
                throw new ArgumentException("Block number of sector must be from 0 to 3");

            var data = _ReadBlock(blockNumber);

            return data;
        }

        public void WriteBlock(byte blockNumber, byte[] data)
        {
            // The data length is cast to a byte, and the sector comes from the last successful
            // AuthSector.
            var result = AD3_MfWriteSector(_dispenserHandler, _authenticatedSector, blockNumber, (byte)data.Length, data);
            _ProcessEncoderResult(result);
        }
        #endregion

        #region API
        [DllImport(DllName, EntryPoint = "AD3_Connect")]
        static extern int AD3_Connect(
            int com_port,
            uint com_port_speed,
            byte address,
            out uint handler);

        [DllImport(DllName, EntryPoint = "AD3_Disconnect")]
        static extern int AD3_Disconnect(uint handler);

        [DllImport(DllName, EntryPoint = "AD3_Initialize")]
        static extern int AD3_Initialize(
            uint handler,
            byte initMode,
            bool enableCounter,
            [Out][MarshalAs(UnmanagedType.LPStr)] StringBuilder version,
            ref uint bytesReceived
            );

        [DllImport(DllName, EntryPoint = "AD3_GetSenserDetail")]
        static extern int AD3_GetSenserDetail(
            uint handler,
            [Out] byte[] sensors_statuses);
        
        [DllImport(DllName, EntryPoint = "AD3_MoveCard")]
        static extern int AD3_MoveCard(
            uint handler,
            byte moveMode);
 
        [DllImport(DllName, EntryPoint = "AD3_DetectRfcType")]
        static extern int AD3_DetectRfcType(
            uint handler,
            out byte cardType);

        #region Работа с картой

        [DllImport(DllName, EntryPoint = "AD3_MfVerifyPassword")]
        static extern int AD3_MfVerifyPassword(
            uint handler,
            byte sector,
            bool with_key_A,
            byte[] key);

        [DllImport(DllName, EntryPoint = "AD3_MfReadSector")]
        static extern int AD3_MfReadSector(
            uint handler,
            byte sector,
            byte block,
            [Out] byte[] data,
            ref uint data_length);

        [DllImport(DllName, EntryPoint = "AD3_MfWriteSector")]
        static extern int AD3_MfWriteSector(
            uint handler,
            byte sector,
            byte block,
            byte data_length,
            byte[] data);
            
        #endregion
        #endregion

        
        #region Utils
        private byte[] _ReadBlock(byte blockNumber)
        {
            // Sixteen-byte buffer for one block, passed by ref along with the data so the native
            // side can report its length.
            uint dataLength = 0x10;

            var data = new byte[dataLength];

            var result = AD3_MfReadSector(_dispenserHandler, _authenticatedSector, blockNumber, data, ref dataLength);
            _ProcessEncoderResult(result);

            return data;
        }

        /// <summary>
        /// Zero means success; any other code is thrown as a CardDispenserException carrying that
        /// code.
        /// </summary>
        private void _ProcessEncoderResult(int encoderResult)
        {
            if (encoderResult == 0)
                return;

            var ex = new CardDispenserException(encoderResult);
            throw ex;
        }
        #endregion

        

        #region IDispose
        // Finalizator
        ~Dispenser_SK_AD3()
        {
            // The finalizer passes false, so only the version is cleared and the native disconnect
            // is not called.
            Dispose(false);
        }

        // Implementation
        protected virtual void Dispose(bool disposing)
        {
            // Guards against running twice. The flag is cleared again by Connect, which makes a
            // new connection disposable again.
            if (!_alreadyDisposed)
            {
                if (disposing)
                {
                    AD3_Disconnect(_dispenserHandler);
                }

                _dllVersion = null;
                _alreadyDisposed = true;
            }
        }

        /// <summary>
        /// Disconnects through the handle and suppresses the finalizer, so cleanup happens once.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    public class CardDispenserException : Exception
    {
        /// <summary>
        /// Native return code from the dispenser call that failed.
        /// </summary>
        public int ErrorCode
        {
            get;
            private set;
        }

        public CardDispenserException(int code)
        {
            ErrorCode = code;
        }

        public CardDispenserException(int code, string message)
            : base(message)
        {
            ErrorCode = code;
        }

        /// <summary>
        /// Formats the dispenser code first, then appends Message as the description.
        /// </summary>
        public override string ToString()
        {
            return
                string.Format("Код ошибки диспенсера: {0}", ErrorCode) +
                (Message == null ? "" : ". Описание: " + Message);
        }
    }
}
