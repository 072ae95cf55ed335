/*
 * Stand-in for the Windows Installer library (msi.dll), which these machines lack.
 * Mono loads it as libmsi.so for [DllImport("msi.dll")]: functions with string arguments are
 * exported as ...A (CharSet.Auto, UTF-8 on Mono) and ...W (CharSet.Unicode, UTF-16), the others
 * under their plain names, as msi.dll does.
 *
 * Store (shared with the msiexec stand-in, stubs/msiexec/msiexec.exe): an installed product is
 * the key HKLM\Software\Microsoft\Windows\CurrentVersion\Uninstall\{product code} of Mono's file
 * registry, i.e. $MONO_REGISTRY_PATH/LocalMachine/software/microsoft/windows/currentversion/
 * uninstall/{code in lower case}/values.xml, holding DisplayName, DisplayVersion, Publisher,
 * InstallLocation, InstallSource, InstallDate, UpgradeCode, PackageCode, LocalPackage; the
 * package file is cached beside it (package.msi) so its properties and tables stay readable.
 *
 * Package file: plain text instead of the OLE database of a real .msi:
 *   ; comment
 *   [Summary]            Name=Value lines (PackageCode is summary property 9)
 *   [Property]           Name=Value lines (ProductCode, UpgradeCode, ProductName, ProductVersion,
 *                        Manufacturer, INSTALLDIR, ... ; values may name other properties as [NAME])
 *   [<Table>]            first line the tab-separated column names, then one row per line
 *   [File]               column File: paths relative to INSTALLDIR created on install, removed
 *                        on uninstall (the only files the stand-in writes besides its store);
 *                        one that the Configuration table names is written as a product
 *                        configuration (<item><name>ProductName ProductVersion</name></item>),
 *                        the others hold "ProductName ProductVersion"
 *   [Upgrade]            columns UpgradeCode, VersionMin, VersionMax: a major upgrade; installing
 *                        first removes the installed products of that upgrade code whose version
 *                        is at least VersionMin and below VersionMax (an empty bound is open)
 * Queries: SELECT col[,col] FROM table [WHERE col = ?|'text'] [ORDER BY col].
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <stdint.h>
#include <time.h>
#include <dirent.h>
#include <unistd.h>
#include <sys/stat.h>

typedef uint16_t wchar16;
typedef int (*ui_handler_t)(void *context, unsigned int messageType, const char *message);

enum {
    ERROR_SUCCESS = 0, ERROR_FILE_NOT_FOUND = 2, ERROR_INVALID_HANDLE = 6, ERROR_NOT_ENOUGH_MEMORY = 8, ERROR_INVALID_PARAMETER = 87,
    ERROR_OPEN_FAILED = 110, ERROR_MORE_DATA = 234, ERROR_NO_MORE_ITEMS = 259,
    ERROR_INSTALL_USEREXIT = 1602, ERROR_INSTALL_FAILURE = 1603, ERROR_UNKNOWN_PRODUCT = 1605,
    ERROR_UNKNOWN_PROPERTY = 1608, ERROR_INSTALL_SOURCE_ABSENT = 1612, ERROR_BAD_QUERY_SYNTAX = 1615,
    ERROR_INSTALL_PACKAGE_OPEN_FAILED = 1619, ERROR_FUNCTION_NOT_CALLED = 1626
};

/* ---------- strings ---------- */

static char *sdup(const char *s) { return strdup(s ? s : ""); }

