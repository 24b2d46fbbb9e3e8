/* Stand-in for orbitacards.dll, the native card-issuing library that GaldeDex's
   D3EncoderCardsIssuer calls (outside code, not served). It writes no card: each card function
   checks its values against the ranges GaldeDex itself checks (CardsUtils, Cards/enums.cs
   Constants), prints one line with the stand-in's name and the values it got, and returns 1
   (IncorrectInputData) when a value is out of range, else 0 (Success). */
#include <stdint.h>
#include <stdio.h>

#define SUCCESS 0
#define INCORRECT_INPUT_DATA 1

static char line[2048];
static int length;
static const char *separator;

static void start(const char *function)
{
    length = snprintf(line, sizeof line, "orbitacards stand-in %s(", function);
    separator = "";
}

static void value(const char *name, long long v)
{
    length += snprintf(line + length, sizeof line - length, "%s%s=%lld", separator, name, v);
    separator = ", ";
}

static void bytes(const char *name, const uint8_t *a, uint8_t count)
{
    int i;
    length += snprintf(line + length, sizeof line - length, "%s%s[%u]={", separator, name, count);
    for (i = 0; i < count && a != NULL; i++)
        length += snprintf(line + length, sizeof line - length, i ? ",%u" : "%u", a[i]);
    length += snprintf(line + length, sizeof line - length, "}");
    separator = ", ";
}

static uint8_t finish(int ok)
{
    printf("%s) -> %d\n", line, ok ? SUCCESS : INCORRECT_INPUT_DATA);
    fflush(stdout);
    return ok ? SUCCESS : INCORRECT_INPUT_DATA;
}

static int six_digits(int v) { return v >= 100000 && v <= 999999; }
static int building_ok(int v) { return v >= 1 && v <= 16; }
static int floor_ok(int v) { return v >= 1 && v <= 96; }
static int room_ok(int v) { return v >= 101 && v % 100 != 0 && v <= 9699; }
static int shared_room_ok(int v) { return v >= 1 && v <= 8; }
static int inner_door_ok(int v) { return v >= 1 && v <= 5; }
static int light_ok(int v) { return v >= 1 && v <= 3; }
static int group_ok(int v) { return v >= 1; }

/* Every entry passes check, and the count is within min..max. */
static int all(const uint8_t *a, uint8_t count, int min, int max, int (*check)(int))
{
    int i;
    if (count < min || count > max || (count > 0 && a == NULL))
        return 0;
    for (i = 0; i < count; i++)
        if (!check(a[i]))
            return 0;
    return 1;
}

/* The shared rooms, power controls (lights) and cancelling that the access cards end with. */
static int access_tail(const uint8_t *shared_rooms, uint8_t shared_count, const uint8_t *power_controls,
                       uint8_t power_count, int is_cancel, int cancelled_card_number)
{
    bytes("shared_rooms", shared_rooms, shared_count);
    bytes("power_controls", power_controls, power_count);
    value("is_cancel", is_cancel);
    value("cancelled_card_number", cancelled_card_number);
    return all(shared_rooms, shared_count, 0, 8, shared_room_ok) && all(power_controls, power_count, 0, 3, light_ok)
        && (!is_cancel || six_digits(cancelled_card_number));
}

static void keys(const char *function, int hotel_key, int card_number)
{
    start(function);
    value("hotel_key", hotel_key);
    value("card_number", card_number);
}

uint32_t get_version(void)
{
    return 1;
}

uint8_t clear_card(void)
{
    start("clear_card");
    return finish(1);
}

uint8_t room_card(int hotel_key, int card_number, uint8_t building_id, int16_t room_number, uint8_t room_type)
{
    keys("room_card", hotel_key, card_number);
    value("building_id", building_id);
    value("room_number", room_number);
    value("room_type", room_type);
    return finish(six_digits(hotel_key) && six_digits(card_number) && building_ok(building_id) && room_ok(room_number)
                  && (room_type == 0 || inner_door_ok(room_type)));
}

uint8_t gate_card(int hotel_key, int card_number)
{
    keys("gate_card", hotel_key, card_number);
    return finish(six_digits(hotel_key) && six_digits(card_number));
}

uint8_t building_card(int hotel_key, int card_number, uint8_t building_id)
{
    keys("building_card", hotel_key, card_number);
    value("building_id", building_id);
    return finish(six_digits(hotel_key) && six_digits(card_number) && building_ok(building_id));
}

