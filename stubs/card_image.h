/* Stand-in support for the device stand-ins (AD3_API, dcrf32): a Mifare Classic card kept as a
   file of its memory, block after block: 1024 bytes for a 1K card, 4096 bytes for a 4K card. */
#ifndef CARD_IMAGE_H
#define CARD_IMAGE_H

#define CARD_1K 1024
#define CARD_4K 4096

/* Reads the card file into mem (CARD_4K bytes of room); gives its size, or 0 when there is no
   file or it is not a 1K or 4K image. */
long card_load(const char *path, unsigned char *mem);
/* Writes the card back to its file; 0 on success. */
int card_save(const char *path, const unsigned char *mem, long size);
/* A blank card: zero data, every trailer with key A 00 x6, access bits FF 07 80 69, key B FF x6. */
void card_blank(unsigned char *mem, long size);
/* The sector that holds an absolute block: 4 blocks a sector up to 31, 16 from sector 32 on. */
int card_sector_of(int block);
/* The absolute number of a sector's first block and of its trailer. */
int card_first_block(int sector);
int card_trailer(int sector);
/* 1 when key equals key A (bytes 0-5) or, with key_b, key B (bytes 10-15) of the sector's trailer. */
int card_key_matches(const unsigned char *mem, int sector, int key_b, const unsigned char *key);

#endif
