/* Stand-in for Windows' kernel32.dll: the private-profile (INI file) calls that Going9Command's
 * Ini.IniFile makes. Built as libkernel32.so beside the program, where Mono's DllImport("kernel32")
 * finds it. Sections and keys match without regard to case; paths may use backslashes. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

static char *read_all(const char *path, long *len)
{
    char *p = unix_path(path), *data = NULL;
    FILE *f = fopen(p, "rb");
    free(p);
    *len = 0;
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    *len = ftell(f);
    fseek(f, 0, SEEK_SET);
    data = malloc(*len + 1);
    *len = (long)fread(data, 1, *len, f);
    data[*len] = 0;
    fclose(f);
    return data;
}

/* Trims the span [*s, *e) of blanks at both ends. */
static void trim(const char **s, const char **e)
{
    while (*s < *e && isspace((unsigned char)**s))
        (*s)++;
    while (*e > *s && isspace((unsigned char)(*e)[-1]))
        (*e)--;
}

static int same(const char *s, const char *e, const char *name)
{
    return (size_t)(e - s) == strlen(name) && strncasecmp(s, name, e - s) == 0;
}

/* Finds the section and the key in data. Sets *sec_end to where the section's last non-blank line
 * ends (or -1 when the section is absent); returns the start of the key's line and sets its end
 * and value span, or returns -1 when the key is absent. */
static long find(const char *data, long len, const char *section, const char *key,
                 long *sec_end, long *line_end, const char **val, const char **val_end)
{
    long pos = 0;
    int in_section = 0;
    *sec_end = -1;
    while (pos < len) {
        long start = pos, end;
        const char *s, *e;
        while (pos < len && data[pos] != '\n')
            pos++;
        end = pos;
        if (pos < len)
            pos++;
        s = data + start;
        e = data + end;
        trim(&s, &e);
        if (s < e && *s == '[') {
            const char *n = s + 1, *ne = memchr(n, ']', e - n);
            if (!ne)
                ne = e;
            trim(&n, &ne);
            in_section = same(n, ne, section);
            if (in_section)
                *sec_end = end;
        } else if (in_section && s < e) {
            const char *eq = memchr(s, '=', e - s);
            *sec_end = end;
            if (eq) {
                const char *k = s, *ke = eq;
                trim(&k, &ke);
                if (same(k, ke, key)) {
                    *val = eq + 1;
                    *val_end = e;
                    trim(val, val_end);
                    *line_end = end;
                    return start;
                }
            }
        }
    }
    return -1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    long len, sec_end, line_end;
    const char *val = def ? def : "", *val_end = val + strlen(val);
    char *data = read_all(path, &len);
    size_t n;
    if (size <= 0)
        return 0;
    if (data && section && key)
        find(data, len, section, key, &sec_end, &line_end, &val, &val_end);
    n = (size_t)(val_end - val);
    if (n > (size_t)size - 1) {
        n = (size_t)size - 1;
        while (n > 0 && ((unsigned char)val[n] & 0xC0) == 0x80)
            n--;
    }
    memcpy(ret, val, n);
    ret[n] = 0;
    free(data);
    return (int)n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value,
                               const char *path)
{
    long len, sec_end, line_end, at;
    const char *val, *val_end;
    char *data = read_all(path, &len), *p;
    FILE *f;
    if (!section || !key || !value) {
        free(data);
        return 0;
    }
    if (!data)
        data = calloc(1, 1);
    p = unix_path(path);
    f = fopen(p, "wb");
    free(p);
    if (!f) {
        free(data);
        return 0;
    }
    at = find(data, len, section, key, &sec_end, &line_end, &val, &val_end);
    if (at >= 0) {
        /* The key's line is written anew, the rest of the file as it was. */
        fwrite(data, 1, at, f);
        fprintf(f, "%s=%s", key, value);
        if (line_end > 0 && data[line_end - 1] == '\r')
            fputc('\r', f);
        fwrite(data + line_end, 1, len - line_end, f);
    } else if (sec_end >= 0) {
        /* A missing key goes after the section's last line. */
        int cr = sec_end > 0 && data[sec_end - 1] == '\r';
        fwrite(data, 1, sec_end - cr, f);
        fprintf(f, "\r\n%s=%s", key, value);
        fwrite(data + sec_end - cr, 1, len - sec_end + cr, f);
    } else {
        /* A missing section is appended with the key. */
        fwrite(data, 1, len, f);
        if (len > 0 && data[len - 1] != '\n')
            fputs("\r\n", f);
        fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, value);
    }
    fclose(f);
    free(data);
    return 1;
}