uint8_t floor_card(int hotel_key, int card_number, uint8_t building_id, uint8_t floor)
{
    keys("floor_card", hotel_key, card_number);
    value("building_id", building_id);
    value("floor", floor);
    return finish(six_digits(hotel_key) && six_digits(card_number) && building_ok(building_id) && floor_ok(floor));
}

uint8_t shared_room_card(int hotel_key, int card_number, uint8_t room_id)
{
    keys("shared_room_card", hotel_key, card_number);
    value("room_id", room_id);
    return finish(six_digits(hotel_key) && six_digits(card_number) && shared_room_ok(room_id));
}

uint8_t group_card(int hotel_key, int card_number, uint8_t building_id, uint8_t group_id)
{
    keys("group_card", hotel_key, card_number);
    value("building_id", building_id);
    value("group_id", group_id);
    return finish(six_digits(hotel_key) && six_digits(card_number) && building_ok(building_id) && group_ok(group_id));
}

uint8_t time_card(int hotel_key, int card_number, uint64_t date)
{
    keys("time_card", hotel_key, card_number);
    value("date", (long long)date);
    return finish(six_digits(hotel_key) && six_digits(card_number));
}

uint8_t data_card(int hotel_key, uint8_t version)
{
    start("data_card");
    value("hotel_key", hotel_key);
    value("version", version);
    return finish(six_digits(hotel_key));
}

uint8_t blocking_card(int hotel_key, int card_number)
{
    keys("blocking_card", hotel_key, card_number);
    return finish(six_digits(hotel_key) && six_digits(card_number));
}

uint8_t master_card(int hotel_key, int card_number, uint8_t version, const uint8_t *shared_rooms, uint8_t shared_count,
                    int cannot_open_deadbolt)
{
    keys("master_card", hotel_key, card_number);
    value("version", version);
    bytes("shared_rooms", shared_rooms, shared_count);
    value("cannot_open_deadbolt", cannot_open_deadbolt);
    return finish(six_digits(hotel_key) && six_digits(card_number) && version > 0
                  && all(shared_rooms, shared_count, 0, 8, shared_room_ok));
}

uint8_t emergency_card(int hotel_key, int card_number, uint8_t version, const uint8_t *shared_rooms, uint8_t shared_count,
                       const uint8_t *power_controls, uint8_t powers_count)
{
    keys("emergency_card", hotel_key, card_number);
    value("version", version);
    bytes("shared_rooms", shared_rooms, shared_count);
    bytes("power_controls", power_controls, powers_count);
    return finish(six_digits(hotel_key) && six_digits(card_number) && version > 0
                  && all(shared_rooms, shared_count, 0, 8, shared_room_ok) && all(power_controls, powers_count, 0, 3, light_ok));
}

uint8_t buildings_card(int hotel_key, int card_number, uint64_t from_date, uint64_t to_date,
                       const uint8_t *buildings, uint8_t buildings_count,
                       const uint8_t *shared_rooms, uint8_t shared_count, const uint8_t *power_controls, uint8_t power_count,
                       int is_cancel, int cancelled_card_number)
{
    int ok;
    keys("buildings_card", hotel_key, card_number);
    value("from_date", (long long)from_date);
    value("to_date", (long long)to_date);
    bytes("buildings", buildings, buildings_count);
    ok = access_tail(shared_rooms, shared_count, power_controls, power_count, is_cancel, cancelled_card_number);
    return finish(ok && six_digits(hotel_key) && six_digits(card_number) && all(buildings, buildings_count, 1, 8, building_ok));
}

/* floors_card and groups_card: the same arguments around a different list. */
static uint8_t windows_card(const char *function, int hotel_key, int card_number, uint64_t from_date, uint64_t to_date,
                            uint16_t from1, uint16_t to1, uint16_t from2, uint16_t to2, uint8_t building_id,
                            const char *list_name, const uint8_t *list, uint8_t list_count, int (*check)(int),
                            const uint8_t *shared_rooms, uint8_t shared_count, const uint8_t *power_controls,
                            uint8_t power_count, int is_cancel, int cancelled_card_number)
{
    int ok;
    keys(function, hotel_key, card_number);
    value("from_date", (long long)from_date);
    value("to_date", (long long)to_date);
    value("from1", from1);
    value("to1", to1);
    value("from2", from2);
    value("to2", to2);
    value("building_id", building_id);
    bytes(list_name, list, list_count);
    ok = access_tail(shared_rooms, shared_count, power_controls, power_count, is_cancel, cancelled_card_number);
    return finish(ok && six_digits(hotel_key) && six_digits(card_number) && building_ok(building_id)
                  && all(list, list_count, 1, 8, check));
}

