/* Stands in for ACS_FBd200.dll (Library\Taihang\ACS_FBd200.dll), which downloads a PLU file to a
   Taihang label scale. The scale's PLU memory is $DEVSTUB_DIR/taihang.plu, one PLU a line as the file
   gives it, keyed by its first field (the PLU number). DownAllPLU replaces the memory with the file,
   DownAddPLU adds the file's PLUs to it; both return the number of PLUs sent, or -1 when the file cannot
   be read. */
#include "devstub.h"

static int down(const char *file, int replace)
{
    char p[1024], line[2048];
    int n = 0;
    FILE *f = win_fopen(file, "r", p, sizeof p);
    if (!f)
        return -1;
    if (replace)
        store_clear("taihang.plu");
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!*line)
            continue;
        store_put("taihang.plu", line);
        n++;
    }
    fclose(f);
    return n;
}

int DownAllPLU(int app, int scale, const char *addr, const char *file, int com, char sep, int sm, int fb)
{
    return down(file, 1);
}

int DownAddPLU(int app, int scale, const char *addr, const char *file, int com, char sep, int sm, int fb)
{
    return down(file, 0);
}
