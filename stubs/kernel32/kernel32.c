/*
 * Stand-in for the Windows kernel32 functions that the project calls through P/Invoke, so the
 * programs run under Mono on Linux: the INI profile functions (connection.ini) and the library
 * loader (LoadLibrary / GetProcAddress / FreeLibrary on dlopen / dlsym / dlclose).
 * Built with gcc into libkernel32.so and placed beside the assemblies that load it.
 */
#include <ctype.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* ---- INI profile ---- */

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
    return s;
}

/* Copies src into a buffer of size chars as Windows does: truncated, always terminated. */
static int copy_out(char *buf, int size, const char *src)
{
    int n;
    if (buf == NULL || size <= 0) return 0;
    n = (int)strlen(src);
    if (n > size - 1) n = size - 1;
    memcpy(buf, src, n);
    buf[n] = '\0';
    return n;
}

/* Parses a line: returns 1 for "[section]", 2 for "key=value", 0 otherwise. */
static int parse_line(char *line, char **name, char **value)
{
    char *s = trim(line), *p;
    if (*s == '[') {
        p = strchr(s, ']');
        if (!p) return 0;
        *p = '\0';
        *name = trim(s + 1);
        return 1;
    }
    if (*s == ';' || *s == '#' || (p = strchr(s, '=')) == NULL) return 0;
    *p = '\0';
    *name = trim(s);
    *value = trim(p + 1);
    return 2;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buf, int size, const char *path)
{
    char line[4096], *name, *value;
    int in_section = 0, n;
    FILE *f = path ? fopen(path, "r") : NULL;
    if (f && section && key) {
        while (fgets(line, sizeof line, f)) {
            int kind = parse_line(line, &name, &value);
            if (kind == 1)
                in_section = strcasecmp(name, section) == 0;
            else if (kind == 2 && in_section && strcasecmp(name, key) == 0) {
                n = (int)strlen(value);
                if (n >= 2 && (value[0] == '"' || value[0] == '\'') && value[n - 1] == value[0]) {
                    value[n - 1] = '\0';
                    value++;
                }
                fclose(f);
                return copy_out(buf, size, value);
            }
        }
    }
    if (f) fclose(f);
    {
        char d[4096];
        snprintf(d, sizeof d, "%s", def ? def : "");
        return copy_out(buf, size, trim(d));
    }
}

int GetPrivateProfileStringA(const char *section, const char *key, const char *def, char *buf, int size, const char *path)
{
    return GetPrivateProfileString(section, key, def, buf, size, path);
}

/* Writes key=val into section (a NULL key drops the section, a NULL val drops the key). */
int64_t WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char line[4096], copy[4096], *name, *value, *out = NULL;
    size_t len = 0;
    int in_section = 0, written = 0;
    FILE *f, *mem;
    if (!section || !path) return 0;
    mem = open_memstream(&out, &len);
    if ((f = fopen(path, "r")) != NULL) {
        while (fgets(line, sizeof line, f)) {
            int kind;
            strcpy(copy, line);
            kind = parse_line(copy, &name, &value);
            if (kind == 1) {
                if (in_section && !written && key && val) {
                    fprintf(mem, "%s=%s\n", key, val);
                    written = 1;
                }
                in_section = strcasecmp(name, section) == 0;
            }
            if (in_section && !key) continue;
            if (kind == 2 && in_section && strcasecmp(name, key) == 0) {
                if (val && !written) fprintf(mem, "%s=%s\n", key, val);
                written = 1;
                continue;
            }
            fputs(line, mem);
            if (line[strlen(line) - 1] != '\n') fputc('\n', mem);
        }
        fclose(f);
    }
    if (key && val && !written) {
        if (!in_section) fprintf(mem, "[%s]\n", section);
        fprintf(mem, "%s=%s\n", key, val);
    }
    fclose(mem);
    if ((f = fopen(path, "w")) == NULL) {
        free(out);
        return 0;
    }
    fwrite(out, 1, len, f);
    fclose(f);
    free(out);
    return 1;
}

int64_t WritePrivateProfileStringA(const char *section, const char *key, const char *val, const char *path)
{
    return WritePrivateProfileString(section, key, val, path);
}

/* ---- library loader ---- */

void *LoadLibrary(const char *path)
{
    return dlopen(path, RTLD_NOW | RTLD_LOCAL);
}

void *LoadLibraryA(const char *path)
{
    return LoadLibrary(path);
}

void *LoadLibraryEx(const char *path, void *reserved, uint32_t flags)
{
    (void)reserved;
    (void)flags;
    return LoadLibrary(path);
}

void *LoadLibraryExA(const char *path, void *reserved, uint32_t flags)
{
    return LoadLibraryEx(path, reserved, flags);
}

void *GetProcAddress(void *module, const char *name)
{
    return module ? dlsym(module, name) : NULL;
}

int FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}
