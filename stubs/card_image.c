/* Stand-in support for the device stand-ins (AD3_API, dcrf32): a Mifare Classic card kept as a
   file of its memory. See card_image.h. */
#include <stdio.h>
#include <string.h>
#include "card_image.h"

long card_load(const char *path, unsigned char *mem)
{
    FILE *f = fopen(path, "rb");
    long size;
    if (f == NULL)
        return 0;
    size = (long)fread(mem, 1, CARD_4K + 1, f);
    fclose(f);
    return size == CARD_1K || size == CARD_4K ? size : 0;
}

int card_save(const char *path, const unsigned char *mem, long size)
{
    FILE *f = fopen(path, "wb");
    if (f == NULL)
        return -1;
    if ((long)fwrite(mem, 1, (size_t)size, f) != size) {
        fclose(f);
        return -1;
    }
    return fclose(f);
}

int card_sector_of(int block)
{
    return block < 128 ? block / 4 : 32 + (block - 128) / 16;
}

int card_first_block(int sector)
{
    return sector < 32 ? sector * 4 : 128 + 16 * (sector - 32);
}

int card_trailer(int sector)
{
    return sector < 32 ? sector * 4 + 3 : card_first_block(sector) + 15;
}

void card_blank(unsigned char *mem, long size)
{
    static const unsigned char trailer[16] = {
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xFF, 0x07, 0x80, 0x69, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF
    };
    int sectors = size == CARD_4K ? 40 : 16;
    int sector;
    memset(mem, 0, (size_t)size);
    for (sector = 0; sector < sectors; sector++)
        memcpy(mem + 16 * card_trailer(sector), trailer, 16);
}

int card_key_matches(const unsigned char *mem, int sector, int key_b, const unsigned char *key)
{
    return memcmp(mem + 16 * card_trailer(sector) + (key_b ? 10 : 0), key, 6) == 0;
}
