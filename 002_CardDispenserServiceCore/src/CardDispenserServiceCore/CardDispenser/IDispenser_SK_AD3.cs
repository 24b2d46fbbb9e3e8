/*
 * Operations on the SK AD3 card dispenser: connect, initialize, read sensors, move a card, detect
 * the RF card type, and authenticate, read and write card sector blocks.
 */
using System;

namespace CardDispenserServiceCore.CardDispenser
{
    public interface IDispenser_SK_AD3
        : IDisposable
    {

        void Connect(byte comPort, uint comPortSpeed, InitAddress address);
        void Disconnect();
        void Initialize(InitMode initMode, bool enableCounter);
        SensorsInfo GetSensorsInfo();
        void MoveCard(MoveMode moveMode);
        RFCardType CheckRfCardType();
        bool AuthSector(byte sector, byte[] key, GaldeDex.KeyMode keyMode);
        byte[] ReadBlock(byte blockNumber);
        void WriteBlock(byte blockNumber, byte[] data);
    }
}