static char *w2u(const wchar16 *w)
{
    if (!w) return NULL;
    size_t n = 0; while (w[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) { c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00); }
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | (c >> 6); *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | (c >> 12); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | (c >> 18); *p++ = 0x80 | ((c >> 12) & 0x3F); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

/* UTF-8 to UTF-16 into a caller buffer of *len characters (msi.dll convention: on return *len is the
   length without the terminator; a buffer too small gives ERROR_MORE_DATA). */
static int u2w_out(const char *s, wchar16 *buf, int *len)
{
    wchar16 tmp[8192]; int n = 0;
    const unsigned char *p = (const unsigned char *)(s ? s : "");
    while (*p && n < 8190) {
        uint32_t c = *p++;
        if (c >= 0xF0) { c = ((c & 7) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F); p += 3; }
        else if (c >= 0xE0) { c = ((c & 0xF) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0) { c = ((c & 0x1F) << 6) | (p[0] & 0x3F); p += 1; }
        if (c >= 0x10000) { c -= 0x10000; tmp[n++] = 0xD800 + (c >> 10); tmp[n++] = 0xDC00 + (c & 0x3FF); }
        else tmp[n++] = c;
    }
    int room = len ? *len : 0;
    if (len) *len = n;
    if (!buf || room <= n) {
        if (buf && room > 0) { memcpy(buf, tmp, (room - 1) * sizeof(wchar16)); buf[room - 1] = 0; }
        return ERROR_MORE_DATA;
    }
    memcpy(buf, tmp, n * sizeof(wchar16));
    buf[n] = 0;
    return ERROR_SUCCESS;
}

static void lower(char *s) { for (; *s; s++) *s = tolower((unsigned char)*s); }

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* ---------- package file ---------- */

typedef struct { char *name; int ncols; char **cols; int nrows; char ***rows; } table_t;
typedef struct { char *path; int ntables; table_t *tables; } pkg_t;

static table_t *find_table(pkg_t *p, const char *name)
{
    for (int i = 0; i < p->ntables; i++) if (!strcasecmp(p->tables[i].name, name)) return &p->tables[i];
    return NULL;
}

static int split_tabs(char *line, char ***out)
{
    int n = 1; for (char *c = line; *c; c++) if (*c == '\t') n++;
    char **f = malloc(n * sizeof(char *)); int i = 0;
    for (char *tok = line;; ) { char *t = strchr(tok, '\t'); if (t) *t = 0; f[i++] = sdup(trim(tok)); if (!t) break; tok = t + 1; }
    *out = f; return n;
}

static void add_row(table_t *t, char **fields)
{
    t->rows = realloc(t->rows, (t->nrows + 1) * sizeof(char **));
    t->rows[t->nrows++] = fields;
}

static void free_pkg(pkg_t *p)
{
    if (!p) return;
    for (int i = 0; i < p->ntables; i++) {
        table_t *t = &p->tables[i];
        for (int r = 0; r < t->nrows; r++) { for (int c = 0; c < t->ncols; c++) free(t->rows[r][c]); free(t->rows[r]); }
        for (int c = 0; c < t->ncols; c++) free(t->cols[c]);
        free(t->rows); free(t->cols); free(t->name);
    }
    free(p->tables); free(p->path); free(p);
}

static pkg_t *load_pkg(const char *path)
{
    FILE *f = path && *path ? fopen(path, "r") : NULL;
    if (!f) return NULL;
    pkg_t *p = calloc(1, sizeof(pkg_t));
    p->path = sdup(path);
    char line[8192]; table_t *cur = NULL; int keyvalue = 0;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        char *s = trim(line);
        if (!*s || *s == ';') continue;
        if (*s == '[' && s[strlen(s) - 1] == ']') {
            s[strlen(s) - 1] = 0;
            p->tables = realloc(p->tables, (p->ntables + 1) * sizeof(table_t));
            cur = &p->tables[p->ntables++];
            memset(cur, 0, sizeof *cur);
            cur->name = sdup(s + 1);
            keyvalue = !strcasecmp(cur->name, "Property") || !strcasecmp(cur->name, "Summary");
            if (keyvalue) { cur->ncols = 2; cur->cols = malloc(2 * sizeof(char *)); cur->cols[0] = sdup(cur->name); cur->cols[1] = sdup("Value"); }
            continue;
        }
        if (!cur) continue;
        if (keyvalue) {
            char *eq = strchr(s, '=');
            if (!eq) continue;
            *eq = 0;
            char **row = malloc(2 * sizeof(char *)); row[0] = sdup(trim(s)); row[1] = sdup(eq + 1);
            add_row(cur, row);
        } else if (!cur->ncols) {
            cur->ncols = split_tabs(s, &cur->cols);
        } else {
            char **fields; int n = split_tabs(s, &fields);
            fields = realloc(fields, (n > cur->ncols ? n : cur->ncols) * sizeof(char *));
            for (int i = n; i < cur->ncols; i++) fields[i] = sdup("");
            for (int i = cur->ncols; i < n; i++) free(fields[i]);
            add_row(cur, fields);
        }
    }
    fclose(f);
    return p;
}

static const char *pkg_value(pkg_t *p, const char *table, const char *name)
{
    table_t *t = find_table(p, table);
    if (t) for (int r = 0; r < t->nrows; r++) if (!strcasecmp(t->rows[r][0], name)) return t->rows[r][1];
    return NULL;
}

/* ---------- properties of a session ---------- */

typedef struct { int n; char **names; char **values; } props_t;

static const char *prop_get(props_t *pr, const char *name)
{
    for (int i = 0; i < pr->n; i++) if (!strcmp(pr->names[i], name)) return pr->values[i];
    return NULL;
}

static void prop_set(props_t *pr, const char *name, const char *value)
{
    for (int i = 0; i < pr->n; i++) if (!strcmp(pr->names[i], name)) { free(pr->values[i]); pr->values[i] = sdup(value); return; }
    pr->names = realloc(pr->names, (pr->n + 1) * sizeof(char *));
    pr->values = realloc(pr->values, (pr->n + 1) * sizeof(char *));
    pr->names[pr->n] = sdup(name); pr->values[pr->n++] = sdup(value);
}

static void props_free(props_t *pr)
{
    for (int i = 0; i < pr->n; i++) { free(pr->names[i]); free(pr->values[i]); }
    free(pr->names); free(pr->values); memset(pr, 0, sizeof *pr);
}

static void props_from_pkg(props_t *pr, pkg_t *p)
{
    table_t *t = find_table(p, "Property");
    if (t) for (int r = 0; r < t->nrows; r++) prop_set(pr, t->rows[r][0], t->rows[r][1]);
}

/* Command line: NAME=value or NAME="value with ""quotes""" */
static void props_from_cmdline(props_t *pr, const char *cmd)
{
    const char *p = cmd ? cmd : "";
    while (*p) {
        while (isspace((unsigned char)*p)) p++;
        const char *n = p;
        while (*p && *p != '=' && !isspace((unsigned char)*p)) p++;
        if (*p != '=') { while (*p && !isspace((unsigned char)*p)) p++; continue; }
        char name[256]; snprintf(name, sizeof name, "%.*s", (int)(p - n), n);
        p++;
        char value[4096]; int v = 0;
        if (*p == '"') {
            for (p++; *p; p++) {
                if (*p == '"') { if (p[1] == '"') { p++; } else { p++; break; } }
                if (v < 4095) value[v++] = *p;
            }
        } else while (*p && !isspace((unsigned char)*p)) { if (v < 4095) value[v++] = *p; p++; }
        value[v] = 0;
        prop_set(pr, name, value);
    }
}

/* Formatted text: [NAME] is replaced by the property's value. */
static char *format(props_t *pr, const char *s)
{
    char out[8192]; int o = 0;
    for (const char *p = s ? s : ""; *p && o < 8000; ) {
        const char *e = *p == '[' ? strchr(p, ']') : NULL;
        if (e) {
            char name[256]; snprintf(name, sizeof name, "%.*s", (int)(e - p - 1), p + 1);
            const char *v = prop_get(pr, name);
            if (v) { int l = strlen(v); if (o + l > 8000) l = 8000 - o; memcpy(out + o, v, l); o += l; }
            p = e + 1;
        } else out[o++] = *p++;
    }
    out[o] = 0;
    return sdup(out);
}

/* ---------- store ---------- */

static void store_dir(char *out, size_t size, const char *code)
{
    const char *root = getenv("MONO_REGISTRY_PATH");
    char c[128]; snprintf(c, sizeof c, "%s", code ? code : ""); lower(c);
    snprintf(out, size, "%s/LocalMachine/software/microsoft/windows/currentversion/uninstall%s%s",
             root && *root ? root : "/etc/mono/registry", *c ? "/" : "", c);
}

static void mkdirs(const char *path)
{
    char tmp[4096]; snprintf(tmp, sizeof tmp, "%s", path);
    for (char *p = tmp + 1; *p; p++) if (*p == '/') { *p = 0; mkdir(tmp, 0755); *p = '/'; }
    mkdir(tmp, 0755);
}

static void xml_escape(FILE *f, const char *s)
{
    for (; *s; s++) switch (*s) {
        case '&': fputs("&amp;", f); break; case '<': fputs("&lt;", f); break;
        case '>': fputs("&gt;", f); break; case '"': fputs("&quot;", f); break;
        default: fputc(*s, f);
    }
}

/* Reads one string value of the product's key; NULL when the product or value is missing. */
static char *store_value(const char *code, const char *name)
{
    char path[4096]; store_dir(path, sizeof path - 12, code); strcat(path, "/values.xml");
    FILE *f = fopen(path, "r");
    if (!f) return NULL;
    static char text[65536]; size_t n = fread(text, 1, sizeof text - 1, f); text[n] = 0; fclose(f);
    char key[300]; snprintf(key, sizeof key, "name=\"%s\"", name);
    char *p = strstr(text, key);
    if (!p || !(p = strchr(p, '>'))) return NULL;
    char *e = strstr(++p, "</value>");
    if (!e) return NULL;
    char *out = malloc(e - p + 1), *o = out;
    while (p < e) {
        if (*p == '&') {
            if (!strncmp(p, "&amp;", 5)) { *o++ = '&'; p += 5; continue; }
            if (!strncmp(p, "&lt;", 4)) { *o++ = '<'; p += 4; continue; }
            if (!strncmp(p, "&gt;", 4)) { *o++ = '>'; p += 4; continue; }
            if (!strncmp(p, "&quot;", 6)) { *o++ = '"'; p += 6; continue; }
            if (!strncmp(p, "&apos;", 6)) { *o++ = '\''; p += 6; continue; }
        }
        *o++ = *p++;
    }
    *o = 0;
    return out;
}

static int installed(const char *code)
{
    char path[4096]; struct stat st;
    store_dir(path, sizeof path, code);
    return code && *code && stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static void remove_tree(const char *path)
{
    DIR *d = opendir(path);
    if (d) {
        struct dirent *e;
        while ((e = readdir(d))) {
            if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, "..")) continue;
            char sub[4096]; snprintf(sub, sizeof sub, "%s/%s", path, e->d_name);
            remove_tree(sub);
        }
        closedir(d);
        rmdir(path);
    } else unlink(path);
}