uint8_t floors_card(int hotel_key, int card_number, uint64_t from_date, uint64_t to_date,
                    uint16_t from1, uint16_t to1, uint16_t from2, uint16_t to2,
                    uint8_t building_id, const uint8_t *floors, uint8_t floors_count,
                    const uint8_t *shared_rooms, uint8_t shared_count, const uint8_t *power_controls, uint8_t power_count,
                    int is_cancel, int cancelled_card_number)
{
    return windows_card("floors_card", hotel_key, card_number, from_date, to_date, from1, to1, from2, to2, building_id,
                        "floors", floors, floors_count, floor_ok,
                        shared_rooms, shared_count, power_controls, power_count, is_cancel, cancelled_card_number);
}

uint8_t groups_card(int hotel_key, int card_number, uint64_t from_date, uint64_t to_date,
                    uint16_t from1, uint16_t to1, uint16_t from2, uint16_t to2,
                    uint8_t building_id, const uint8_t *groups, uint8_t groups_count,
                    const uint8_t *shared_rooms, uint8_t shared_count, const uint8_t *power_controls, uint8_t power_count,
                    int is_cancel, int cancelled_card_number)
{
    return windows_card("groups_card", hotel_key, card_number, from_date, to_date, from1, to1, from2, to2, building_id,
                        "groups", groups, groups_count, group_ok,
                        shared_rooms, shared_count, power_controls, power_count, is_cancel, cancelled_card_number);
}

uint8_t maintenance_card(int hotel_key, int card_number, uint64_t from_date, uint64_t to_date,
                         uint8_t building, int16_t room_number, uint8_t opens_count,
                         const uint8_t *shared_rooms, uint8_t shared_count, const uint8_t *power_controls, uint8_t power_count,
                         int is_cancel, int cancel_card_number)
{
    int ok;
    keys("maintenance_card", hotel_key, card_number);
    value("from_date", (long long)from_date);
    value("to_date", (long long)to_date);
    value("building", building);
    value("room_number", room_number);
    value("opens_count", opens_count);
    ok = access_tail(shared_rooms, shared_count, power_controls, power_count, is_cancel, cancel_card_number);
    return finish(ok && six_digits(hotel_key) && six_digits(card_number) && building_ok(building) && room_ok(room_number));
}

uint8_t guest_card(int hotel_key, int card_number, uint64_t from_date, uint64_t to_date,
                   uint8_t building_id, int is_lux, const int16_t *rooms, uint8_t rooms_count,
                   const uint8_t *inner_rooms, uint8_t inner_rooms_count, const uint8_t *shared_rooms, uint8_t shared_count,
                   int cannot_open_deadbolt, int is_cancel, int cancelled_card_number)
{
    int i, rooms_ok = rooms_count >= 1 && rooms_count <= 8 && rooms != NULL;
    keys("guest_card", hotel_key, card_number);
    value("from_date", (long long)from_date);
    value("to_date", (long long)to_date);
    value("building_id", building_id);
    value("is_lux", is_lux);
    length += snprintf(line + length, sizeof line - length, ", rooms[%u]={", rooms_count);
    for (i = 0; i < rooms_count && rooms != NULL; i++) {
        length += snprintf(line + length, sizeof line - length, i ? ",%d" : "%d", rooms[i]);
        rooms_ok = rooms_ok && room_ok(rooms[i]);
    }
    length += snprintf(line + length, sizeof line - length, "}");
    bytes("inner_rooms", inner_rooms, inner_rooms_count);
    bytes("shared_rooms", shared_rooms, shared_count);
    value("cannot_open_deadbolt", cannot_open_deadbolt);
    value("is_cancel", is_cancel);
    value("cancelled_card_number", cancelled_card_number);
    return finish(six_digits(hotel_key) && six_digits(card_number) && building_ok(building_id) && rooms_ok
                  && all(inner_rooms, inner_rooms_count, 0, 5, inner_door_ok)
                  && all(shared_rooms, shared_count, 0, 8, shared_room_ok)
                  && (!is_cancel || six_digits(cancelled_card_number)));
}
