/*
 * Card-related codes, and the numeric limits the card loaders validate against.
 */
namespace GaldeDex.Cards
{
    /// <summary>
    /// Access card kinds, each a single bit, with zero meaning Unknown.
    /// </summary>
    public enum AccessCardType : byte
    {
        Buildings = (byte)(1 << 0),
        Floors = (byte)(1 << 1),
        Groups = (byte)(1 << 2),
        Room = (byte)(1 << 3),
        Unknown = 0
    }

    /// <summary>
    /// All-access card kinds as single bits, with zero meaning Unknown.
    /// </summary>
    public enum AllAccessCardType : byte
    {
        EmergencyCard = (byte)(1 << 0),
        BlockingCard = (byte)(1 << 1),
        MasterCard = (byte)(1 << 2),
        Unknown = 0
    }

    /// <summary>
    /// Card type codes from ten to fifteen plus eighteen, with zero for Unknown.
    /// </summary>
    public enum CardType : byte
    {
        SettingsCard = 10,
        TimeCard = 11,
        AllAccessCard = 12,
        GuestCard = 13,
        AccessCard = 14,
        DataCard = 15,
        MechanicKey = 18,
        Unknown = 0
    }

    /// <summary>
    /// Minimum and maximum values for ids, counts and numbers; the hotel key and card number limits
    /// both span 100000 to 999999.
    /// </summary>
    public static class Constants
    {
        public const int MIN_HOTEL_KEY = 100000;
        public const int MAX_HOTEL_KEY = 999999;

        public const int MIN_CARD_NUMBER = 100000;
        public const int MAX_CARD_NUMBER = 999999;

        public const byte MIN_BUILDING_ID = 1;
        public const byte MAX_BUILDING_ID = 16;

        public const byte MIN_BUILDINGS_COUNT = 1;
        public const byte MAX_BUILDINGS_COUNT = 8;

        public const byte MIN_FLOOR = 1;
        public const byte MAX_FLOOR = 96;

        public const byte MIN_FLOORS_COUNT = 1;
        public const byte MAX_FLOORS_COUNT = 8;

        /// <summary>
        /// Under RoomCard's room number formula, 9699 is 96 * 100 + 99 and 101 is 1 * 100 + 1, and
        /// 96 is also the highest floor.
        /// </summary>
        public const short MAX_ROOM_NUMBER = 9699;
        public const short MIN_ROOM_NUMBER = 101;

        public const byte MIN_ROOMS_COUNT = 1;
        public const byte MAX_ROOMS_COUNT = 8;

        public const byte MIN_INNER_DOOR_ID = 1;
        public const byte MAX_INNER_DOOR_ID = 5;

        public const byte MAX_INNER_DOOR_COUNT = 5;

        public const byte MIN_GROUP_ID = 1;
        public const byte MAX_GROUP_ID = 255;

        public const byte MIN_GROUPS_COUNT = 1;
        public const byte MAX_GROUPS_COUNT = 8;

        public const byte MAX_SHARED_ROOMS_COUNT = 8;

        public const byte MIN_SHARED_ROOM_ID = 1;
        public const byte MAX_SHARED_ROOM_ID = 8;

        public const byte MAX_LIGHTS_COUNT = 3;

        public const byte MIN_LIGHT_ID = 1;
        public const byte MAX_LIGHT_ID = 3;
    }

    /// <summary>
    /// Raw door type codes, internal to the assembly because no access modifier is given; Unknown
    /// is 0xFF here, while in InnerDoor it is 6.
    /// </summary>
    enum InnerDoorType : byte
    {
        Standart = 0x00,
        LuxMain = 0x0D,
        LuxA = 0x0E,
        LuxB = 0x0F,
        LuxC = 0x10,
        LuxD = 0x11,
        Unknown = 0xFF
    }

    /// <summary>
    /// ID заблокированного света
    /// </summary>
    public enum Light : byte
    {
        Light1 = 1,
        Light2 = 2,
        Light3 = 3
    }
}