/* ---------- process state: UI handler and log ---------- */

static ui_handler_t ui_handler; static unsigned int ui_filter; static void *ui_context;
static int internal_ui = 1;
static char log_path[4096]; static int log_append;

static void logf_(const char *fmt, const char *a, const char *b)
{
    if (!*log_path) return;
    FILE *f = fopen(log_path, "a");
    if (!f) return;
    time_t t = time(NULL); char ts[32]; strftime(ts, sizeof ts, "%H:%M:%S", localtime(&t));
    fprintf(f, "MSI (s) [%s]: ", ts); fprintf(f, fmt, a ? a : "", b ? b : ""); fputc('\n', f);
    fclose(f);
}

/* Sends a message to the external UI handler when its filter takes that type; IDCANCEL (2)
   from the handler cancels. */
static int ui(unsigned int type, const char *message)
{
    if (ui_handler && (ui_filter & (1u << (type >> 24))))
        return ui_handler(ui_context, type, message);
    return 0;
}

/* ---------- install, repair, uninstall ---------- */

static char *file_path(const char *dir, const char *rel)
{
    char *p = malloc(strlen(dir) + strlen(rel) + 2);
    sprintf(p, "%s%s%s", dir, (*dir && dir[strlen(dir) - 1] != '/' && dir[strlen(dir) - 1] != '\\') ? "/" : "", rel);
    for (char *c = p; *c; c++) if (*c == '\\') *c = '/';
    return p;
}

static int copy_file(const char *from, const char *to)
{
    if (!strcmp(from, to)) return 0;
    FILE *in = fopen(from, "rb"), *out = in ? fopen(to, "wb") : NULL;
    char buf[8192]; size_t n;
    if (in && out) while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
    if (in) fclose(in);
    if (out) fclose(out);
    return in && out ? 0 : -1;
}

