/* Stands in for mwrf32.dll (Library\MingHua\mwrf32.dll), the MingHua Mifare card reader library used by the IC
   card reader (ICCardCommon, ICCardUtils): a reader is always attached; a card lies on it while
   $DEVSTUB_DIR/iccard exists. That file describes the card, one item a line:
     snr <8 hex digits>          the card's serial number
     key<sector> <text>          the sector's key A as the shop writes it (12 hex digits, turned into bytes as a_hex does)
     <block> <32 hex digits>     the 16 bytes of a data block
   rf_request/rf_anticoll/rf_select find the card; rf_load_key keeps a key in the reader, rf_authentication
   checks it against the sector's key; rf_read reads a block of an authenticated sector. Each beep is one line
   "beep <ms>" in $DEVSTUB_DIR/iccard.beep. Calls return 0 on success, non-zero otherwise, as the reader does. */
#include "devstub.h"
#include <ctype.h>

#define HANDLE 1

static unsigned char loaded[64][6];   /* keys loaded per sector */
static int authed = -1;               /* the authenticated sector */
static unsigned int selected;         /* the selected card's serial number, 0 when none */

/* Finds the value of an item of the card; 0 when there is no card or no such item. */
static int card_item(const char *name, char *value, size_t n)
{
    char p[1024], line[256], key[64], val[200];
    dev_path(p, sizeof p, "iccard");
    FILE *f = fopen(p, "r");
    if (!f)
        return 0;
    int found = 0;
    while (!found && fgets(line, sizeof line, f))
        if (sscanf(line, "%63s %199s", key, val) == 2 && strcmp(key, name) == 0) {
            snprintf(value, n, "%s", val);
            found = 1;
        }
    fclose(f);
    return found;
}

static int nibble(int c)
{
    c = toupper(c);
    return (c >= '0' && c <= '9' ? c - '0' : c - 'A' + 10) & 0x0F;
}

short a_hex(const char *asc, unsigned char *hex, int len)
{
    for (int i = 0; i + 1 < len; i += 2)
        hex[i / 2] = (unsigned char)(nibble(asc[i]) << 4 | nibble(asc[i + 1]));
    return 0;
}

short hex_a(const unsigned char *hex, char *asc, int len)
{
    static const char digits[] = "0123456789ABCDEF";
    for (int i = 0; i < len; i++)
        asc[i] = digits[(hex[i / 2] >> (i % 2 ? 0 : 4)) & 0x0F];
    return 0;
}

short lib_ver(char *buff) { strcpy(buff, "MWRF32 stand-in 1.0"); return 0; }
int rf_init(short port, int baud) { (void)port; (void)baud; return HANDLE; }
short rf_exit(int icdev) { (void)icdev; selected = 0; authed = -1; return 0; }
short rf_get_status(int icdev, char *state) { (void)icdev; strcpy(state, "MW-RF stand-in"); return 0; }
short rf_reset(int icdev, int msec) { (void)icdev; (void)msec; selected = 0; authed = -1; return 0; }

short rf_beep(int icdev, int msec)
{
    char p[1024];
    (void)icdev;
    dev_path(p, sizeof p, "iccard.beep");
    FILE *f = fopen(p, "a");
    if (f) {
        fprintf(f, "beep %d\n", msec);
        fclose(f);
    }
    return 0;
}

short rf_request(int icdev, int mode, unsigned short *tagtype)
{
    char snr[32];
    (void)icdev; (void)mode;
    if (!card_item("snr", snr, sizeof snr))
        return 1;
    *tagtype = 0x0004; /* Mifare 1K */
    return 0;
}

short rf_anticoll(int icdev, int bcnt, unsigned int *snr)
{
    char text[32];
    (void)icdev; (void)bcnt;
    if (!card_item("snr", text, sizeof text))
        return 1;
    *snr = (unsigned int)strtoul(text, NULL, 16);
    return 0;
}

short rf_select(int icdev, unsigned int snr, unsigned char *size)
{
    char text[32];
    (void)icdev;
    if (!card_item("snr", text, sizeof text) || (unsigned int)strtoul(text, NULL, 16) != snr)
        return 1;
    selected = snr;
    *size = 8; /* 1K */
    return 0;
}

short rf_load_key(int icdev, int mode, unsigned char secnr, const unsigned char *keybuff)
{
    (void)icdev; (void)mode;
    if (secnr >= 64)
        return 1;
    memcpy(loaded[secnr], keybuff, 6);
    return 0;
}

short rf_authentication(int icdev, int mode, int secnr)
{
    char name[16], text[64];
    unsigned char key[6];
    (void)icdev; (void)mode;
    authed = -1;
    snprintf(name, sizeof name, "key%d", secnr);
    if (!selected || secnr < 0 || secnr >= 64 || !card_item(name, text, sizeof text) || strlen(text) < 12)
        return 1;
    a_hex(text, key, 12);
    if (memcmp(key, loaded[secnr], 6) != 0)
        return 1;
    authed = secnr;
    return 0;
}

short rf_read(int icdev, int blocknr, unsigned char *databuff)
{
    char name[16], text[64];
    (void)icdev;
    if (!selected || authed < 0 || blocknr / 4 != authed)
        return 1;
    snprintf(name, sizeof name, "%d", blocknr);
    memset(databuff, 0, 16);
    if (card_item(name, text, sizeof text))
        a_hex(text, databuff, strlen(text) < 32 ? (int)strlen(text) : 32);
    return 0;
}
