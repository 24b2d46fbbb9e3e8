/*
 * Wraps the native AD3_API.dll card dispenser functions behind IDispenser_SK_AD3. Connect stores
 * the handle that later calls pass to the library. AuthSector stores the sector that ReadBlock and
 * WriteBlock address, so calls go Connect, Initialize, then AuthSector before any block access.
 * Apart from Disconnect, native results pass through _ProcessEncoderResult, which throws
 * CardDispenserException for any nonzero value; the exception is two authentication codes that
 * AuthSector returns as false. Dispose disconnects and marks the object disposed until the next
 * Connect.
 */
using GaldeDex;
using GaldeDex.Utils;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace CardDispenserServiceCore.CardDispenser
{
    public class Dispenser_SK_AD3 : IDispenser_SK_AD3, IDisposable
    {
        const string DllName = "AD3_API.dll";

        #region dll imports
        [DllImport(DllName)]
        static extern int AD3_Connect(int com_port, uint com_port_speed, byte address, out uint handler);

        [DllImport(DllName)]
        static extern int AD3_Disconnect(uint handler);

        [DllImport(DllName)]
        static extern int AD3_Initialize(uint handler, byte initMode, bool enableCounter, [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder version, ref uint bytesReceived);

        [DllImport(DllName)]
        static extern int AD3_GetSenserDetail(uint handler, [Out]byte[] sensors_statuses);

        [DllImport(DllName)]
        static extern int AD3_MoveCard(uint handler, byte moveMode);

        [DllImport(DllName)]
        static extern int AD3_DetectRfcType(uint handler, out byte cardType);

        [DllImport(DllName)]
        static extern int AD3_MfVerifyPassword(uint handler, byte sector, bool with_key_A, byte[] key);

        [DllImport(DllName)]
        static extern int AD3_MfReadSector(uint handler, byte sector, byte block, [Out] byte[] data, ref uint data_length);

        [DllImport(DllName)]
        static extern int AD3_MfWriteSector(uint handler, byte sector, byte block, byte data_length, byte[] data);
        #endregion dll imports

        /// <summary>
        /// Holds 0 until Connect succeeds and is not reset by Disconnect or Dispose.
        /// </summary>
        uint _dispenserHandler;
        /// <summary>
        /// Sector of the last successful AuthSector; it defaults to 0 and is not cleared on failure
        /// or disconnect.
        /// </summary>
        byte _authenticatedSector;

        string _dllVersion;
        /// <summary>
        /// Throws until Initialize has run, and throws again after Dispose clears the value.
        /// </summary>
        public string DllVersion
        {
            get => _dllVersion ?? throw new InvalidOperationException("Call initilize method first");
            private set => _dllVersion = value;
        }

        /// <summary>
        /// If AD3_Connect fails, the exception is thrown before the disposed flag is reset. On
        /// success the reset lets an instance disposed after an earlier request be used and
        /// disposed again.
        /// </summary>
        public void Connect(byte comPort, uint comPortSpeed, InitAddress address)
        {
            var result = AD3_Connect(comPort, comPortSpeed, (byte)address, out _dispenserHandler);
            _ProcessEncoderResult(result);
            _alreadyDisposed = false;
        }

        public void Disconnect()
        {
            // The native result is ignored and the disposed flag is not set, so a later Dispose
            // calls AD3_Disconnect again.
            AD3_Disconnect(_dispenserHandler);
        }

        public void Initialize(InitMode initMode, bool enableCounter)
        {
            // bytesReceived carries the 32-character buffer capacity in and the received count
            // out; the count is not used afterwards.
            uint bytesReceived = 32;
            var versionBuilder = new StringBuilder((int)bytesReceived);
            var result = AD3_Initialize(_dispenserHandler, (byte)initMode, enableCounter, versionBuilder, ref bytesReceived);
            _ProcessEncoderResult(result);
            _dllVersion = versionBuilder.ToString();
        }

        public SensorsInfo GetSensorsInfo()
        {
            // The library fills 12 status bytes, and each counts as set when it equals 0x31, the
            // character '1'. The first three SensorsInfo values combine sensors 0 to 3; for
            // example, sensors 0, 1 and 2 set with 3 clear makes the first true. The rest come
            // straight from sensors 7, 6 and 4, and bytes 5 and 8 to 11 are unused.
            var sensorsStatuses = new byte[12];
            var result = AD3_GetSenserDetail(_dispenserHandler, sensorsStatuses);
            _ProcessEncoderResult(result);
            var sensors = sensorsStatuses.Select(b => b == 0x31).ToArray();
            return new SensorsInfo(
                sensors[0] && sensors[1] && sensors[2] && !sensors[3],
                sensors[0] && sensors[1] && sensors[2] && sensors[3],
                (!sensors[0]) && (!sensors[1]) && sensors[2] && sensors[3],
                sensors[7],
                sensors[6],
                sensors[4]);
        }

        public void MoveCard(MoveMode moveMode)
        {
            var result = AD3_MoveCard(_dispenserHandler, (byte)moveMode);
            _ProcessEncoderResult(result);
        }

        public RFCardType CheckRfCardType()
        {
            var result = AD3_DetectRfcType(_dispenserHandler, out byte cardType);
            _ProcessEncoderResult(result);
            // The raw byte is cast to RFCardType without checking that it is a defined value.
            return (RFCardType)cardType;
        }

        public bool AuthSector(byte sector, byte[] key, KeyMode keyMode)
        {
            // with_key_A is true for A, AAndB and BWithAccessSetting and false for every other
            // mode.
            var passwordType = keyMode == KeyMode.A || keyMode == KeyMode.AAndB || keyMode == KeyMode.BWithAccessSetting;
            var result = AD3_MfVerifyPassword(_dispenserHandler, sector, passwordType, key);
            // Codes 28416 and 28417 return false without throwing, and any other nonzero code
            // throws. Only 0 returns true and updates the authenticated sector.
            if(result != 28416 && result != 28417)
            {
                _ProcessEncoderResult(result);
            }
            var authIsSuccess = result == 0;
            if(result == 0)
            {
                _authenticatedSector = sector;
            }
            return authIsSuccess;
        }

        public byte[] ReadBlock(byte blockNumber)
        {
            // Only blocks 0 to 3 of the authenticated sector are accepted.
            if(blockNumber > 3)
            {
                throw new ArgumentException("Block number of sector must be from 0 to 3");
            }
            return _ReadBlock(blockNumber);
        }

        public void WriteBlock(byte blockNumber, byte[] data)
        {
            // Writes into the sector of the last successful AuthSector; the block number is not
            // range-checked here, and the data length is cast to byte.
            var result = AD3_MfWriteSector(_dispenserHandler, _authenticatedSector, blockNumber, (byte)data.Length, data);
            _ProcessEncoderResult(result);
        }

        byte[] _ReadBlock(byte blockNumber)
        {
            // The returned length is not checked, so the whole 16-byte buffer is always returned.
            uint dataLength = 16;
            byte[] data = new byte[dataLength];
            var result = AD3_MfReadSector(_dispenserHandler, _authenticatedSector, blockNumber, data, ref dataLength);
            _ProcessEncoderResult(result);
            return data;
        }

        void _ProcessEncoderResult(int encoderResult)
        {
            if (encoderResult == 0)
            {
                return;
            }
            throw new CardDispenserException(encoderResult);
        }

        #region dispose
        bool _alreadyDisposed = false;

        /// <summary>
        /// Only the explicit Dispose path calls AD3_Disconnect; the finalizer path just clears the
        /// version and sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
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

        ~Dispenser_SK_AD3()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion dispose
    }
}
