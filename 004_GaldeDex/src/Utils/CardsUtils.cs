using System;
using System.Collections.Generic;
using System.Linq;
using GaldeDex.Cards;
using GaldeDex.MifareEncoder;

namespace GaldeDex.Utils
{
    /// <summary>
    /// Helpers that turn raw card bytes into enums, numbers, dates and bit sets, plus range checks
    /// used by the card parsers.
    /// </summary>
    public static class CardsUtils
    {
        #region Преобразования байтов
        #region Перечисления
        /// <summary>
        /// Maps the card kind byte to a CardType; any byte not listed gives Unknown rather than
        /// throwing.
        /// </summary>
        public static CardType GetCardType(byte b)
        {
            switch (b)
            {
                case 0x0A: return CardType.SettingsCard;
                case 0x0B: return CardType.TimeCard;
                case 0x0C: return CardType.AllAccessCard;
                case 0x0D: return CardType.GuestCard;
                case 0x0E: return CardType.AccessCard;
                case 0x0F: return CardType.DataCard;
                case 0x12: return CardType.MechanicKey;
                default: return CardType.Unknown;
            }
        }

        public static string CardTypeToString(CardType ct)
        {
            switch (ct)
            {
                case CardType.SettingsCard: return "Карта настроек";
                case CardType.TimeCard: return "Карта времени";
                case CardType.AllAccessCard: return "Карта доступа";
                case CardType.GuestCard: return "Гостевая карта";
                case CardType.AccessCard: return "Служебная карта";
                case CardType.DataCard: return "Дата карта";
                case CardType.MechanicKey: return "Механический ключ";
                case CardType.Unknown: return "Неизвестная карта";
                default: return "Неизвестная карта";
            }
        }

        public static AllAccessCardType GetAllAccesType(byte b)
        {
            switch (b)
            {
                case 0x01: return AllAccessCardType.EmergencyCard;
                case 0x02: return AllAccessCardType.BlockingCard;
                case 0x04: return AllAccessCardType.MasterCard;
                default: return AllAccessCardType.Unknown;
            }
        }

        public static string AllAccessTypeToString(AllAccessCardType type)
        {
            switch (type)
            {
                case AllAccessCardType.EmergencyCard: return "Аварийная карта";
                case AllAccessCardType.BlockingCard: return "Карта блокировки";
                case AllAccessCardType.MasterCard: return "Мастер карта";
                default: return "Неизвестная карта";
            }
        }

        public static AccessCardType GetAccessType(byte b)
        {
            switch (b)
            {
                case 0x01: return AccessCardType.Buildings;
                case 0x02: return AccessCardType.Floors;
                case 0x04: return AccessCardType.Groups;
                case 0x08: return AccessCardType.Room;
                default: return AccessCardType.Unknown;
            }
        }

        public static string AccessTypeToString(AccessCardType at)
        {
            switch (at)
            {
                case AccessCardType.Buildings: return "Здания";
                case AccessCardType.Floors: return "Этажи";
                case AccessCardType.Groups: return "Группы";
                case AccessCardType.Room: return "Комната";
                default: return "Некорректный тип";
            }
        }

        public static SettingsCardType GetSettingType(this byte b)
        {
            switch (b)
            {
                case 0x01: return SettingsCardType.Room;
                case 0x02: return SettingsCardType.SharedDoor;
                case 0x04: return SettingsCardType.SharedRoom;
                case 0x08: return SettingsCardType.Group;
                default: return SettingsCardType.Unknown;
            }
        }

        public static string SettingTypeToString(SettingsCardType st)
        {
            switch (st)
            {
                case SettingsCardType.Room: return "Жилая комната";
                case SettingsCardType.SharedDoor: return "Общая дверь";
                case SettingsCardType.SharedRoom: return "Общая комната";
                case SettingsCardType.Group: return "Группа";
                default: return "Некорректный тип";
            }
        }

        /// <summary>
        /// Accepts only 1 to 3; zero and anything above 3 give Unknown, so the enum values must
        /// stay equal to the raw bytes.
        /// </summary>
        public static SharedDoorType GetSharedDoor(this byte b)
        {
            if (b != 0 && b <= 3)
                return (SharedDoorType)b;
            return SharedDoorType.Unknown;
        }

