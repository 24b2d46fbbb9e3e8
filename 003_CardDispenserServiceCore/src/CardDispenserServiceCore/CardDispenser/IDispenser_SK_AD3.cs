/*
 * Declares the operations of a disposable card dispenser driver: connecting on a numbered COM port
 * at a given speed and bus address, initializing, moving cards, reading sensor states, detecting
 * the RF card type, authenticating sectors with a key, and reading or writing blocks.
 */
using CardDispenserServiceCore.CardDispenser;
using CardDispenserServiceCore.Networking;
using GaldeDex;
using System;

namespace CardDispenserServiceCore.CardDispenser
{
    public interface IDispenser_SK_AD3 : IDisposable
    {
        Boolean AuthSector(Byte sector, Byte[] key, GaldeDex.KeyMode keyMode);
        RFCardType CheckRfCardType();
        void Connect(Byte comPort, UInt32 comPortSpeed, InitAddress address);
        void Disconnect();
        SensorsInfo GetSensorsInfo();
        void Initialize(InitMode initMode, Boolean enableCounter);
        void MoveCard(MoveMode moveMode);
        Byte[] ReadBlock(Byte blockNumber);
        void WriteBlock(Byte blockNumber, Byte[] data);
    }
}
