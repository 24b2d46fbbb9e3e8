using System;
using System.Runtime.InteropServices;

namespace GaldeDex
{
    /// <summary>
    /// Thin wrappers over the native encoder. Each public method converts .NET types to the native
    /// layout and casts the returned byte to IxdezoCardsLibError. No method throws on a library
    /// failure, so callers must check the returned code.
    /// </summary>
    public static class D3EncoderCardsIssuer
    {
        /// <summary>
        /// Every import resolves against this one file name. Renaming it affects all entry points
        /// at once.
        /// </summary>
        const string DllName = "orbitacards.dll";

        #region DLL import
        /// <summary>
        /// The native exports use cdecl. Dropping the CallingConvention would default to StdCall on
        /// x86 and unbalance the stack on every call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern uint get_version();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte clear_card();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte room_card(int hotel_key, int card_number, byte building_id, short room_number, byte room_type);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte gate_card(int hotel_key, int card_number);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte building_card(int hotel_key, int card_number, byte building_id);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte floor_card(int hotel_key, int card_number, byte building_id, byte floor);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte shared_room_card(int hotel_key, int card_number, byte room_id);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte group_card(int hotel_key, int card_number, byte building_id, byte group_id);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte time_card(int hotel_key, int card_number, ulong date);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte data_card(int hotel_key, byte version);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte blocking_card(int hotel_key, int card_number);

        /// <summary>
        /// Defaults on extern parameters only fill omitted arguments at C# call sites. The native
        /// side always receives every argument, so each array must travel with a count that matches
        /// its length.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte master_card(int hotel_key, int card_number, byte version,
            [In] byte[] shared_rooms = null, byte shared_count = 0,
            bool cannot_open_deadbolt = false);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte emergency_card(int hotel_key, int card_number, byte version,
            [In] byte[] shared_rooms = null, byte shared_count = 0,
            [In] byte[] power_controls = null, byte powers_count = 0);

