/* Shared by the vendor-library stand-ins: where a stood-in device keeps what it holds.
   Every device lives in the folder named by $DEVSTUB_DIR (the test that plays the POS sets it).
   The weighing devices read what lies on the pan from "scale": "<status> <grams>", where status is what
   the vendor's board reports with a reading (a hex status byte, or a status letter); they keep their own
   tare and zero (grams) in "scale.state" as "<tare> <zero>". */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static inline void dev_path(char *buf, size_t n, const char *name)
{
    const char *dir = getenv("DEVSTUB_DIR");
    snprintf(buf, n, "%s/%s", dir ? dir : ".", name);
}

/* Opens a file named as the callers name it ("…\Library\TOLEDO\PrintPic\x.bmp"). On Linux such a name
   is either a file named with the backslashes (as the runtime's image saving writes it) or a path with
   the backslashes as separators (as MONO_IOMAP maps it); the library takes either. */
static inline FILE *win_fopen(const char *path, const char *mode, char *used, size_t n)
{
    snprintf(used, n, "%s", path);
    FILE *f = fopen(used, mode);
    if (f)
        return f;
    for (char *p = used; *p; p++)
        if (*p == '\\')
            *p = '/';
    return fopen(used, mode);
}

struct scale { char status[16]; long load, tare, zero; };

/* Returns 0 when nothing is connected (no "scale" file). */
static inline int scale_read(struct scale *s)
{
    char p[1024];
    FILE *f;
    memset(s, 0, sizeof *s);
    dev_path(p, sizeof p, "scale");
    if (!(f = fopen(p, "r")))
        return 0;
    int ok = fscanf(f, "%15s %ld", s->status, &s->load) == 2;
    fclose(f);
    dev_path(p, sizeof p, "scale.state");
    if ((f = fopen(p, "r"))) {
        if (fscanf(f, "%ld %ld", &s->tare, &s->zero) != 2)
            s->tare = s->zero = 0;
        fclose(f);
    }
    return ok;
}

static inline void scale_keep(const struct scale *s)
{
    char p[1024];
    dev_path(p, sizeof p, "scale.state");
    FILE *f = fopen(p, "w");
    if (f) {
        fprintf(f, "%ld %ld\n", s->tare, s->zero);
        fclose(f);
    }
}

static inline long scale_net(const struct scale *s) { return s->load - s->zero - s->tare; }

/* Zero: what lies on the pan now reads as nothing, and a tare is dropped. */
static inline int scale_zero(void)
{
    struct scale s;
    if (!scale_read(&s))
        return 0;
    s.zero = s.load;
    s.tare = 0;
    scale_keep(&s);
    return 1;
}

/* Tare: a preset value in kg ("0.250"), or, for an empty or zero value, what lies on the pan now. */
static inline int scale_tare(const char *preset)
{
    struct scale s;
    if (!scale_read(&s))
        return 0;
    double kg = preset ? atof(preset) : 0;
    s.tare = kg > 0 ? (long)(kg * 1000 + 0.5) : s.load - s.zero;
    scale_keep(&s);
    return 1;
}

/* Keyed store of records, one line each, keyed by the text before the first comma (a PLU number):
   a record for a number already held replaces it, as a label scale's PLU memory does. */
static inline void store_put(const char *name, const char *line)
{
    char p[1024], buf[4096], key[64];
    dev_path(p, sizeof p, name);
    snprintf(key, sizeof key, "%.*s,", (int)strcspn(line, ","), line);
    char *all = NULL;
    size_t len = 0;
    FILE *mem = open_memstream(&all, &len), *f = fopen(p, "r");
    int replaced = 0;
    if (f) {
        while (fgets(buf, sizeof buf, f)) {
            if (!replaced && strncmp(buf, key, strlen(key)) == 0) {
                fprintf(mem, "%s\n", line);
                replaced = 1;
            } else
                fputs(buf, mem);
        }
        fclose(f);
    }
    if (!replaced)
        fprintf(mem, "%s\n", line);
    fclose(mem);
    if ((f = fopen(p, "w"))) {
        fwrite(all, 1, len, f);
        fclose(f);
    }
    free(all);
}

static inline void store_clear(const char *name)
{
    char p[1024];
    dev_path(p, sizeof p, name);
    FILE *f = fopen(p, "w");
    if (f)
        fclose(f);
}
