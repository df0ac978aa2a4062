/* Stand-in for Windows kernel32.dll: the two ini-file calls FormConfig imports
 * (GetPrivateProfileString, WritePrivateProfileString), working on real ini files.
 * Build: gcc -shared -fPIC -o libkernel32.so stubs/kernel32.c  (put it beside BriveTor.exe)
 * "[section]" headers, "key=value" lines, section/key matched case-insensitively,
 * backslashes in the path read as '/'. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static void fix_path(const char *in, char *out, size_t n)
{
    size_t i;
    for (i = 0; in[i] && i + 1 < n; i++)
        out[i] = in[i] == '\\' ? '/' : in[i];
    out[i] = 0;
}

/* Whole file as a NUL-terminated buffer (NULL if it cannot be read). */
static char *load(const char *path, size_t *len)
{
    FILE *f = fopen(path, "rb");
    char *buf;
    long n;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(n + 1);
    if (buf) { n = (long)fread(buf, 1, n, f); buf[n] = 0; *len = (size_t)n; }
    fclose(f);
    return buf;
}

/* Trimmed [*s, *e) of p..end. */
static void trim(const char *p, const char *end, const char **s, const char **e)
{
    while (p < end && isspace((unsigned char)*p)) p++;
    while (end > p && isspace((unsigned char)end[-1])) end--;
    *s = p; *e = end;
}

static int same(const char *s, const char *e, const char *name)
{
    size_t n = strlen(name);
    return (size_t)(e - s) == n && strncasecmp(s, name, n) == 0;
}

/* Classifies the line [p, end): 1 = "[name]" header, 2 = "name=value", 0 = other.
 * Sets name/value ranges (trimmed). */
static int parse_line(const char *p, const char *end, const char **ns, const char **ne,
                      const char **vs, const char **ve)
{
    const char *s, *e, *eq;
    trim(p, end, &s, &e);
    if (s < e && *s == '[') {
        const char *c = memchr(s, ']', e - s);
        trim(s + 1, c ? c : e, ns, ne);
        return 1;
    }
    if (s == e || *s == ';' || *s == '#') return 0;
    eq = memchr(s, '=', e - s);
    if (!eq) return 0;
    trim(s, eq, ns, ne);
    trim(eq + 1, e, vs, ve);
    return 2;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *retVal, int size, const char *filePath)
{
    char path[4096];
    size_t len = 0, n;
    char *buf = NULL, *p, *end;
    const char *res = def ? def : "", *res_end = res + strlen(res);
    const char *ns, *ne, *vs, *ve;
    int in_sec = 0;

    if (!retVal || size <= 0) return 0;
    if (section && key && filePath) {
        fix_path(filePath, path, sizeof path);
        buf = load(path, &len);
    }
    for (p = buf; p && *p; p = *end ? end + 1 : end) {
        int t;
        end = strchr(p, '\n');
        if (!end) end = p + strlen(p);
        t = parse_line(p, end, &ns, &ne, &vs, &ve);
        if (t == 1) in_sec = same(ns, ne, section);
        else if (t == 2 && in_sec && same(ns, ne, key)) { res = vs; res_end = ve; break; }
    }
    n = (size_t)(res_end - res);
    if (n > (size_t)size - 1) n = (size_t)size - 1;
    memcpy(retVal, res, n);
    retVal[n] = 0;
    free(buf);
    return (int)n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *filePath)
{
    char path[4096];
    size_t len = 0, o = 0, ins = 0;
    char *buf, *out, *p, *end;
    const char *ns, *ne, *vs, *ve, *nl;
    char line[8192];
    int in_sec = 0, done = 0, ll;
    FILE *f;

    if (!section || !key || !val || !filePath) return 0;
    fix_path(filePath, path, sizeof path);
    buf = load(path, &len);
    if (!buf) { buf = calloc(1, 1); len = 0; }
    nl = strstr(buf, "\r\n") ? "\r\n" : "\n";
    ll = snprintf(line, sizeof line, "%s=%s%s", key, val, nl);
    if (ll < 0 || ll >= (int)sizeof line) { free(buf); return 0; }
    out = malloc(len + ll + strlen(section) + 16);
    if (!out) { free(buf); return 0; }

    for (p = buf; *p; p = *end ? end + 1 : end) {
        int t;
        size_t l;
        end = strchr(p, '\n');
        if (!end) end = p + strlen(p);
        l = (size_t)(end - p) + (*end ? 1 : 0);
        t = parse_line(p, end, &ns, &ne, &vs, &ve);
        if (t == 1) {
            if (in_sec && !done) {  /* leaving our section: add the key after its last entry */
                memmove(out + ins + ll, out + ins, o - ins);
                memcpy(out + ins, line, ll);
                o += ll; done = 1;
            }
            in_sec = !done && same(ns, ne, section);
        }
        if (t == 2 && in_sec && !done && same(ns, ne, key)) {
            memcpy(out + o, line, ll); o += ll; done = 1;
            continue;
        }
        memcpy(out + o, p, l); o += l;
        if (!*end && l && out[o - 1] != '\n') { strcpy(out + o, nl); o += strlen(nl); }
        trim(p, end, &vs, &ve);
        if (in_sec && vs < ve) ins = o;  /* end of the section's last non-blank line */
    }
    if (in_sec && !done) {
        memmove(out + ins + ll, out + ins, o - ins);
        memcpy(out + ins, line, ll);
        o += ll; done = 1;
    }
    if (!done) o += (size_t)sprintf(out + o, "[%s]%s%s", section, nl, line);

    f = fopen(path, "wb");
    if (!f) { free(buf); free(out); return 0; }
    done = fwrite(out, 1, o, f) == o;
    done &= fclose(f) == 0;
    free(buf); free(out);
    return done;
}