        /// <summary>
        /// Dates are passed as Unix seconds in a 64-bit value, and each array is followed by its
        /// element count as a single byte.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte buildings_card(int hotel_key, int card_number, ulong from_date, ulong to_date, [In] byte[] buildings, byte buildings_count,
            [In] byte[] shared_rooms = null, byte shared_count = 0,
            [In] byte[] power_controls = null, byte power_count = 0,
            bool is_cancel = false, int cancelled_card_number = 0);

        /// <summary>
        /// The four ushort values are minutes since midnight for two daily access windows. The
        /// shared_count and power_count arguments follow the same array-then-count rule as the
        /// other imports.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte floors_card(int hotel_key, int card_number, ulong from_date, ulong to_date,
            ushort from1, ushort to1, ushort from2, ushort to2,
            byte building_id, [In] byte[] floors, byte floors_count,
            [In] byte[] shared_rooms = null, byte shared_count = 0,
            [In] byte[] power_controls = null, byte power_count = 0,
            bool is_cancel = false, int cancelled_card_number = 0);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte groups_card(int hotel_key, int card_number, ulong from_date, ulong to_date,
            ushort from1, ushort to1, ushort from2, ushort to2,
            byte building_id, [In] byte[] groups, byte groups_count,
            [In] byte[] shared_rooms = null, byte shared_count = 0,
            [In] byte[] power_controls = null, byte power_count = 0,
            bool is_cancel = false, int cancelled_card_number = 0);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte maintenance_card(int hotel_key, int card_number, ulong from_date, ulong to_date,
            byte building, short room_number, byte opens_count,
            [In] byte[] shared_rooms = null, byte shared_count = 0,
            [In] byte[] power_controls = null, byte power_count = 0,
            bool is_cancel = false, int cancel_card_number = 0);

        /// <summary>
        /// Rooms here are 16-bit numbers, unlike the byte arrays used for shared and inner rooms.
        /// Their count still fits in one byte.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern byte guest_card(int hotel_key, int card_number, ulong from_date, ulong to_date,
            byte building_id, bool is_lux,
            [In] short[] rooms, byte rooms_count,
            [In] byte[] inner_rooms = null, byte inner_rooms_count = 0,
            [In] byte[] shared_rooms = null, byte shared_count = 0,
            bool cannot_open_deadbolt = false,
            bool is_cancel = false, int cancelled_card_number = 0);
        #endregion

        #region Methods
        /// <summary>
        /// Получить версию библиотеки
        /// </summary>
        /// <returns></returns>
        public static UInt32 GetVersion()
        {
            // The raw native value is returned unchanged; this wrapper does not interpret it.
            return get_version();
        }

        /// <summary>
        /// Создать карту очистки
        /// </summary>
        /// <returns></returns>
        public static IxdezoCardsLibError ClearCard()
        {
            return (IxdezoCardsLibError)clear_card();
        }

        /// <summary>
        /// Создать номерную карту
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="building_id">Id корпуса</param>
        /// <param name="room_number">Номер комнаты</param>
        /// <param name="room_type">Тип комнаты (внутреннего рубильника)</param>
        /// <returns></returns>
        public static IxdezoCardsLibError RoomCard(int hotel_key, int card_number, byte building_id, short room_number, InnerDoor room_type)
        {
            // InnerDoor is narrowed to a byte, so only enum values from 0 to 255 survive the cast.
            return (IxdezoCardsLibError)room_card(hotel_key, card_number, building_id, room_number, (byte)room_type);
        }

        /// <summary>
        /// Создать карту гостиницы
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <returns></returns>
        public static IxdezoCardsLibError GateCard(int hotel_key, int card_number)
        {
            return (IxdezoCardsLibError)gate_card(hotel_key, card_number);
        }

        /// <summary>
        /// Создать карту корпуса гостиницы
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="building_id">Id корпуса</param>
        /// <returns></returns>
        public static IxdezoCardsLibError BuildingCard(int hotel_key, int card_number, byte building_id)
        {
            return (IxdezoCardsLibError)building_card(hotel_key, card_number, building_id);
        }

        /// <summary>
        /// Создать карту этажа гостиницы
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="building_id">Id корпуса</param>
        /// <param name="floor">Номер этажа</param>
        /// <returns></returns>
        public static IxdezoCardsLibError FloorCard(int hotel_key, int card_number, byte building_id, byte floor)
        {
            return (IxdezoCardsLibError)floor_card(hotel_key, card_number, building_id, floor);
        }

        /// <summary>
        /// Создать карту общей комнаты
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="room_id">Номер комнаты</param>
        /// <returns></returns>
        public static IxdezoCardsLibError SharedRoomCard(int hotel_key, int card_number, byte room_id)
        {
            return (IxdezoCardsLibError)shared_room_card(hotel_key, card_number, room_id);
        }

        /// <summary>
        /// Создать карту группы
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="building_id">Id корпуса</param>
        /// <param name="group_id">Id группы</param>
        /// <returns></returns>
        public static IxdezoCardsLibError GroupCard(int hotel_key, int card_number, byte building_id, byte group_id)
        {
            return (IxdezoCardsLibError)group_card(hotel_key, card_number, building_id, group_id);
        }

        /// <summary>
        /// Создать карту синхронизации времени
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="date">Время</param>
        /// <returns></returns>
        public static IxdezoCardsLibError TimeCard(int hotel_key, int card_number, DateTime date)
        {
            // The date goes through GetUnixTime with no time zone conversion. Pass the wall-clock
            // time the locks should display, and keep its Kind consistent with the other dates.
            return (IxdezoCardsLibError)time_card(hotel_key, card_number, date.GetUnixTime());
        }

        /// <summary>
        /// Создает карту для теста карт с реверсом или без
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="version">Версия карты</param>
        /// <returns></returns>
        public static IxdezoCardsLibError DataCard(int hotel_key, byte version)
        {
            return (IxdezoCardsLibError)data_card(hotel_key, version);
        }

        /// <summary>
        /// Создать карту блокировки 
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <returns></returns>
        public static IxdezoCardsLibError BlockingCard(int hotel_key, int card_number)
        {
            return (IxdezoCardsLibError)blocking_card(hotel_key, card_number);
        }

        /// <summary>
        /// Создать ключ входной карты (мастер карта)
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="version">Версия карты</param>
        /// <param name="shared_rooms">Массив с номерами комнат</param>
        /// <param name="cannot_open_deadbolt">Запрет открытия защелки</param>
        /// <returns></returns>
        public static IxdezoCardsLibError MasterCard(
            int hotel_key, int card_number, byte version,
            byte[] shared_rooms = null,
            bool cannot_open_deadbolt = false)
        {
            // The count is derived from the array so the two can never disagree. A null array
            // sends a null pointer with a count of 0. An array longer than 255 wraps in the byte
            // cast, for example 256 elements become 0 and 300 become 44.
            return (IxdezoCardsLibError)master_card(hotel_key, card_number, version,
                shared_rooms, (byte)(shared_rooms?.Length ?? 0),
                cannot_open_deadbolt);
        }

        /// <summary>
        /// Создать карту пожарной сигнализации
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="version">Версия карты</param>
        /// <param name="shared_rooms">Массив с номерами комнат</param>
        /// <param name="power_controls">Массив с номерами комнат, где карта может открывать рассиватель в 24ч доступе</param>
        /// <returns></returns>
        public static IxdezoCardsLibError EmergencyCard(
            int hotel_key, int card_number, byte version,
            byte[] shared_rooms = null,
            byte[] power_controls = null)
        {
            // Both counts come from their own arrays, and null becomes 0. The same byte wrap
            // applies above 255 elements.
            return (IxdezoCardsLibError)emergency_card(hotel_key, card_number, version,
                shared_rooms, (byte)(shared_rooms?.Length ?? 0),
                power_controls, (byte)(power_controls?.Length ?? 0));
        }

        /// <summary>
        /// Создать карту обслуживания гостиницы
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="from_date">Дата начала обслуживания</param>
        /// <param name="to_date">Дата окончания обслуживания</param>
        /// <param name="building">Id корпуса</param>
        /// <param name="room_number">Номер комнаты</param>
        /// <param name="opens_count">Количество открываний</param>
        /// <param name="shared_rooms">Массив с номерами комнат</param>
        /// <param name="power_controls">Массив с номерами комнат, где карта может открывать рассиватель в 24ч доступе</param>
        /// <param name="is_cancel">Является ли карта отменой другой, выданной ранее (если да, то указывается ее номер)</param>
        /// <param name="cancel_card_number">Номер карты, которую отменяет данная</param>
        /// <returns></returns>
        public static IxdezoCardsLibError MaintenanceCard(
            int hotel_key, int card_number, DateTime from_date, DateTime to_date,
            byte building, short room_number, byte opens_count,
            byte[] shared_rooms = null,
            byte[] power_controls = null,
            bool is_cancel = false, int cancel_card_number = 0)
        {
            // Both dates are converted independently. Nothing here checks that from_date is
            // earlier than to_date; ordering is left to the caller or the native library.
            return (IxdezoCardsLibError)maintenance_card(hotel_key, card_number, from_date.GetUnixTime(), to_date.GetUnixTime(),
                building, room_number, opens_count,
                shared_rooms, (byte)(shared_rooms?.Length ?? 0),
                power_controls, (byte)(power_controls?.Length ?? 0),
                is_cancel, cancel_card_number
                );
        }

        /// <summary>
        /// Создать карту доступа для корпуса
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="from_date">Дата начала действия карты</param>
        /// <param name="to_date">Дата окончания действия карты</param>
        /// <param name="buildings">Массив с Id-шниками корпусов</param>
        /// <param name="shared_rooms">Массив с номерами комнат</param>
        /// <param name="power_controls">Массив с номерами комнат, где карта может открывать рассиватель в 24ч доступе</param>
        /// <param name="is_cancel">Является ли карта отменой другой, выданной ранее (если да, то указывается ее номер)</param>
        /// <param name="cancelled_card_number">Номер карты, которую отменяет данная</param>
        /// <returns></returns>
        public static IxdezoCardsLibError BuildingsCard(
            int hotel_key, int card_number, DateTime from_date, DateTime to_date,
            byte[] buildings,
            byte[] shared_rooms = null,
            byte[] power_controls = null,
            bool is_cancel = false, int cancelled_card_number = 0)
        {
            // A null buildings array is passed through as a null pointer with a count of 0. Any
            // rejection of an empty building list is left to the native side.
            return (IxdezoCardsLibError)buildings_card(hotel_key, card_number, from_date.GetUnixTime(), to_date.GetUnixTime(),
                buildings, (byte)(buildings?.Length ?? 0),
                shared_rooms, (byte)(shared_rooms?.Length ?? 0),
                power_controls, (byte)(power_controls?.Length ?? 0),
                is_cancel, cancelled_card_number);
        }

        /// <summary>
        /// Создать карту доступа на этаж
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="from_date">Дата начала действия карты</param>
        /// <param name="to_date">Дата окончания действия карты</param>
        /// <param name="from1">Диапазон времени доступа 1</param>
        /// <param name="to1">Диапазон времени доступа 1</param>
        /// <param name="from2">Диапазон времени доступа 2</param>
        /// <param name="to2">Диапазон времени доступа 2</param>
        /// <param name="building_id">Id корпуса</param>
        /// <param name="floors">Массив с номерами этажей</param>
        /// <param name="shared_rooms">Массив с номерами комнат</param>
        /// <param name="power_controls">Массив с номерами комнат, где карта может открывать рассиватель в 24ч доступе</param>
        /// <param name="is_cancel">Является ли карта отменой другой, выданной ранее (если да, то указывается ее номер)</param>
        /// <param name="cancelled_card_number">Номер карты, которую отменяет данная</param>
        /// <returns></returns>
        public static IxdezoCardsLibError FloorsCard(
            int hotel_key, int card_number, DateTime from_date, DateTime to_date,
            DateTime from1, DateTime to1, DateTime from2, DateTime to2, byte building_id,
            byte[] floors,
            byte[] shared_rooms = null,
            byte[] power_controls = null,
            bool is_cancel = false, int cancelled_card_number = 0)
        {
            // Only the hour and minute of each window are kept; the date part and seconds are
            // dropped. For example, 18:45 becomes 18 * 60 + 45 = 1125, and the maximum is 23:59,
            // which gives 1439.
            return (IxdezoCardsLibError)floors_card(hotel_key, card_number, from_date.GetUnixTime(), to_date.GetUnixTime(),
                (ushort)(from1.Hour * 60 + from1.Minute), (ushort)(to1.Hour * 60 + to1.Minute),
                (ushort)(from2.Hour * 60 + from2.Minute), (ushort)(to2.Hour * 60 + to2.Minute),
                building_id, floors, (byte)(floors?.Length ?? 0),
                shared_rooms, (byte)(shared_rooms?.Length ?? 0),
                power_controls, (byte)(power_controls?.Length ?? 0),
                is_cancel, cancelled_card_number);
        }

        /// <summary>
        /// Создать карту доступа на группу
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="from_date">Дата начала действия карты</param>
        /// <param name="to_date">Дата окончания действия карты</param>
        /// <param name="from1">Диапазон времени доступа 1</param>
        /// <param name="to1">Диапазон времени доступа 1</param>
        /// <param name="from2">Диапазон времени доступа 2</param>
        /// <param name="to2">Диапазон времени доступа 2</param>
        /// <param name="building_id">Id корпуса</param>
        /// <param name="groups">Массив с Id-шниками групп</param>
        /// <param name="shared_rooms">Массив с номерами комнат</param>
        /// <param name="power_controls">Массив с номерами комнат, где карта может открывать рассиватель в 24ч доступе</param>
        /// <param name="is_cancel">Является ли карта отменой другой, выданной ранее (если да, то указывается ее номер)</param>
        /// <param name="cancelled_card_number">Номер карты, которую отменяет данная</param>
        /// <returns></returns>
        public static IxdezoCardsLibError GroupsCard(
            int hotel_key, int card_number, DateTime from_date, DateTime to_date,
            DateTime from1, DateTime to1, DateTime from2, DateTime to2, byte building_id,
            byte[] groups,
            byte[] shared_rooms = null,
            byte[] power_controls = null,
            bool is_cancel = false, int cancelled_card_number = 0)
        {
            // The windows are encoded the same way as in FloorsCard: minutes since midnight, with
            // the date and seconds discarded.
            return (IxdezoCardsLibError)groups_card(hotel_key, card_number, from_date.GetUnixTime(), to_date.GetUnixTime(),
                (ushort)(from1.Hour * 60 + from1.Minute), (ushort)(to1.Hour * 60 + to1.Minute),
                (ushort)(from2.Hour * 60 + from2.Minute), (ushort)(to2.Hour * 60 + to2.Minute),
                building_id, groups, (byte)(groups?.Length ?? 0),
                shared_rooms, (byte)(shared_rooms?.Length ?? 0),
                power_controls, (byte)(power_controls?.Length ?? 0),
                is_cancel, cancelled_card_number);
        }

        /// <summary>
        /// Создать карту гостиничного номера
        /// </summary>
        /// <param name="hotel_key">Первый ключ отеля</param>
        /// <param name="card_number">Второй ключ отеля (НЕ НОМЕР КАРТЫ)</param>
        /// <param name="from_date">Дата начала действия карты</param>
        /// <param name="to_date">Дата окончания действия карты (если указана ненулевая, то карта одноразовая</param>
        /// <param name="building_id">Id корпуса</param>
        /// <param name="is_lux">Значение, показывающее, является ли номер VIP</param>
        /// <param name="rooms">Массив с номерами комнат</param>
        /// <param name="inner_rooms">Массив с номерами комнат внутренних дверей</param>
        /// <param name="shared_rooms">Массив с номерами комнат</param>
        /// <param name="cannot_open_deadbolt">Запрет открытия защелки</param>
        /// <param name="is_cancel">Является ли карта отменой другой, выданной ранее (если да, то указывается ее номер)</param>
        /// <param name="cancelled_card_number">Номер карты, которую отменяет данная</param>
        /// <returns></returns>
        public static IxdezoCardsLibError GuestCard(
            int hotel_key, int card_number, DateTime from_date, DateTime to_date,
            byte building_id, bool is_lux, short[] rooms, 
            byte[] inner_rooms = null, 
            byte[] shared_rooms = null,
            bool cannot_open_deadbolt = false,
            bool is_cancel = false, int cancelled_card_number = 0)
        {
            // Rooms are marshalled as an array of shorts while the inner and shared rooms are
            // marshalled as bytes. Changing an element type here requires changing the matching
            // import.
            return (IxdezoCardsLibError)guest_card(hotel_key, card_number, from_date.GetUnixTime(), to_date.GetUnixTime(),
                building_id, is_lux, rooms, (byte)(rooms?.Length ?? 0),
                inner_rooms, (byte)(inner_rooms?.Length ?? 0),
                shared_rooms, (byte)(shared_rooms?.Length ?? 0),
                cannot_open_deadbolt,
                is_cancel, cancelled_card_number);
        }
        #endregion
    }
}