/* Whether the file is one of the package's product configurations: a cell of its Configuration table. */
static int config_file(pkg_t *p, const char *rel)
{
    table_t *t = find_table(p, "Configuration");
    for (int r = 0; t && r < t->nrows; r++)
        for (int c = 0; c < t->ncols; c++) if (!strcasecmp(t->rows[r][c], rel)) return 1;
    return 0;
}

/* Writes the files the package lists and its registration; used by install and repair. */
static int apply(pkg_t *p, props_t *pr, const char *code)
{
    table_t *files = find_table(p, "File");
    char *installdir = format(pr, prop_get(pr, "INSTALLDIR") ? prop_get(pr, "INSTALLDIR") : prop_get(pr, "TARGETDIR"));
    for (char *c = installdir; *c; c++) if (*c == '\\') *c = '/';
    int total = files ? files->nrows : 0;
    char msg[512];
    snprintf(msg, sizeof msg, "1: 0 2: %d 3: 0 4: 0 ", total + 1);
    if (ui(0x0A000000, msg) == 2) { free(installdir); return ERROR_INSTALL_USEREXIT; }
    ui(0x08000000, "Action: InstallFiles. Copying new files");
    for (int r = 0; r < total; r++) {
        if (installdir[0] != '/') break; /* no files without an absolute install folder */
        char *fp = file_path(installdir, files->rows[r][0]);
        char *slash = strrchr(fp, '/');
        if (slash) { *slash = 0; mkdirs(fp); *slash = '/'; }
        FILE *f = fopen(fp, "w");
        if (f) { fprintf(f, config_file(p, files->rows[r][0]) ? "<item><name>%s %s</name></item>\n" : "%s %s\n", prop_get(pr, "ProductName") ? prop_get(pr, "ProductName") : "", prop_get(pr, "ProductVersion") ? prop_get(pr, "ProductVersion") : ""); fclose(f); }
        logf_("Installed file %s%s", fp, "");
        free(fp);
        if (ui(0x0A000000, "1: 2 2: 1 3: 0 ") == 2) { free(installdir); return ERROR_INSTALL_USEREXIT; }
    }

    char dir[4096], cached[4200]; store_dir(dir, sizeof dir, code); mkdirs(dir);
    snprintf(cached, sizeof cached, "%s/package.msi", dir);
    copy_file(p->path, cached);
    char source[4096]; snprintf(source, sizeof source, "%s", p->path);
    char *slash = strrchr(source, '/'); if (slash) slash[1] = 0; else strcpy(source, "./");
    char date[16]; time_t t = time(NULL); strftime(date, sizeof date, "%Y%m%d", localtime(&t));
    const char *names[] = { "DisplayName", "DisplayVersion", "Publisher", "InstallLocation", "InstallSource",
                            "InstallDate", "UpgradeCode", "PackageCode", "LocalPackage" };
    const char *values[] = { prop_get(pr, "ProductName"), prop_get(pr, "ProductVersion"), prop_get(pr, "Manufacturer"),
                             installdir, source, date, prop_get(pr, "UpgradeCode"),
                             pkg_value(p, "Summary", "PackageCode"), cached };
    char vpath[4300]; snprintf(vpath, sizeof vpath, "%s/values.xml", dir);
    FILE *f = fopen(vpath, "w");
    if (!f) { free(installdir); return ERROR_INSTALL_FAILURE; }
    fputs("<values>\n", f);
    for (int i = 0; i < 9; i++) {
        fprintf(f, "<value name=\"%s\"\ntype=\"string\">", names[i]);
        xml_escape(f, values[i] ? values[i] : "");
        fputs("</value>\n", f);
    }
    fputs("<value name=\"WindowsInstaller\"\ntype=\"int\">1</value>\n</values>\n", f);
    fclose(f);
    ui(0x0A000000, "1: 2 2: 1 3: 0 ");
    free(installdir);
    return ERROR_SUCCESS;
}

static int uninstall(const char *code)
{
    char *cached = store_value(code, "LocalPackage");
    char *location = store_value(code, "InstallLocation");
    pkg_t *p = cached ? load_pkg(cached) : NULL;
    table_t *files = p ? find_table(p, "File") : NULL;
    ui(0x0A000000, "1: 0 2: 1 3: 0 4: 0 ");
    ui(0x08000000, "Action: RemoveFiles. Removing files");
    if (files && location && *location) {
        for (int r = 0; r < files->nrows; r++) {
            char *fp = file_path(location, files->rows[r][0]);
            unlink(fp);
            /* empty folders the package made go too, up to the install location */
            for (char *s = strrchr(fp, '/'); s && s > fp + strlen(location); s = strrchr(fp, '/')) { *s = 0; if (rmdir(fp)) break; }
            free(fp);
        }
        rmdir(location);
    }
    char dir[4096]; store_dir(dir, sizeof dir, code);
    remove_tree(dir);
    ui(0x0A000000, "1: 2 2: 1 3: 0 ");
    logf_("Product: %s -- Removal completed successfully.%s", code, "");
    free_pkg(p); free(cached); free(location);
    return ERROR_SUCCESS;
}

static int repair(const char *code, const char *cmdline)
{
    char *cached = store_value(code, "LocalPackage");
    pkg_t *p = cached ? load_pkg(cached) : NULL;
    free(cached);
    if (!p) { logf_("Product: %s -- the cached package is missing.%s", code, ""); return ERROR_INSTALL_SOURCE_ABSENT; }
    props_t pr = { 0 };
    props_from_pkg(&pr, p);
    char *location = store_value(code, "InstallLocation");
    if (location && *location) prop_set(&pr, "INSTALLDIR", location);
    free(location);
    props_from_cmdline(&pr, cmdline);
    int rc = apply(p, &pr, code);
    logf_("Product: %s -- Repair completed with status %s.", code, rc ? "error" : "success");
    props_free(&pr); free_pkg(p);
    return rc;
}