        public static string SharedDoorToString(SharedDoorType sharedDoor)
        {
            switch (sharedDoor)
            {
                case SharedDoorType.Gate: return "Карта настройки ворот";
                case SharedDoorType.Building: return "Карта настройки здания";
                case SharedDoorType.Floor: return "Карта настройки этажа";
                case SharedDoorType.Unknown: return "Неизвестный тип настройки";
                default: return "Неизвестный тип настройки";
            }
        }

        /// <summary>
        /// Suite doors use bytes 0x0d to 0x11, while Standart is 0x00; every other byte gives
        /// Unknown.
        /// </summary>
        public static InnerDoor GetDoorType(this byte b)
        {
            switch (b)
            {
                case 0x00: return InnerDoor.Standart;
                case 0x0d: return InnerDoor.LuxMain;
                case 0x0e: return InnerDoor.LuxA;
                case 0x0f: return InnerDoor.LuxB;
                case 0x10: return InnerDoor.LuxC;
                case 0x11: return InnerDoor.LuxD;
                default: return InnerDoor.Unknown;
            }
        }

        public static string RoomDoorTypeToString(InnerDoor rdt)
        {
            switch (rdt)
            {
                case InnerDoor.Standart: return "Стандарт";
                case InnerDoor.LuxMain: return "Люкс, основная дверь";
                case InnerDoor.LuxA: return "Люкс, дверь A";
                case InnerDoor.LuxB: return "Люкс, дверь B";
                case InnerDoor.LuxC: return "Люкс, дверь C";
                case InnerDoor.LuxD: return "Люкс, дверь D";
                default: return "Некорректный тип";
            }
        }

        /// <summary>
        /// Inner door bytes here run 1 to 5, unlike the suite door bytes read by GetDoorType.
        /// </summary>
        public static string GetInnerDoorFromByte(byte b)
        {
            switch (b)
            {
                case 0x01: return "Основная дверь";
                case 0x02: return "Дверь A";
                case 0x03: return "Дверь B";
                case 0x04: return "Дверь C";
                case 0x05: return "Дверь D";
                default: return "Неизвестная внутренняя дверь";
            }
        }
        #endregion
        #region Числа
        public static bool CheckHotelKey(int hotelKey) =>
            hotelKey >= 100000 && hotelKey <= 999999;

        public static bool CheckCardNumber(this int cardNumber) =>
            cardNumber >= 100000 && cardNumber <= 999999;

        public static bool CheckBuildingId(this byte buildingId) =>
            buildingId >= 1 && buildingId <= 16;

        /// <summary>
        /// A set of buildings must hold 1 to 8 entries, each valid; an empty sequence fails.
        /// </summary>
        public static bool CheckBuildingsIds(IEnumerable<byte> buildingsIds)
        {
            var len = buildingsIds.Count();
            return buildingsIds.All(bId => CheckBuildingId(bId)) && len >= 1 && len <= 0x8; 
        }
            

        public static bool CheckFloor(this byte floor) =>
            floor >= 1 && floor <= 96;

        public static bool CheckFloors(this IEnumerable<byte> floors)
        {
            var len = floors.Count();
            return floors.All(f => CheckFloor(f)) && len >= 1 && len <= 0x8;
        }
            
        /// <summary>
        /// Room numbers are floor times 100 plus room, so 101 to 9699 with no room 00; for example
        /// 1205 passes and 1200 fails.
        /// </summary>
        public static bool CheckRoomNumber(this int roomNumber) =>
            roomNumber >= 101 && roomNumber % 100 != 0 && roomNumber <= 9699;

        public static bool CheckRoomsNumbers(IEnumerable<int> roomsNumbers)
        {
            var len = roomsNumbers.Count();
            return roomsNumbers.All(rn => CheckRoomNumber(rn)) && len >= 1 && len <= 0x8;
        }
            
        /// <summary>
        /// Only enum values 1 to 5 are valid; Standart or Unknown fail unless they fall in that
        /// range.
        /// </summary>
        public static bool CheckInnerDoor(this InnerDoor innerDoor)
        {
            var value = (int)innerDoor;
            return value >= 1 && value <= 5;
        }

        /// <summary>
        /// Unlike the other list checks, an empty set of inner doors passes.
        /// </summary>
        public static bool CheckInnerDoors(IEnumerable<InnerDoor> innerDoors)
        {
            var len = innerDoors.Count();
            return innerDoors.All(id => CheckInnerDoor(id)) && len <= 5;
        }
            
