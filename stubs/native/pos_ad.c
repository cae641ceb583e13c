/* Stands in for pos_ad_dll.dll, the library of the weighing board built into a POS scale
   (mapped for Library\Hisense\pos_ad_dll.dll, C:\rendaTor\pos_ad_dll.dll, Library\Digi\pos_ad_dll.dll,
   Library\Digi\pos_ad_dll_stdcall.dll and C:\iSmartSystem\pos_ad_dll.dll): the scale, its cash drawer and
   its ticket printer, as the drivers call them.
   - read_standard fills the 16-byte weight record {status, net kg as 7 characters, ',', tare kg as 7
     characters} from what lies on the pan (devstub.h) and returns 0xF0; with no scale connected it
     returns -8.
   - send_zero, set_tare_bykey/send_tare zero and tare the board (devstub.h) and return 0xF0.
   - OpenCashDrawerEx opens the drawer: one line "open" in $DEVSTUB_DIR/drawer.
   - PrintText/PrintBitmap* lay out a page; BeginPrint prints it: one line per element appended to
     $DEVSTUB_DIR/printer ("T<size> <text>" for text, "B<width>x<height> <file>" for a BMP file). */
#include "devstub.h"

#define ERROR_NONE 0xF0

int read_standard(unsigned char *rec)
{
    struct scale s;
    if (!scale_read(&s))
        return -8;
    char field[16];
    rec[0] = (unsigned char)strtol(s.status, NULL, 16);
    snprintf(field, sizeof field, "%7.3f", scale_net(&s) / 1000.0);
    memcpy(rec + 1, field, 7);
    rec[8] = ',';
    snprintf(field, sizeof field, "%7.3f", s.tare / 1000.0);
    memcpy(rec + 9, field, 7);
    return ERROR_NONE;
}

int send_zero(void) { return scale_zero() ? ERROR_NONE : -8; }
int set_tare_bykey(const char *value) { return scale_tare(value) ? ERROR_NONE : -8; }
int send_tare(const char *value) { return set_tare_bykey(value); }

int OpenCashDrawerEx(void)
{
    char p[1024];
    dev_path(p, sizeof p, "drawer");
    FILE *f = fopen(p, "a");
    if (!f)
        return 0;
    fputs("open\n", f);
    fclose(f);
    return 1;
}

static char *page;
static size_t page_len;
static FILE *page_out;

static FILE *page_file(void)
{
    if (!page_out)
        page_out = open_memstream(&page, &page_len);
    return page_out;
}

int PrintText(const char *text, int size)
{
    int n = (int)strcspn(text, "\r\n");
    fprintf(page_file(), "T%d %.*s\n", size, n, text);
    return 0;
}

int PrintBitmapFileWithAlign(const char *file, int angle, int align)
{
    char p[1024];
    unsigned char head[26];
    FILE *f = win_fopen(file, "rb", p, sizeof p);
    if (!f)
        return -1;
    size_t got = fread(head, 1, sizeof head, f);
    fclose(f);
    if (got < sizeof head || head[0] != 'B' || head[1] != 'M')
        return -1;
    int w = head[18] | head[19] << 8 | head[20] << 16 | head[21] << 24;
    int h = head[22] | head[23] << 8 | head[24] << 16 | head[25] << 24;
    fprintf(page_file(), "B%dx%d %s\n", w, h < 0 ? -h : h, p);
    return 0;
}

int PrintBitmapFile(const char *file, int angle) { return PrintBitmapFileWithAlign(file, angle, 0); }
int PrintBitmap(const char *file) { return PrintBitmapFileWithAlign(file, 0, 0); }

int BeginPrint(int type)
{
    char p[1024];
    if (!page_out)
        return 0;
    fclose(page_out);
    page_out = NULL;
    dev_path(p, sizeof p, "printer");
    FILE *f = fopen(p, "a");
    if (f) {
        fwrite(page, 1, page_len, f);
        fclose(f);
    }
    free(page);
    page = NULL;
    return 0;
}
