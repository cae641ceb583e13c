/* Stands in for Winpplb.dll (Library\ARGOX\Winpplb.dll), the ARGOX label printer's USB library.
   The USB bus holds one printer when $DEVSTUB_DIR is set; its device node is the file
   $DEVSTUB_DIR/usblp, which takes what the printer is sent: raw data from B_WriteData, and one line per
   call for the settings and the label elements ("TEXT x,y,height,width,font,spin,id,data",
   "BARCODE x,y,orientation,type,narrow,wide,height,human,data", "PRINT n"). */
#include "devstub.h"
#include <stdarg.h>

static FILE *prn;

static void device_path(char *buf, size_t n)
{
    dev_path(buf, n, "usblp");
}

int B_GetUSBBufferLen(void)
{
    char p[1024];
    if (!getenv("DEVSTUB_DIR"))
        return 0;
    device_path(p, sizeof p);
    return (int)strlen(p) + 1;
}

int B_EnumUSB(char *buf)
{
    char p[1024];
    device_path(p, sizeof p);
    strcpy(buf, p);
    return 1;
}

int B_GetUSBDeviceInfo(int port, char *name, int *name_len, char *path, int *path_len)
{
    char p[1024];
    if (port != 1 || !getenv("DEVSTUB_DIR"))
        return -1;
    device_path(p, sizeof p);
    *name_len = snprintf(name, *name_len, "ARGOX USB Printer");
    *path_len = snprintf(path, *path_len, "%s", p);
    return 0;
}

int B_CreatePrn(int selection, const char *file)
{
    if (prn)
        fclose(prn);
    prn = fopen(file, "ab");
    return prn ? 0 : 1;
}

int B_CreateUSBPort(int port) { return 1; }

void B_ClosePrn(void)
{
    if (prn)
        fclose(prn);
    prn = NULL;
}

static int put(const char *fmt, ...)
{
    if (!prn)
        return 1;
    va_list ap;
    va_start(ap, fmt);
    vfprintf(prn, fmt, ap);
    va_end(ap);
    return 0;
}

int B_WriteData(int immediate, const unsigned char *buf, int len)
{
    if (!prn)
        return 1;
    fwrite(buf, 1, len, prn);
    if (immediate)
        fflush(prn);
    return 0;
}

int B_ReadData(unsigned char *buf, int len, int timeout) { return 1; }
int B_Set_DebugDialog(int on) { return 0; }
int B_Set_Originpoint(int x, int y) { return put("ORIGIN %d,%d\n", x, y); }
int B_Select_Option(int option) { return put("OPTION %d\n", option); }
int B_Set_Backfeed(char option) { return put("BACKFEED %c\n", option); }
int B_Set_Darkness(int darkness) { return put("DARKNESS %d\n", darkness); }
int B_Set_Direction(char direction) { return put("DIRECTION %c\n", direction); }
int B_Del_Pcx(const char *name) { return put("DELETE %s\n", name); }

int B_Prn_Text_TrueType_W(int x, int y, int h, int w, const char *font, int spin, int weight, int italic,
                          int underline, int strike, const char *id, const char *data)
{
    return put("TEXT %d,%d,%d,%d,%s,%d,%s,%s\n", x, y, h, w, font, spin, id, data);
}

int B_Prn_Barcode(int x, int y, int ori, const char *type, int narrow, int wide, int height, char human,
                  const char *data)
{
    return put("BARCODE %d,%d,%d,%s,%d,%d,%d,%c,%s\n", x, y, ori, type, narrow, wide, height, human, data);
}

int B_Print_Out(int copies)
{
    int r = put("PRINT %d\n", copies);
    if (prn)
        fflush(prn);
    return r;
}
