/* Stand-in for dcrf32.dll, the driver of the desk card encoder (a device, not here). It exports
   the functions that GaldeDex's D3CardEncoder imports and simulates the encoder with one card: the
   Mifare image in the file named by D3_CARD (default d3_card.bin), 1024 bytes for a 1K card and
   4096 for a 4K card, in the format of the AD3_API stand-in's card. No file means no card. The
   encoder answers on USB (port 100) and on the COM port named by D3_COM_PORT (default 1). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include "card_image.h"

#define NO_OR_INCORRECT_CARD 1
#define AUTHENTICATION_ERROR 4
#define WRITE_CARD_ERROR 15
#define WRONG_PARAMETER 124

static unsigned char card[CARD_4K];
static long card_size;
static unsigned char loaded_key[6];
static int authenticated_sector = -1;

static const char *card_path(void)
{
    const char *path = getenv("D3_CARD");
    return path != NULL && *path != '\0' ? path : "d3_card.bin";
}

int dc_init(int port, int baud)
{
    const char *com = getenv("D3_COM_PORT");
    return port == 100 || port == (com != NULL ? atoi(com) : 1) ? 1 : -1;
}

int dc_exit(int icdev)
{
    return 0;
}

int dc_request(int icdev, uint8_t mode, uint32_t *tag)
{
    authenticated_sector = -1;
    card_size = card_load(card_path(), card);
    if (card_size == 0)
        return NO_OR_INCORRECT_CARD;
    *tag = card_size == CARD_1K ? 0x04 : 0x02;
    return 0;
}

int16_t dc_anticoll(int icdev, uint8_t bytes_count, uint32_t *serial)
{
    if (card_size == 0)
        return NO_OR_INCORRECT_CARD;
    *serial = card[0] | card[1] << 8 | card[2] << 16 | (uint32_t)card[3] << 24;
    return 0;
}

int dc_select(int icdev, uint32_t serial, uint8_t *size)
{
    if (card_size == 0)
        return NO_OR_INCORRECT_CARD;
    *size = card_size == CARD_1K ? 0x08 : 0x18;
    return 0;
}

int dc_load_key(int icdev, uint8_t mode, uint8_t sector, const uint8_t *key)
{
    memcpy(loaded_key, key, 6);
    return 0;
}

int dc_authentication(int icdev, uint8_t mode, uint8_t sector)
{
    if (card_size == 0)
        return NO_OR_INCORRECT_CARD;
    if (mode > 6 || mode == 3 || card_first_block(sector) * 16 >= card_size)
        return WRONG_PARAMETER;
    if (!card_key_matches(card, sector, mode >= 4, loaded_key))
        return AUTHENTICATION_ERROR;
    authenticated_sector = sector;
    return 0;
}

int dc_read(int icdev, uint8_t adr, uint8_t *data)
{
    if (card_size == 0)
        return NO_OR_INCORRECT_CARD;
    if (card_sector_of(adr) != authenticated_sector)
        return AUTHENTICATION_ERROR;
    memcpy(data, card + 16 * adr, 16);
    return 0;
}

int dc_write(int icdev, int adr, const uint8_t *data)
{
    if (card_size == 0)
        return NO_OR_INCORRECT_CARD;
    if (adr < 0 || adr * 16 >= card_size || card_sector_of(adr) != authenticated_sector)
        return AUTHENTICATION_ERROR;
    memcpy(card + 16 * adr, data, 16);
    return card_save(card_path(), card, card_size) == 0 ? 0 : WRITE_CARD_ERROR;
}

int dc_halt(int icdev)
{
    authenticated_sector = -1;
    return 0;
}

int16_t dc_beep(int icdev, int msec)
{
    return 0;
}
