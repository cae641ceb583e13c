/* Stands in for the INI-file functions of kernel32 (WritePrivateProfileString, GetPrivateProfileString)
   used by the Welbezo driver and its transfer program: a file of "[section]" lines and "key=value" lines;
   '\' in a path is a separator, as on Windows. Mapped function by function, so any other kernel32 import
   stays unresolved as before. */
#include "devstub.h"
#include <unistd.h>

static void ini_path(char *buf, size_t n, const char *file)
{
    snprintf(buf, n, "%s", file);
    for (char *p = buf; *p; p++)
        if (*p == '\\')
            *p = '/';
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    char p[1024], line[1024], head[256];
    ini_path(p, sizeof p, file);
    snprintf(head, sizeof head, "[%s]", section);
    size_t klen = strlen(key);
    char *all = NULL;
    size_t len = 0;
    FILE *out = open_memstream(&all, &len), *in = fopen(p, "r");
    int in_section = 0, done = 0;
    if (in) {
        while (fgets(line, sizeof line, in)) {
            line[strcspn(line, "\r\n")] = 0;
            if (line[0] == '[') {
                if (in_section && !done) {
                    fprintf(out, "%s=%s\n", key, value);
                    done = 1;
                }
                in_section = strcmp(line, head) == 0;
            } else if (in_section && !done && strncmp(line, key, klen) == 0 && line[klen] == '=') {
                fprintf(out, "%s=%s\n", key, value);
                done = 1;
                continue;
            }
            fprintf(out, "%s\n", line);
        }
        fclose(in);
    }
    if (!done)
        fprintf(out, in_section ? "%s=%s\n" : "%3$s\n%1$s=%2$s\n", key, value, head);
    fclose(out);
    /* Written aside and renamed over the file, so a reader in another process never sees it half written. */
    char tmp[1100];
    snprintf(tmp, sizeof tmp, "%s.%d", p, (int)getpid());
    FILE *f = fopen(tmp, "w");
    if (f) {
        fwrite(all, 1, len, f);
        fclose(f);
        rename(tmp, p);
    }
    free(all);
    return f != NULL;
}

long GetPrivateProfileString(const char *section, const char *key, const char *def, char *out, int size,
                             const char *file)
{
    char p[1024], line[1024], head[256];
    const char *value = def ? def : "";
    ini_path(p, sizeof p, file);
    snprintf(head, sizeof head, "[%s]", section);
    size_t klen = strlen(key);
    FILE *in = fopen(p, "r");
    int in_section = 0;
    while (in && fgets(line, sizeof line, in)) {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '[')
            in_section = strcmp(line, head) == 0;
        else if (in_section && strncmp(line, key, klen) == 0 && line[klen] == '=') {
            value = line + klen + 1;
            break;
        }
    }
    snprintf(out, size, "%s", value);
    if (in)
        fclose(in);
    return (long)strlen(out);
}
