/* Stand-in for AD3_API.dll, the driver of the SK-AD3 card dispenser (a device, not here). It
   exports the nine functions that Dispenser_SK_AD3 imports and simulates one dispenser in the
   process: a box of cards, a card that moves between the RF, IC and front holding positions, a
   capture box. The card at the reader is a Mifare 1K image in the file named by AD3_CARD (default
   ad3_card.bin), created blank when missing. Only the COM port named by AD3_COM_PORT (default 1)
   has a dispenser. Error codes 0x5001-0x5005 are the stand-in's own. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include "card_image.h"

#define AD3_NOT_FOUND 0x3000
#define AD3_KEY_REFUSED 0x6F00
#define AD3_BOX_EMPTY 0x5001
#define AD3_NO_CARD 0x5002
#define AD3_BAD_PARAMETER 0x5003
#define AD3_NOT_AUTHENTICATED 0x5004
#define AD3_CARD_FILE_ERROR 0x5005

enum position { NONE, RF, IC, FRONT_HOLDING };

static enum position card_position = NONE;
static int cards_in_box = 100;
static int cards_captured = 0;
static int authenticated_sector = -1;
static unsigned char card[CARD_4K];
static long card_size;

static const char *card_path(void)
{
    const char *path = getenv("AD3_CARD");
    return path != NULL && *path != '\0' ? path : "ad3_card.bin";
}

/* Loads the card at the reader, creating a blank one when its file is missing. */
static long load_card(void)
{
    card_size = card_load(card_path(), card);
    if (card_size == 0) {
        card_blank(card, CARD_1K);
        card_size = card_save(card_path(), card, CARD_1K) == 0 ? CARD_1K : 0;
    }
    return card_size;
}

int AD3_Connect(int com_port, uint32_t com_port_speed, uint8_t address, uint32_t *handler)
{
    const char *port = getenv("AD3_COM_PORT");
    if (com_port != (port != NULL ? atoi(port) : 1))
        return AD3_NOT_FOUND;
    *handler = (uint32_t)com_port;
    return 0;
}

int AD3_Disconnect(uint32_t handler)
{
    return 0;
}

int AD3_Initialize(uint32_t handler, uint8_t init_mode, int enable_counter, char *version, uint32_t *bytes_received)
{
    strcpy(version, "AD3 stand-in 1");
    *bytes_received = (uint32_t)strlen(version);
    return 0;
}

int AD3_GetSenserDetail(uint32_t handler, uint8_t *sensors)
{
    static const char *positions[] = { "0000", "1110", "1111", "0011" };
    memset(sensors, '0', 12);
    memcpy(sensors, positions[card_position], 4);
    sensors[4] = cards_in_box < 10 ? '1' : '0';
    sensors[6] = cards_in_box > 0 ? '1' : '0';
    sensors[7] = cards_captured > 0 ? '1' : '0';
    return 0;
}

int AD3_MoveCard(uint32_t handler, uint8_t move_mode)
{
    enum position target;
    switch (move_mode) {
    case '0': target = FRONT_HOLDING; break;
    case '1': target = IC; break;
    case '2': target = RF; break;
    case '3':
    case '9':
        if (card_position == NONE)
            return AD3_NO_CARD;
        if (move_mode == '3')
            cards_captured++;
        card_position = NONE;
        authenticated_sector = -1;
        return 0;
    default:
        return AD3_BAD_PARAMETER;
    }
    if (card_position == NONE) {
        if (cards_in_box == 0)
            return AD3_BOX_EMPTY;
        cards_in_box--;
    }
    card_position = target;
    return 0;
}

int AD3_DetectRfcType(uint32_t handler, uint8_t *card_type)
{
    *card_type = card_position == RF || card_position == IC ? 0x10 : 0x31;
    return 0;
}

int AD3_MfVerifyPassword(uint32_t handler, uint8_t sector, int with_key_a, const uint8_t *key)
{
    if (card_position != RF && card_position != IC)
        return AD3_NO_CARD;
    if (load_card() == 0)
        return AD3_CARD_FILE_ERROR;
    if (card_first_block(sector) * 16 >= card_size)
        return AD3_BAD_PARAMETER;
    if (!card_key_matches(card, sector, !with_key_a, key))
        return AD3_KEY_REFUSED;
    authenticated_sector = sector;
    return 0;
}

/* The card's offset of a block of the authenticated sector, or a negative error code. */
static long block_offset(uint8_t sector, uint8_t block)
{
    if (card_position != RF && card_position != IC)
        return -AD3_NO_CARD;
    if (sector != authenticated_sector)
        return -AD3_NOT_AUTHENTICATED;
    if (block > (sector < 32 ? 3 : 15))
        return -AD3_BAD_PARAMETER;
    if (load_card() == 0)
        return -AD3_CARD_FILE_ERROR;
    return 16L * (card_first_block(sector) + block);
}

int AD3_MfReadSector(uint32_t handler, uint8_t sector, uint8_t block, uint8_t *data, uint32_t *data_length)
{
    long offset = block_offset(sector, block);
    if (offset < 0)
        return (int)-offset;
    memcpy(data, card + offset, 16);
    *data_length = 16;
    return 0;
}

int AD3_MfWriteSector(uint32_t handler, uint8_t sector, uint8_t block, uint8_t data_length, const uint8_t *data)
{
    long offset = block_offset(sector, block);
    if (offset < 0)
        return (int)-offset;
    if (data_length != 16)
        return AD3_BAD_PARAMETER;
    memcpy(card + offset, data, 16);
    return card_save(card_path(), card, card_size) == 0 ? 0 : AD3_CARD_FILE_ERROR;
}