        public static bool CheckLight(Light light)
        {
            var value = (byte)light;
            return value >= 1 && value <= 3;
        }

        /// <summary>
        /// An empty set of lights passes; at most three are allowed.
        /// </summary>
        public static bool CheckLights(IEnumerable<Light> lights)
        {
            var len = lights.Count();
            return lights.All(l => CheckLight(l)) && len <= 3;
        }
            
        public static bool CheckAllAccessCardVersion(byte version) => version > 0;

        public static bool CheckSharedRoomId(this byte roomId) =>
            roomId >= 1 && roomId <= 8;

        public static bool CheckGroupId(this byte groupId) => groupId > 0;

        /// <summary>
        /// Packs a two-digit decimal into BCD, with tens in the high nibble; 42 becomes 0x42.
        /// Values above 99 do not fit in one byte.
        /// </summary>
        public static byte IntToByte(int x)
        {
            return (byte)(0x10 * (x / 10) + x % 10);
        }
        /// <summary>
        /// Reverses the BCD packing: 0x42 becomes 42. Nibbles above 9 are not rejected, so 0x1A
        /// gives 20.
        /// </summary>
        public static int ByteToInt(this byte x)
        {
            return (x / 0x10) * 10 + x % 0x10;
        }
        /// <summary>
        /// Three BCD bytes form a six-digit number: 0x12, 0x34, 0x56 gives 123456.
        /// </summary>
        public static int SixDigitsNumberFrom3Bytes(byte left, byte middle, byte right)
        {
            return ByteToInt(left) * 10000 + ByteToInt(middle) * 100 + ByteToInt(right);
        }
        #endregion
        #region Даты и время
        /// <summary>
        /// The bytes are BCD, so printing them as hex shows the decimal digits: 0x09 prints as
        /// "09".
        /// </summary>
        public static string TimeString(byte hour, byte minute, byte second) =>
            $"{hour:X2}:{minute:X2}:{second:X2}";

        /// <summary>
        /// The year byte is BCD from 2000: 0x24 gives 2024.
        /// </summary>
        public static string DateString(byte day, byte month, byte year) =>
            $"{day:X2}.{month:X2}.{2000 + ByteToInt(year)}";

        public static string FullTimeString(byte day, byte month, byte year, byte hour, byte minute, byte second) =>
            DateString(day, month, year) + ", " + TimeString(hour, minute, second);

        /// <summary>
        /// All fields are BCD; the year counts from 2000.
        /// </summary>
        public static DateTime FullTimeFromBytes(byte year, byte month, byte day, byte hour, byte minute, byte second)
        {
            var mm = ByteToInt(month);
            var dd = ByteToInt(day);
            var yy = ByteToInt(year);
            var hh = ByteToInt(hour);
            var m = ByteToInt(minute);
            var s = ByteToInt(second);
            // An impossible date, such as month 0 or day 32, falls back to 1 January 1970 instead
            // of throwing.
            try
            {
                return new DateTime(2000 + yy, mm, dd, hh, m, s, DateTimeKind.Local);
            }
            catch
            {
                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
            }
        }
        #endregion
        #region Разное
        /// <summary>
        /// Lists the 1-based positions of the set bits, lowest first: 0b00000101 gives 1 and 3, and
        /// zero gives an empty list.
        /// </summary>
        public static IEnumerable<byte> GetSharedFromByte(this byte x)
        {
            var ret = new List<byte>();
            byte i = 0;
            while(x > 0)
            {
                if(((x >> i) & 1) == 1)
                {
                    // Clearing each bit as it is found ends the loop right after the highest set
                    // bit.
                    x &= (byte)~(1 << i);
                    ret.Add(++i);
                }
                else i++;
            }
            return ret;
        }
        /// <summary>
        /// Reverses GetSharedFromByte: positions 1 and 3 give 0x05. Positions must be 1 to 8;
        /// position 0 shifts by -1.
        /// </summary>
        public static byte GetByteFromShared(IEnumerable<byte> bytes)
        {
            byte ret = 0;
            foreach(var b in bytes)
            {
                ret |= (byte)(1 << (b - 1));
            }
            return ret;
        }
        #endregion
        #endregion
    }
}