/* Compares dotted versions ("8.1.0" < "8.2.0"); an empty version is the lowest. */
static int version_cmp(const char *a, const char *b)
{
    while (*a || *b) {
        char *ea, *eb; long x = strtol(a, &ea, 10), y = strtol(b, &eb, 10);
        if (x != y) return x < y ? -1 : 1;
        if (ea == a && eb == b) break;
        a = *ea == '.' ? ea + 1 : ea; b = *eb == '.' ? eb + 1 : eb;
    }
    return 0;
}

/* FindRelatedProducts and RemoveExistingProducts of a major upgrade: the installed products that a
   row of the package's Upgrade table names are uninstalled before the package is installed. */
static void remove_existing_products(pkg_t *p, const char *code)
{
    table_t *t = find_table(p, "Upgrade");
    char dir[4096]; store_dir(dir, sizeof dir, NULL);
    for (int r = 0; t && t->ncols >= 3 && r < t->nrows; r++) {
        DIR *d = opendir(dir);
        struct dirent *e;
        while (d && (e = readdir(d))) {
            if (e->d_name[0] != '{' || !strcasecmp(e->d_name, code)) continue;
            char *uc = store_value(e->d_name, "UpgradeCode"), *version = store_value(e->d_name, "DisplayVersion");
            if (uc && version && !strcasecmp(uc, t->rows[r][0]) && version_cmp(version, t->rows[r][1]) >= 0
                && (!*t->rows[r][2] || version_cmp(version, t->rows[r][2]) < 0)) {
                logf_("Upgrade: removing the related product %s %s", e->d_name, version);
                uninstall(e->d_name);
            }
            free(uc); free(version);
        }
        if (d) closedir(d);
    }
}

static int install_product(const char *path, const char *cmdline)
{
    if (*log_path && !log_append) { FILE *f = fopen(log_path, "w"); if (f) fclose(f); }
    logf_("=== Logging started: %s %s ===", path, cmdline);
    pkg_t *p = load_pkg(path);
    if (!p) { logf_("Note: 1: 2203 2: %s 3: -2147287038 (package cannot be opened)%s", path, ""); logf_("MainEngineThread is returning 1619%s%s", "", ""); return ERROR_INSTALL_PACKAGE_OPEN_FAILED; }
    props_t pr = { 0 };
    props_from_pkg(&pr, p);
    props_from_cmdline(&pr, cmdline);
    char code[128]; snprintf(code, sizeof code, "%s", prop_get(&pr, "ProductCode") ? prop_get(&pr, "ProductCode") : "");
    int rc;
    const char *remove = prop_get(&pr, "REMOVE");
    if (remove && !strcasecmp(remove, "ALL"))
        rc = installed(code) ? uninstall(code) : ERROR_UNKNOWN_PRODUCT;
    else {
        remove_existing_products(p, code);
        rc = apply(p, &pr, code);
        logf_("Product: %s -- Installation completed with status %s.", prop_get(&pr, "ProductName"), rc ? "error" : "success");
    }
    logf_("MainEngineThread is returning %s%s", rc ? "an error" : "0", "");
    props_free(&pr); free_pkg(p);
    return rc;
}

/* ---------- handles ---------- */

enum { H_FREE, H_DB, H_VIEW, H_RECORD, H_SUMMARY, H_SESSION };
typedef struct {
    int type;
    pkg_t *pkg;                   /* DB, SUMMARY, SESSION */
    int ownpkg;
    props_t props;                /* SESSION */
    table_t *table;               /* VIEW */
    int ncols, cols[16], where, order, next;
    char *literal;
    int *order_rows, nmatch;
    int nfields; char **fields;   /* RECORD */
} handle_t;

#define MAXH 4096
static handle_t handles[MAXH];

static unsigned int new_handle(int type)
{
    for (unsigned int i = 1; i < MAXH; i++) if (handles[i].type == H_FREE) { memset(&handles[i], 0, sizeof(handle_t)); handles[i].type = type; return i; }
    return 0;
}

static handle_t *get(uintptr_t h, int type)
{
    return h > 0 && h < MAXH && handles[h].type == type ? &handles[h] : NULL;
}

unsigned int MsiCloseHandle(uintptr_t h)
{
    if (h == 0 || h >= MAXH || handles[h].type == H_FREE) return ERROR_INVALID_HANDLE;
    handle_t *x = &handles[h];
    if (x->ownpkg) free_pkg(x->pkg);
    props_free(&x->props);
    for (int i = 0; i < x->nfields; i++) free(x->fields[i]);
    free(x->fields); free(x->literal); free(x->order_rows);
    x->type = H_FREE;
    return ERROR_SUCCESS;
}

/* ---------- exports: installing ---------- */

unsigned int MsiInstallProductA(const char *path, const char *cmdline) { return install_product(path, cmdline); }
unsigned int MsiInstallProductW(const wchar16 *path, const wchar16 *cmdline)
{
    char *p = w2u(path), *c = w2u(cmdline);
    unsigned int rc = install_product(p, c);
    free(p); free(c);
    return rc;
}

static unsigned int configure(const char *code, int state, const char *cmdline)
{
    logf_("=== Configuring product %s %s ===", code, cmdline);
    if (!installed(code)) return ERROR_UNKNOWN_PRODUCT;
    props_t pr = { 0 }; props_from_cmdline(&pr, cmdline);
    const char *remove = prop_get(&pr, "REMOVE");
    int absent = state == 2 || (remove && !strcasecmp(remove, "ALL"));
    props_free(&pr);
    return absent ? uninstall(code) : repair(code, cmdline);
}

