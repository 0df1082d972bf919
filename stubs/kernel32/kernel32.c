/* Stand-in for the two Win32 kernel32 private-profile functions that Ini.cs calls through
 * [DllImport("kernel32")]: GetPrivateProfileString and WritePrivateProfileString over INI files
 * with [section] and key=value lines. Section and key names match regardless of case; a missing
 * file, section or key gives the default; writing creates the file, section or key, or replaces
 * the value. Mono marshals the strings as UTF-8 char*. Built as libkernel32.so. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Reads the whole file into memory; returns NULL if it does not exist. */
static char *slurp(const char *path)
{
    FILE *f = fopen(path, "rb");
    long n;
    char *buf;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(n + 1);
    n = (long)fread(buf, 1, n, f);
    buf[n] = 0;
    fclose(f);
    return buf;
}

/* Section name of a "[name]" line, or NULL when the line is no section header. */
static char *section_of(char *line)
{
    char *s = trim(line), *e;
    if (*s != '[' || !(e = strchr(s, ']'))) return NULL;
    *e = 0;
    return trim(s + 1);
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    char *text = slurp(path), *line, *save = NULL, *name, *eq;
    const char *found = def ? def : "";
    int in = 0;
    if (text)
        for (line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save)) {
            if ((name = section_of(line))) { in = strcasecmp(name, section) == 0; continue; }
            if (!in || !(eq = strchr(line, '='))) continue;
            *eq = 0;
            if (strcasecmp(trim(line), key) == 0) { found = trim(eq + 1); break; }
        }
    if (size > 0) {
        strncpy(ret, found, size - 1);
        ret[size - 1] = 0;
    }
    free(text);
    return size > 0 ? (int)strlen(ret) : 0;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char *text = slurp(path), *p, *next, *name, *eq, *copy;
    FILE *f;
    int in = 0, done = 0, seen = 0;
    size_t len;
    if (!text) text = calloc(1, 1);
    if (!(f = fopen(path, "wb"))) { free(text); return 0; }
    for (p = text; *p; p = next) {
        next = p + strcspn(p, "\n");
        if (*next) next++;
        len = next - p;
        copy = strndup(p, len);
        name = section_of(copy);
        if (name) {
            if (in && !done) { fprintf(f, "%s=%s\n", key, val); done = 1; }
            in = strcasecmp(name, section) == 0;
            seen |= in;
        } else if (in && !done && (eq = strchr(copy, '='))) {
            *eq = 0;
            if (strcasecmp(trim(copy), key) == 0) {
                fprintf(f, "%s=%s\n", key, val);
                done = 1;
                free(copy);
                continue;
            }
        }
        fwrite(p, 1, len, f);
        if (len && p[len - 1] != '\n') fputc('\n', f);
        free(copy);
    }
    if (!done) {
        if (!seen) fprintf(f, "[%s]\n", section);
        fprintf(f, "%s=%s\n", key, val);
    }
    fclose(f);
    free(text);
    return 1;
}
