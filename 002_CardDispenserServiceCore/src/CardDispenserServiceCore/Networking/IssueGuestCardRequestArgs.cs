/*
 * JSON arguments for issuing a guest card. Its public fields are filled by the serializer. The
 * room-list properties ignore null so they always hold an array, empty by default. canForceOpen
 * starts true unless the sender sets it.
 */
using System;

namespace CardDispenserServiceCore.Networking
{
    public class IssueGuestCardRequestArgs : RequestArgs
    {
        public int hotelKey;
        public byte building;
        public bool isLux;
        public Int16[] rooms;

        private byte[] _innerRooms = new byte[0];
        public byte[] innerRooms
        {
            set
            {
                if (value != null)
                    _innerRooms = value;
            }
            get { return _innerRooms; }
        }

        private byte[] _mutualRooms = new byte[0];
        public byte[] mutualRooms
        {
            set
            {
                if (value != null)
                    _mutualRooms = value;
            }
            get { return _mutualRooms; }
        }

        public bool canForceOpen = true;
        public int cardNumber;

        public int cardNumberToCancel;

        public DateTime from;
        public DateTime to;

        public IssueGuestCardRequestArgs() { }
    }
}