unsigned int MsiConfigureProductA(const char *code, int level, int state) { return configure(code, state, ""); }
unsigned int MsiConfigureProductExA(const char *code, int level, int state, const char *cmdline) { return configure(code, state, cmdline); }
unsigned int MsiReinstallProductA(const char *code, unsigned int mode)
{
    if (!installed(code)) return ERROR_UNKNOWN_PRODUCT;
    return repair(code, "REINSTALL=ALL");
}

uintptr_t MsiSetExternalUI(ui_handler_t handler, unsigned int filter, void *context)
{
    ui_handler_t previous = ui_handler;
    ui_handler = handler; ui_filter = filter; ui_context = context;
    return (uintptr_t)previous;
}

int MsiSetInternalUI(int level, void *window)
{
    int previous = internal_ui;
    if (level) internal_ui = level;
    return previous;
}

unsigned int MsiEnableLogA(unsigned int mode, const char *path, unsigned int attributes)
{
    snprintf(log_path, sizeof log_path, "%s", path && mode ? path : "");
    for (char *c = log_path; *c; c++) if (*c == '\\') *c = '/';
    log_append = attributes & 1;
    return ERROR_SUCCESS;
}

/* ---------- exports: installed products ---------- */

unsigned int MsiEnumRelatedProductsW(const wchar16 *upgradeCode, unsigned int reserved, unsigned int index, wchar16 *buf)
{
    char *wanted = w2u(upgradeCode);
    char dir[4096]; store_dir(dir, sizeof dir, NULL);
    DIR *d = opendir(dir);
    unsigned int found = 0, rc = ERROR_NO_MORE_ITEMS;
    struct dirent *e;
    while (d && (e = readdir(d))) {
        if (e->d_name[0] != '{') continue;
        char *uc = store_value(e->d_name, "UpgradeCode");
        int match = uc && wanted && !strcasecmp(uc, wanted);
        free(uc);
        if (match && found++ == index) {
            char code[300]; snprintf(code, sizeof code, "%s", e->d_name);
            for (char *c = code; *c; c++) *c = toupper((unsigned char)*c);
            int len = 39; u2w_out(code, buf, &len);
            rc = ERROR_SUCCESS; break;
        }
    }
    if (d) closedir(d);
    free(wanted);
    return rc;
}

unsigned int MsiGetProductInfoW(const wchar16 *product, const wchar16 *property, wchar16 *buf, int *len)
{
    char *code = w2u(product), *prop = w2u(property);
    static const char *map[][2] = { { "InstallLocation", "InstallLocation" }, { "VersionString", "DisplayVersion" },
        { "InstalledProductName", "DisplayName" }, { "ProductName", "DisplayName" }, { "Publisher", "Publisher" },
        { "LocalPackage", "LocalPackage" }, { "PackageCode", "PackageCode" }, { "InstallSource", "InstallSource" },
        { "InstallDate", "InstallDate" } };
    unsigned int rc = ERROR_UNKNOWN_PROPERTY;
    if (!installed(code)) rc = ERROR_UNKNOWN_PRODUCT;
    else for (unsigned int i = 0; i < sizeof map / sizeof map[0]; i++)
        if (!strcmp(prop, map[i][0])) {
            char *v = store_value(code, map[i][1]);
            rc = u2w_out(v ? v : "", buf, len);
            free(v);
            break;
        }
    free(code); free(prop);
    return rc;
}

/* ---------- exports: packages, sessions ---------- */

static unsigned int open_session(pkg_t *p, uintptr_t *h)
{
    unsigned int n = new_handle(H_SESSION);
    if (!n) { free_pkg(p); return ERROR_NOT_ENOUGH_MEMORY; }
    handles[n].pkg = p; handles[n].ownpkg = 1;
    props_from_pkg(&handles[n].props, p);
    *h = n;
    return ERROR_SUCCESS;
}

unsigned int MsiOpenPackageExW(const wchar16 *path, int options, uintptr_t *h)
{
    char *p = w2u(path);
    pkg_t *pkg = load_pkg(p);
    free(p);
    if (!pkg) return ERROR_INSTALL_PACKAGE_OPEN_FAILED;
    return open_session(pkg, h);
}

unsigned int MsiOpenPackageW(const wchar16 *path, uintptr_t *h) { return MsiOpenPackageExW(path, 0, h); }

unsigned int MsiOpenProductW(const wchar16 *product, uintptr_t *h)
{
    char *code = w2u(product);
    unsigned int rc = ERROR_UNKNOWN_PRODUCT;
    if (installed(code)) {
        char *cached = store_value(code, "LocalPackage");
        pkg_t *p = cached ? load_pkg(cached) : NULL;
        free(cached);
        rc = p ? open_session(p, h) : ERROR_INSTALL_SOURCE_ABSENT;
        char *location = store_value(code, "InstallLocation");
        if (p && location && *location) prop_set(&handles[*h].props, "INSTALLDIR", location);
        free(location);
    }
    free(code);
    return rc;
}

unsigned int MsiSetPropertyW(uintptr_t h, const wchar16 *name, const wchar16 *value)
{
    handle_t *s = get(h, H_SESSION);
    if (!s) return ERROR_INVALID_HANDLE;
    char *n = w2u(name), *v = w2u(value);
    prop_set(&s->props, n, v);
    free(n); free(v);
    return ERROR_SUCCESS;
}

unsigned int MsiGetPropertyW(uintptr_t h, const wchar16 *name, wchar16 *buf, int *len)
{
    handle_t *s = get(h, H_SESSION);
    if (!s) return ERROR_INVALID_HANDLE;
    char *n = w2u(name);
    const char *v = prop_get(&s->props, n);
    free(n);
    return u2w_out(v ? v : "", buf, len);
}

/* The costing actions are what resolves directory properties: after CostFinalize a property
   whose value names others ([BRAREZA]...) holds the resolved path. */
unsigned int MsiDoActionW(uintptr_t h, const wchar16 *action)
{
    handle_t *s = get(h, H_SESSION);
    if (!s) return ERROR_INVALID_HANDLE;
    char *a = w2u(action);
    unsigned int rc = ERROR_FUNCTION_NOT_CALLED;
    if (!strcmp(a, "CostInitialize") || !strcmp(a, "FileCost")) rc = ERROR_SUCCESS;
    else if (!strcmp(a, "CostFinalize")) {
        for (int i = 0; i < s->props.n; i++)
            if (strchr(s->props.values[i], '[')) { char *f = format(&s->props, s->props.values[i]); free(s->props.values[i]); s->props.values[i] = f; }
        rc = ERROR_SUCCESS;
    }
    free(a);
    return rc;
}

/* ---------- exports: database, views, records, summary ---------- */

unsigned int MsiOpenDatabaseW(const wchar16 *path, intptr_t persist, uintptr_t *h)
{
    char *p = w2u(path);
    pkg_t *pkg = load_pkg(p);
    free(p);
    if (!pkg) return ERROR_OPEN_FAILED;
    unsigned int n = new_handle(H_DB);
    if (!n) { free_pkg(pkg); return ERROR_NOT_ENOUGH_MEMORY; }
    handles[n].pkg = pkg; handles[n].ownpkg = 1;
    *h = n;
    return ERROR_SUCCESS;
}

static int column(table_t *t, const char *name)
{
    for (int i = 0; i < t->ncols; i++) if (!strcasecmp(t->cols[i], name)) return i;
    return -1;
}

/* Splits a query into words: names (backquotes dropped), 'text', = and ?; commas separate. */
static int tokens(const char *q, char tok[][256], int max)
{
    int n = 0;
    for (const char *p = q; *p && n < max; ) {
        if (isspace((unsigned char)*p) || *p == ',') { p++; continue; }
        int l = 0;
        if (*p == '\'') { for (p++; *p && *p != '\''; p++) if (l < 255) tok[n][l++] = *p; if (*p) p++; }
        else if (*p == '=' || *p == '?') tok[n][l++] = *p++;
        else for (; *p && !isspace((unsigned char)*p) && *p != ',' && *p != '='; p++) if (*p != '`' && l < 255) tok[n][l++] = *p;
        tok[n++][l] = 0;
    }
    return n;
}

unsigned int MsiDatabaseOpenViewW(uintptr_t hdb, const wchar16 *query, uintptr_t *hview)
{
    handle_t *db = get(hdb, H_DB);
    if (!db) return ERROR_INVALID_HANDLE;
    char *q = w2u(query);
    static char tok[64][256];
    int n = tokens(q, tok, 64), i = 1, ncols = 0;
    free(q);
    if (n < 4 || strcasecmp(tok[0], "SELECT")) return ERROR_BAD_QUERY_SYNTAX;
    while (i < n && strcasecmp(tok[i], "FROM")) i++;
    ncols = i - 1;
    if (i + 1 >= n || ncols < 1 || ncols > 16) return ERROR_BAD_QUERY_SYNTAX;
    table_t *t = find_table(db->pkg, tok[i + 1]);
    if (!t) return ERROR_BAD_QUERY_SYNTAX;
    handle_t v = { 0 };
    v.type = H_VIEW; v.pkg = db->pkg; v.table = t; v.where = -1; v.order = -1; v.ncols = ncols;
    for (int c = 0; c < ncols; c++) if ((v.cols[c] = column(t, tok[c + 1])) < 0) return ERROR_BAD_QUERY_SYNTAX;
    for (i += 2; i < n; ) {
        if (!strcasecmp(tok[i], "WHERE") && i + 3 < n && !strcmp(tok[i + 2], "=") && (v.where = column(t, tok[i + 1])) >= 0) {
            v.literal = strcmp(tok[i + 3], "?") ? sdup(tok[i + 3]) : NULL;
            i += 4;
        } else if (!strcasecmp(tok[i], "ORDER") && i + 2 < n && !strcasecmp(tok[i + 1], "BY") && (v.order = column(t, tok[i + 2])) >= 0) {
            i += 3;
        } else { free(v.literal); return ERROR_BAD_QUERY_SYNTAX; }
    }
    unsigned int h = new_handle(H_VIEW);
    if (!h) { free(v.literal); return ERROR_NOT_ENOUGH_MEMORY; }
    handles[h] = v;
    *hview = h;
    return ERROR_SUCCESS;
}

static table_t *sort_table; static int sort_col;
static int by_order(const void *a, const void *b)
{
    const char *x = sort_table->rows[*(const int *)a][sort_col], *y = sort_table->rows[*(const int *)b][sort_col];
    char *ex, *ey; long lx = strtol(x, &ex, 10), ly = strtol(y, &ey, 10);
    if (*x && *y && !*ex && !*ey) return lx < ly ? -1 : lx > ly;
    return strcmp(x, y);
}

unsigned int MsiViewExecute(uintptr_t hview, uintptr_t hrecord)
{
    handle_t *v = get(hview, H_VIEW);
    if (!v) return ERROR_INVALID_HANDLE;
    handle_t *r = get(hrecord, H_RECORD);
    const char *value = v->literal ? v->literal : r && r->nfields > 0 ? r->fields[0] : "";
    free(v->order_rows);
    v->order_rows = malloc((v->table->nrows + 1) * sizeof(int)); v->nmatch = 0; v->next = 0;
    for (int i = 0; i < v->table->nrows; i++)
        if (v->where < 0 || !strcmp(v->table->rows[i][v->where], value)) v->order_rows[v->nmatch++] = i;
    if (v->order >= 0) { sort_table = v->table; sort_col = v->order; qsort(v->order_rows, v->nmatch, sizeof(int), by_order); }
    return ERROR_SUCCESS;
}

unsigned int MsiViewFetch(uintptr_t hview, uintptr_t *hrecord)
{
    handle_t *v = get(hview, H_VIEW);
    if (!v || !v->order_rows) return ERROR_INVALID_HANDLE;
    if (v->next >= v->nmatch) return ERROR_NO_MORE_ITEMS;
    char **row = v->table->rows[v->order_rows[v->next++]];
    unsigned int n = new_handle(H_RECORD);
    if (!n) return ERROR_NOT_ENOUGH_MEMORY;
    handles[n].nfields = v->ncols;
    handles[n].fields = malloc(v->ncols * sizeof(char *));
    for (int i = 0; i < v->ncols; i++) handles[n].fields[i] = sdup(row[v->cols[i]]);
    *hrecord = n;
    return ERROR_SUCCESS;
}

unsigned int MsiViewClose(uintptr_t hview)
{
    handle_t *v = get(hview, H_VIEW);
    if (!v) return ERROR_INVALID_HANDLE;
    v->next = v->nmatch;
    return ERROR_SUCCESS;
}

unsigned int MsiDatabaseCommit(uintptr_t hdb) { return get(hdb, H_DB) ? ERROR_SUCCESS : ERROR_INVALID_HANDLE; }

uintptr_t MsiCreateRecord(unsigned int count)
{
    unsigned int n = new_handle(H_RECORD);
    if (!n) return 0;
    handles[n].nfields = count;
    handles[n].fields = calloc(count ? count : 1, sizeof(char *));
    for (unsigned int i = 0; i < count; i++) handles[n].fields[i] = sdup("");
    return n;
}

unsigned int MsiRecordSetStringW(uintptr_t hrecord, int field, const wchar16 *value)
{
    handle_t *r = get(hrecord, H_RECORD);
    if (!r || field < 1 || field > r->nfields) return r ? ERROR_INVALID_PARAMETER : ERROR_INVALID_HANDLE;
    free(r->fields[field - 1]);
    r->fields[field - 1] = w2u(value);
    return ERROR_SUCCESS;
}

unsigned int MsiRecordGetStringW(uintptr_t hrecord, int field, wchar16 *buf, int *len)
{
    handle_t *r = get(hrecord, H_RECORD);
    if (!r) return ERROR_INVALID_HANDLE;
    if (field < 1 || field > r->nfields) return ERROR_INVALID_PARAMETER;
    if (len && *len <= 0) *len = 1024;
    return u2w_out(r->fields[field - 1], buf, len);
}

static const char *summary_names[] = { NULL, "Codepage", "Title", "Subject", "Author", "Keywords", "Comments",
                                       "Template", "LastAuthor", "PackageCode" };

unsigned int MsiGetSummaryInformationW(uintptr_t hdb, const wchar16 *path, unsigned int updateCount, uintptr_t *h)
{
    handle_t *db = get(hdb, H_DB);
    pkg_t *p = db ? db->pkg : NULL;
    if (!p) { char *s = w2u(path); p = load_pkg(s); free(s); if (!p) return ERROR_OPEN_FAILED; }
    unsigned int n = new_handle(H_SUMMARY);
    if (!n) { if (!db) free_pkg(p); return ERROR_NOT_ENOUGH_MEMORY; }
    handles[n].pkg = p; handles[n].ownpkg = db == NULL;
    *h = n;
    return ERROR_SUCCESS;
}

unsigned int MsiSummaryInfoGetPropertyCount(uintptr_t h, unsigned int *count)
{
    handle_t *s = get(h, H_SUMMARY);
    if (!s) return ERROR_INVALID_HANDLE;
    table_t *t = find_table(s->pkg, "Summary");
    *count = t ? t->nrows : 0;
    return ERROR_SUCCESS;
}

unsigned int MsiSummaryInfoGetPropertyW(uintptr_t h, unsigned int pid, unsigned int *type, int *value, void *filetime,
                                        wchar16 *buf, int *len)
{
    handle_t *s = get(h, H_SUMMARY);
    if (!s) return ERROR_INVALID_HANDLE;
    const char *v = pid < sizeof summary_names / sizeof summary_names[0] && summary_names[pid]
                    ? pkg_value(s->pkg, "Summary", summary_names[pid]) : NULL;
    if (value) *value = 0;
    if (!v) { if (type) *type = 0; if (len) *len = 0; if (buf) buf[0] = 0; return ERROR_SUCCESS; }
    if (type) *type = 30; /* VT_LPSTR */
    if (len && *len <= 0) *len = 1024;
    return u2w_out(v, buf, len);
}

#ifdef MSIINSTALL
/* bin/msiinstall "<package>" ["NAME=value ..."]: the msiexec stand-in's /i, installing through MsiInstallProduct. */
int main(int argc, char **argv)
{
    return MsiInstallProductA(argc > 1 ? argv[1] : "", argc > 2 ? argv[2] : "") ? 1 : 0;
}
#endif
