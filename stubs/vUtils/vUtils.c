/*
 * Stand-in for vUtils.dll, the product's native helper library (built as libvUtils.so, which mono
 * loads for DllImport("vUtils.dll")). It holds the exports the server, the client and the
 * OptimizeTool stand-in call:
 *  - virtual machine configs: disks and uuid of a .vmx (VMware) or .vmc (Virtual PC), disk sizes,
 *    snapshot, undo-disk and suspended-state checks;
 *  - session ids and the log folder;
 *  - the tool-status protocol between the server and a running tool on this machine: one
 *    unix-domain SOCK_SEQPACKET socket per tool and session, /tmp/vUtils-<uid>/<target>-<session>;
 *  - the licence service, which always refuses: no licence is available and every ask is answered
 *    with LicenseIsNotAvailable. Nothing makes it accept.
 * Strings: the default charset arrives as UTF-8 char*, CharSet.Unicode as UTF-16 uint16_t*. BOOL is int.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/un.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_DISKS 64
#define MAX_CLIENTS 8
#define MAGIC 0x76557469
#define LOG_ENV "VUTILS_LOG_FOLDER"
#define LICENSE_IS_NOT_AVAILABLE 100   /* LicenseServerResponseCode */
#define LICENSE_INFO_SIZE 267          /* ResponseLicenseInformation, Pack=1 */

typedef uint16_t u16;

/* ---------------------------------------------------------------- strings and files */

static char *to_utf8(const u16 *s)
{
    size_t n = 0, i, k = 0;
    char *r;
    if (!s)
        return NULL;
    while (s[n])
        n++;
    if (!(r = malloc(n * 3 + 1)))
        return NULL;
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80)
            r[k++] = (char)c;
        else if (c < 0x800) {
            r[k++] = (char)(0xC0 | c >> 6);
            r[k++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            r[k++] = (char)(0xE0 | c >> 12);
            r[k++] = (char)(0x80 | (c >> 6 & 0x3F));
            r[k++] = (char)(0x80 | (c & 0x3F));
        } else {
            r[k++] = (char)(0xF0 | c >> 18);
            r[k++] = (char)(0x80 | (c >> 12 & 0x3F));
            r[k++] = (char)(0x80 | (c >> 6 & 0x3F));
            r[k++] = (char)(0x80 | (c & 0x3F));
        }
    }
    r[k] = 0;
    return r;
}

/* Writes s as UTF-16 into out (cap units with the NUL); -1 if it does not fit. */
static int put_utf16(const char *s, u16 *out, int cap)
{
    const unsigned char *p = (const unsigned char *)s;
    int k = 0;
    while (*p) {
        uint32_t c = *p++;
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (extra)
            c &= 0x3Fu >> extra;
        while (extra-- && (*p & 0xC0) == 0x80)
            c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000) {
            if (k + 2 >= cap)
                return -1;
            c -= 0x10000;
            out[k++] = (u16)(0xD800 | c >> 10);
            out[k++] = (u16)(0xDC00 | (c & 0x3FF));
        } else {
            if (k + 1 >= cap)
                return -1;
            out[k++] = (u16)c;
        }
    }
    out[k] = 0;
    return k;
}

static u16 *dup16(const char *s)
{
    size_t n = strlen(s) + 1;
    u16 *w = malloc(n * sizeof(u16));
    if (w)
        put_utf16(s, w, (int)n);
    return w;
}

/* Whole file as UTF-8 text (UTF-16 with a BOM is converted); NULL if unreadable. */
static char *read_text(const char *path)
{
    FILE *f = fopen(path, "rb");
    unsigned char *b = NULL, *nb;
    size_t n = 0, cap = 0, r;
    if (!f)
        return NULL;
    for (;;) {
        if (n + 4097 > cap) {
            if (!(nb = realloc(b, cap = cap * 2 + 8192))) {
                free(b);
                fclose(f);
                return NULL;
            }
            b = nb;
        }
        if (!(r = fread(b + n, 1, 4096, f)) || (n += r) >= (16u << 20))
            break;
    }
    fclose(f);
    b[n] = 0;
    if (n >= 2 && ((b[0] == 0xFF && b[1] == 0xFE) || (b[0] == 0xFE && b[1] == 0xFF))) {
        size_t units = (n - 2) / 2, i;
        u16 *w = malloc((units + 1) * sizeof(u16));
        char *u = NULL;
        if (w) {
            for (i = 0; i < units; i++)
                w[i] = b[0] == 0xFE ? (u16)(b[2 + 2 * i] << 8 | b[3 + 2 * i]) : (u16)(b[2 + 2 * i] | b[3 + 2 * i] << 8);
            w[units] = 0;
            u = to_utf8(w);
            free(w);
        }
        free(b);
        return u;
    }
    if (n >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF)
        memmove(b, b + 3, n - 2);
    return (char *)b;
}

static void trim(char *s)
{
    size_t n = strlen(s), i = 0;
    while (n && isspace((unsigned char)s[n - 1]))
        s[--n] = 0;
    while (isspace((unsigned char)s[i]))
        i++;
    memmove(s, s + i, n - i + 1);
}

static void dir_of(const char *path, char *dir, size_t size)
{
    const char *slash = strrchr(path, '/');
    if (!slash)
        snprintf(dir, size, ".");
    else if (slash == path)
        snprintf(dir, size, "/");
    else
        snprintf(dir, size, "%.*s", (int)(slash - path), path);
}

static int exists(const char *path)
{
    return access(path, F_OK) == 0;
}

/*
 * A disk path from a config, made usable here: relative paths (also with backslashes) are resolved
 * against the config's folder; a path that does not exist falls back to its bare file name in that
 * folder when that file exists.
 */
static char *resolve(const char *dir, const char *raw)
{
    char p[PATH_MAX * 2], rel[PATH_MAX];
    const char *base = raw, *c, *r = rel;
    int winabs = (isalpha((unsigned char)raw[0]) && raw[1] == ':') || (raw[0] == '\\' && raw[1] == '\\');
    size_t i;
    if (winabs || raw[0] == '/')
        snprintf(p, sizeof p, "%s", raw);
    else {
        snprintf(rel, sizeof rel, "%s", raw);
        for (i = 0; rel[i]; i++)
            if (rel[i] == '\\')
                rel[i] = '/';
        while (r[0] == '.' && r[1] == '/')
            r += 2;
        snprintf(p, sizeof p, "%s/%s", dir, r);
    }
    if (!exists(p)) {
        for (c = raw; *c; c++)
            if (*c == '/' || *c == '\\')
                base = c + 1;
        snprintf(rel, sizeof rel, "%s/%s", dir, base);
        if (*base && exists(rel))
            return strdup(rel);
    }
    return strdup(p);
}

/* ---------------------------------------------------------------- .vmx (key = "value" lines) */

/* Next "key = value" line from p (value without quotes); NULL at the end of the text. */
static const char *vmx_next(const char *p, char *key, char *val, size_t size)
{
    while (*p) {
        const char *e = strchr(p, '\n'), *line = p, *eq;
        size_t n;
        if (!e)
            e = p + strlen(p);
        p = *e ? e + 1 : e;
        while (line < e && isspace((unsigned char)*line))
            line++;
        if (line == e || *line == '#' || !(eq = memchr(line, '=', (size_t)(e - line))))
            continue;
        snprintf(key, size, "%.*s", (int)(eq - line), line);
        snprintf(val, size, "%.*s", (int)(e - eq - 1), eq + 1);
        trim(key);
        trim(val);
        n = strlen(val);
        if (n >= 2 && val[0] == '"' && val[n - 1] == '"') {
            memmove(val, val + 1, n - 2);
            val[n - 2] = 0;
        }
        return p;
    }
    return NULL;
}

static int vmx_get(const char *text, const char *name, char *val, size_t size)
{
    char key[256];
    const char *p = text;
    while ((p = vmx_next(p, key, val, size)))
        if (!strcasecmp(key, name))
            return 1;
    *val = 0;
    return 0;
}

/* "scsi0:1", "ide1:0", "sata0:2", "nvme0:0" */
static int is_disk_slot(const char *dev)
{
    static const char *buses[] = { "scsi", "ide", "sata", "nvme" };
    size_t i, n;
    for (i = 0; i < 4; i++) {
        n = strlen(buses[i]);
        if (!strncasecmp(dev, buses[i], n) && isdigit((unsigned char)dev[n])) {
            dev += n;
            while (isdigit((unsigned char)*dev))
                dev++;
            if (*dev++ != ':' || !isdigit((unsigned char)*dev))
                return 0;
            while (isdigit((unsigned char)*dev))
                dev++;
            return *dev == 0;
        }
    }
    return 0;
}

static int vmx_disks(const char *text, const char *dir, char **found)
{
    char key[256], val[PATH_MAX], q[300], tmp[256];
    const char *p = text;
    int n = 0;
    size_t kl;
    while (n < MAX_DISKS && (p = vmx_next(p, key, val, sizeof val))) {
        kl = strlen(key);
        if (kl <= 9 || strcasecmp(key + kl - 9, ".fileName") || !*val)
            continue;
        key[kl - 9] = 0;
        if (!is_disk_slot(key))
            continue;
        snprintf(q, sizeof q, "%s.present", key);
        if (!vmx_get(text, q, tmp, sizeof tmp) || strcasecmp(tmp, "TRUE"))
            continue;
        snprintf(q, sizeof q, "%s.deviceType", key);
        if (vmx_get(text, q, tmp, sizeof tmp) && !strcasestr(tmp, "disk"))
            continue;   /* cdrom-image, cdrom-raw, atapi-cdrom, passthrough... */
        found[n++] = resolve(dir, val);
    }
    return n;
}

/* ---------------------------------------------------------------- .vmc (XML) */

static const char *find_tag(const char *p, const char *end, const char *tag)
{
    size_t n = strlen(tag);
    while ((p = strchr(p, '<')) && p < end) {
        if (!strncmp(p + 1, tag, n) && p[1 + n] && strchr(" \t\r\n/>", p[1 + n]))
            return p;
        p++;
    }
    return NULL;
}

/* Text of the first <tag> between b and end, entities decoded and trimmed. */
static int xml_text(const char *b, const char *end, const char *tag, char *out, size_t size)
{
    static const char *ent[] = { "&amp;", "&", "&lt;", "<", "&gt;", ">", "&quot;", "\"", "&apos;", "'" };
    char close[64];
    const char *s, *t, *c;
    size_t k = 0, i;
    *out = 0;
    if (!(b = find_tag(b, end, tag)) || !(s = strchr(b, '>')) || s >= end)
        return 0;
    if (s[-1] == '/')
        return 1;
    snprintf(close, sizeof close, "</%s>", tag);
    if (!(t = strstr(++s, close)) || t > end)
        return 0;
    for (c = s; c < t && k + 1 < size; c++) {
        char ch = *c;
        for (i = 0; ch == '&' && i < 10; i += 2)
            if (!strncmp(c, ent[i], strlen(ent[i]))) {
                c += strlen(ent[i]) - 1;
                ch = ent[i + 1][0];
            }
        out[k++] = ch;
    }
    out[k] = 0;
    trim(out);
    return 1;
}

static int vmc_disks(const char *text, const char *dir, char **found)
{
    const char *end = text + strlen(text), *p = text, *q;
    char type[32], a[PATH_MAX], r[PATH_MAX];
    int n = 0;
    while (n < MAX_DISKS && (p = find_tag(p, end, "location")) && (q = strstr(p, "</location>"))) {
        if (xml_text(p, q, "drive_type", type, sizeof type) && atoi(type) == 1) {   /* 1 = hard disk */
            char *ra = xml_text(p, q, "absolute", a, sizeof a) && *a ? resolve(dir, a) : NULL;
            char *rr = xml_text(p, q, "relative", r, sizeof r) && *r ? resolve(dir, r) : NULL;
            if (ra && (!rr || exists(ra))) {
                found[n++] = ra;
                free(rr);
            } else if (rr) {
                found[n++] = rr;
                free(ra);
            }
        }
        p = q;
    }
    return n;
}

/* ---------------------------------------------------------------- configs, disks, state files */

EXPORT int GetVirtualDisks(const u16 *configFile, int type, u16 ***diskList, int *diskCount)
{
    char *path = to_utf8(configFile), *text = NULL, *found[MAX_DISKS], dir[PATH_MAX];
    int n, i;
    if (!diskList || !diskCount)
        return 0;
    *diskList = NULL;
    *diskCount = 0;
    if (!path || !(text = read_text(path))) {
        free(path);
        return 0;
    }
    dir_of(path, dir, sizeof dir);
    n = type == 1 ? vmc_disks(text, dir, found) : vmx_disks(text, dir, found);
    if (n > 0 && (*diskList = calloc((size_t)n, sizeof(u16 *))))
        for (i = 0; i < n; i++)
            (*diskList)[i] = dup16(found[i]);
    for (i = 0; i < n; i++)
        free(found[i]);
    *diskCount = *diskList ? n : 0;
    free(text);
    free(path);
    return 1;
}

EXPORT void FreeVirtualDisksList(u16 ***diskList, int diskCount)
{
    int i;
    if (!diskList || !*diskList)
        return;
    for (i = 0; i < diskCount; i++)
        free((*diskList)[i]);
    free(*diskList);
    *diskList = NULL;
}

EXPORT int GetVirtualMachineUuid(const u16 *configFile, int type, u16 *buffer, int size)
{
    char *path = to_utf8(configFile), *text = path ? read_text(path) : NULL, val[256];
    int ok = 0;
    if (text && buffer && size > 0) {
        if (type == 1)
            ok = xml_text(text, text + strlen(text), "unique_id", val, sizeof val);
        else
            ok = vmx_get(text, "uuid.bios", val, sizeof val);
        ok = ok && *val && put_utf16(val, buffer, size) >= 0;
    }
    free(text);
    free(path);
    return ok;
}

EXPORT int GetDiskImageSize(const u16 *path, long long *size)
{
    char *p = to_utf8(path);
    struct stat st;
    int ok = p && stat(p, &st) == 0;
    if (size)
        *size = ok ? (long long)st.st_size : 0;
    free(p);
    return ok;
}

/* 1 when the config's folder holds a file ending in ext; for .vmsd only one listing snapshots. */
static int folder_has(const u16 *configFile, const char *ext)
{
    char *path = to_utf8(configFile), dir[PATH_MAX], file[PATH_MAX * 2], val[32], *text;
    size_t m = strlen(ext), n;
    struct dirent *e;
    DIR *d;
    int found = 0;
    if (!path || !exists(path) || (dir_of(path, dir, sizeof dir), !(d = opendir(dir)))) {
        free(path);
        return 0;
    }
    while (!found && (e = readdir(d))) {
        n = strlen(e->d_name);
        if (n <= m || strcasecmp(e->d_name + n - m, ext))
            continue;
        found = 1;
        if (!strcasecmp(ext, ".vmsd")) {
            snprintf(file, sizeof file, "%s/%s", dir, e->d_name);
            text = read_text(file);
            found = text && vmx_get(text, "snapshot.numSnapshots", val, sizeof val) && atoi(val) > 0;
            free(text);
        }
    }
    closedir(d);
    free(path);
    return found;
}

EXPORT int ContainsSnapshots(const u16 *configFile)
{
    return folder_has(configFile, ".vmsn") || folder_has(configFile, ".vmsd");
}

EXPORT int ContainsUndoDisks(const u16 *configFile)
{
    return folder_has(configFile, ".vud");
}

EXPORT int IsSuspended(const u16 *configFile, int type)
{
    return folder_has(configFile, type == 1 ? ".vsv" : ".vmss");
}

/* ---------------------------------------------------------------- session ids, log folder, misc */

EXPORT int CreateNewSessionId(const unsigned char *serialNumber, int migrationNumber, unsigned char *buffer, int bufferLength)
{
    static unsigned counter;
    unsigned char rnd[6] = { 0 };
    char serial[25] = "";
    unsigned long long r = 0;
    struct timespec ts;
    int fd, i, n;
    if (!buffer || bufferLength < 2)
        return 0;
    for (i = 0; serialNumber && i < 24 && (isalnum(serialNumber[i]) || serialNumber[i] == '-'); i++)
        serial[i] = (char)serialNumber[i];
    serial[i] = 0;
    if ((fd = open("/dev/urandom", O_RDONLY | O_CLOEXEC)) >= 0) {
        if (read(fd, rnd, sizeof rnd) < 0)
            rnd[0] = 0;
        close(fd);
    }
    clock_gettime(CLOCK_REALTIME, &ts);
    for (i = 0; i < 6; i++)
        r = r << 8 | rnd[i];
    r ^= (unsigned long long)ts.tv_nsec;
    n = snprintf((char *)buffer, (size_t)(bufferLength < 65 ? bufferLength : 65), "%llX-%X-%X-%u-%012llX--%s",
                 (unsigned long long)ts.tv_sec, (unsigned)getpid(), __sync_fetch_and_add(&counter, 1) & 0xFFFF,
                 (unsigned)migrationNumber, r & 0xFFFFFFFFFFFFull, serial);
    return n > 0 && (size_t)n < (size_t)bufferLength && (char *)memmem(buffer, (size_t)n, "--", 2) != NULL;
}

static char log_folder[PATH_MAX];

static void default_log_folder(const char *company)
{
    const char *xdg = getenv("XDG_DATA_HOME"), *home = getenv("HOME");
    if (xdg && *xdg)
        snprintf(log_folder, sizeof log_folder, "%s/%s/Logs", xdg, company);
    else
        snprintf(log_folder, sizeof log_folder, "%s/.local/share/%s/Logs", home && *home ? home : "/tmp", company);
}

static void make_dirs(const char *path)
{
    char p[PATH_MAX];
    char *c;
    snprintf(p, sizeof p, "%s", path);
    for (c = p + 1; *c; c++)
        if (*c == '/') {
            *c = 0;
            mkdir(p, 0755);
            *c = '/';
        }
    mkdir(p, 0755);
}

/*
 * The folder is pathToLogFolder, or <XDG data home>/<company>/Logs when that is empty (placement and
 * product are not used). It is put into the environment, so tools this process starts share it.
 */
EXPORT void InitializeLogTracer(int placementType, const u16 *company, const u16 *product, const u16 *pathToLogFolder)
{
    char *c = to_utf8(company), *f = to_utf8(pathToLogFolder);
    (void)placementType;
    (void)product;
    if (f && *f)
        snprintf(log_folder, sizeof log_folder, "%s", f);
    else
        default_log_folder(c && *c ? c : "vUtils");
    make_dirs(log_folder);
    setenv(LOG_ENV, log_folder, 1);
    free(c);
    free(f);
}

/* The folder of InitializeLogTracer, else the one inherited from the starting process, else the default; created. */
EXPORT void GetLogFolderPath(u16 *buffer, int size)
{
    const char *inherited = getenv(LOG_ENV);
    if (!*log_folder) {
        if (inherited && *inherited)
            snprintf(log_folder, sizeof log_folder, "%s", inherited);
        else
            default_log_folder("vUtils");
    }
    make_dirs(log_folder);
    if (buffer && size > 0 && put_utf16(log_folder, buffer, size) < 0)
        buffer[0] = 0;
}

EXPORT int IsFreeware(void)
{
    return 0;
}

/* There is no Windows service here: always refused. */
EXPORT int SetServiceStartCredentials(const char *friendlyServiceName, const char *userName, const char *userPassword)
{
    (void)friendlyServiceName;
    (void)userName;
    (void)userPassword;
    return 0;
}

/* ---------------------------------------------------------------- licence service (always refuses) */

/* Fills ResponseLicenseInformation with ResponseCode LicenseIsNotAvailable; returns LicenseStatus.LicenseIsNotAvailable. */
EXPORT int GetClientLicenseInformation(const char *serialNumber, const char *serviceLocation, void *licenseInformation)
{
    int16_t length = LICENSE_INFO_SIZE;
    int32_t code = LICENSE_IS_NOT_AVAILABLE;
    (void)serialNumber;
    (void)serviceLocation;
    if (licenseInformation) {
        memset(licenseInformation, 0, LICENSE_INFO_SIZE);
        memcpy(licenseInformation, &length, 2);
        memcpy((char *)licenseInformation + 2, &code, 4);
    }
    return 1;
}

/* ---------------------------------------------------------------- protocol sessions */

enum { TOOL_CLIENT = 1, TOOL_SERVER, LICENCE };
/* ObbenoProtocolError */
enum { NO_ERROR, RECEIVER_NOT_REGISTERED, NETWORK_NOT_AVAILABLE, SEND_TIMEOUT, RECEIVE_TIMEOUT, INVALID_HANDLE, SYSTEM_ERROR };

typedef struct {
    int magic, kind, options, fd, current, error, pending;
    int clients[MAX_CLIENTS];
    struct sockaddr_un addr;
} session;

static session *new_session(int kind)
{
    session *s = calloc(1, sizeof *s);
    int i;
    if (!s)
        return NULL;
    s->magic = MAGIC;
    s->kind = kind;
    s->fd = s->current = -1;
    for (i = 0; i < MAX_CLIENTS; i++)
        s->clients[i] = -1;
    return s;
}

static session *valid(void *h, int kind)
{
    session *s = h;
    return s && s->magic == MAGIC && (!kind || s->kind == kind) ? s : NULL;
}

static int fail(session *s, int error)
{
    s->error = error;
    return 0;
}

/* Socket of (target, session id) in a folder only this user can enter. */
static int tool_address(int target, const char *sessionId, struct sockaddr_un *a)
{
    char dir[64];
    struct stat st;
    size_t i, n;
    snprintf(dir, sizeof dir, "/tmp/vUtils-%u", (unsigned)getuid());
    if ((mkdir(dir, 0700) && errno != EEXIST) || lstat(dir, &st) || !S_ISDIR(st.st_mode) ||
        st.st_uid != getuid() || (st.st_mode & 077) || !sessionId || !*sessionId)
        return 0;
    memset(a, 0, sizeof *a);
    a->sun_family = AF_UNIX;
    n = (size_t)snprintf(a->sun_path, sizeof a->sun_path, "%s/%d-", dir, target);
    for (i = 0; sessionId[i] && i < 64; i++)
        a->sun_path[n++] = isalnum((unsigned char)sessionId[i]) || sessionId[i] == '-' ? sessionId[i] : '_';
    return 1;
}

/* Server side: the tool's channel is opened on first use (sessions are cheap to make before the tool runs). */
EXPORT int InitProtocolClient(int target, const char *hostAddress, const char *sessionId, int protocolOptions, void **sessionHandle)
{
    struct sockaddr_un a;
    session *s;
    (void)hostAddress;   /* the channel is on this machine */
    if (!sessionHandle)
        return 0;
    *sessionHandle = NULL;
    if (!tool_address(target, sessionId, &a) || !(s = new_session(TOOL_CLIENT)))
        return 0;
    s->addr = a;
    s->options = protocolOptions;
    *sessionHandle = s;
    return 1;
}

/* The licence service stand-in: the session opens, and every ask on it is refused. */
EXPORT int InitProtocolLicService(int target, const char *targetName, const char *hostAddress, const char *sessionId, int protocolOptions, void **sessionHandle)
{
    (void)target;
    (void)targetName;
    (void)hostAddress;
    (void)sessionId;
    (void)protocolOptions;
    if (!sessionHandle)
        return 0;
    return (*sessionHandle = new_session(LICENCE)) != NULL;
}

/* Connects to the tool; with WaitIfServerOffline (1) it waits up to 10 s for it to come up. */
static int tool_connect(session *s)
{
    int tries = (s->options & 1) ? 100 : 1, fd;
    while (s->fd < 0 && tries--) {
        if ((fd = socket(AF_UNIX, SOCK_SEQPACKET | SOCK_CLOEXEC, 0)) < 0)
            return fail(s, SYSTEM_ERROR);
        if (connect(fd, (struct sockaddr *)&s->addr, sizeof s->addr) == 0)
            s->fd = fd;
        else {
            close(fd);
            if (tries)
                usleep(100000);
        }
    }
    return s->fd >= 0 ? 1 : fail(s, RECEIVER_NOT_REGISTERED);
}

static void tool_disconnect(session *s)
{
    if (s->fd >= 0)
        close(s->fd);
    s->fd = -1;
}

/* Sends one ask to the tool; responses nobody read are dropped first, a broken channel is reopened once. */
static int tool_ask(session *s, const void *data, int size)
{
    char junk[4096];
    ssize_t r;
    int attempt;
    for (attempt = 0; attempt < 2; attempt++) {
        if (!tool_connect(s))
            return 0;
        while ((r = recv(s->fd, junk, sizeof junk, MSG_DONTWAIT)) > 0)
            ;
        if (r < 0 && (errno == EAGAIN || errno == EWOULDBLOCK) && send(s->fd, data, (size_t)size, MSG_NOSIGNAL) == size) {
            s->error = NO_ERROR;
            return 1;
        }
        tool_disconnect(s);
    }
    return fail(s, NETWORK_NOT_AVAILABLE);
}

EXPORT int SendProtocolAskEx(void *sessionHandle, const void *protocolData, int protocolDataSize)
{
    session *s = valid(sessionHandle, 0);
    if (!s)
        return 0;
    if (!protocolData || protocolDataSize < 6)
        return fail(s, SYSTEM_ERROR);
    if (s->kind == LICENCE) {
        s->pending = 1;
        return 1;
    }
    return s->kind == TOOL_CLIENT ? tool_ask(s, protocolData, protocolDataSize) : fail(s, INVALID_HANDLE);
}

/* A header-only ask: { short TotalLength = 6; int AskCode }. */
EXPORT int SendProtocolAsk(void *sessionHandle, int code)
{
    unsigned char ask[6];
    int16_t length = 6;
    memcpy(ask, &length, 2);
    memcpy(ask + 2, &code, 4);
    return SendProtocolAskEx(sessionHandle, ask, 6);
}

/* Waits (5 s) for the response to the last ask; copies at most bufferSize bytes and zeroes the rest. */
EXPORT int GetProtocolResponse(void *sessionHandle, void *buffer, int bufferSize)
{
    session *s = valid(sessionHandle, 0);
    struct pollfd p;
    ssize_t r;
    if (!s)
        return 0;
    if (!buffer || bufferSize <= 0 || s->kind == TOOL_SERVER)
        return fail(s, INVALID_HANDLE);
    memset(buffer, 0, (size_t)bufferSize);
    if (s->kind == LICENCE) {
        int16_t length = 6;
        int32_t code = LICENSE_IS_NOT_AVAILABLE;
        unsigned char response[6];
        if (!s->pending)
            return fail(s, RECEIVE_TIMEOUT);
        memcpy(response, &length, 2);
        memcpy(response + 2, &code, 4);
        memcpy(buffer, response, (size_t)(bufferSize < 6 ? bufferSize : 6));
        s->pending = 0;
        return 1;
    }
    if (s->fd < 0)
        return fail(s, RECEIVER_NOT_REGISTERED);
    p.fd = s->fd;
    p.events = POLLIN;
    if (poll(&p, 1, 5000) <= 0)
        return fail(s, RECEIVE_TIMEOUT);
    if ((r = recv(s->fd, buffer, (size_t)bufferSize, 0)) <= 0) {
        tool_disconnect(s);
        return fail(s, NETWORK_NOT_AVAILABLE);
    }
    s->error = NO_ERROR;
    return 1;
}

/* TRUE when a response is waiting; *bufferSize (int) gets its size. */
EXPORT int PeekProtocolResponse(void *sessionHandle, int *bufferSize)
{
    session *s = valid(sessionHandle, 0);
    char junk[4096];
    ssize_t r = 0;
    if (s && s->kind == LICENCE)
        r = s->pending ? 6 : 0;
    else if (s && s->kind == TOOL_CLIENT && s->fd >= 0)
        r = recv(s->fd, junk, sizeof junk, MSG_PEEK | MSG_DONTWAIT);
    if (bufferSize)
        *bufferSize = r > 0 ? (int)r : 0;
    return r > 0;
}

/* TRUE when the other side is reachable now (the licence stand-in always is). */
EXPORT int IsServerAvailable(void *sessionHandle)
{
    session *s = valid(sessionHandle, 0);
    int options, ok;
    if (!s || s->kind != TOOL_CLIENT)
        return s != NULL;
    options = s->options;
    s->options = 0;
    ok = tool_connect(s);
    s->options = options;
    return ok;
}

EXPORT int SetProtocolOptions(void *sessionHandle, int options)
{
    session *s = valid(sessionHandle, 0);
    if (s)
        s->options = options;
    return s != NULL;
}

/* *errorCode (int) gets the ObbenoProtocolError of the last call on the session; TRUE if it failed. */
EXPORT int GetProtocolError(void *sessionHandle, int *errorCode)
{
    session *s = valid(sessionHandle, 0);
    int error = s ? s->error : INVALID_HANDLE;
    if (errorCode)
        *errorCode = error;
    return error != NO_ERROR;
}

EXPORT int ReleaseProtocol(void *sessionHandle)
{
    session *s = valid(sessionHandle, 0);
    int i;
    if (!s)
        return 0;
    tool_disconnect(s);
    for (i = 0; i < MAX_CLIENTS; i++)
        if (s->clients[i] >= 0)
            close(s->clients[i]);
    if (s->kind == TOOL_SERVER)
        unlink(s->addr.sun_path);
    s->magic = 0;
    free(s);
    return 1;
}

/* ---------------------------------------------------------------- tool side of the protocol */

/* The tool listens for the server's asks on the channel of (target, session id). */
EXPORT int InitProtocolServer(int target, const char *sessionId, void **sessionHandle)
{
    struct sockaddr_un a;
    session *s;
    int fd;
    if (!sessionHandle)
        return 0;
    *sessionHandle = NULL;
    if (!tool_address(target, sessionId, &a) || (fd = socket(AF_UNIX, SOCK_SEQPACKET | SOCK_CLOEXEC, 0)) < 0)
        return 0;
    unlink(a.sun_path);
    if (bind(fd, (struct sockaddr *)&a, sizeof a) || listen(fd, MAX_CLIENTS) || !(s = new_session(TOOL_SERVER))) {
        close(fd);
        return 0;
    }
    s->fd = fd;
    s->addr = a;
    *sessionHandle = s;
    return 1;
}

/* Waits up to timeoutMs for an ask; returns its size (copied up to bufferSize), 0 on timeout, -1 on error. */
EXPORT int ReadProtocolAsk(void *sessionHandle, void *buffer, int bufferSize, int timeoutMs)
{
    session *s = valid(sessionHandle, TOOL_SERVER);
    struct pollfd p[MAX_CLIENTS + 1];
    int i, n;
    ssize_t r;
    if (!s || !buffer || bufferSize <= 0)
        return -1;
    for (;;) {
        p[0].fd = s->fd;
        for (i = 0; i <= MAX_CLIENTS; i++) {
            if (i)
                p[i].fd = s->clients[i - 1];
            p[i].events = POLLIN;
            p[i].revents = 0;
        }
        if ((n = poll(p, MAX_CLIENTS + 1, timeoutMs)) <= 0)
            return n < 0 && errno != EINTR ? -1 : 0;
        if (p[0].revents & POLLIN) {
            int c = accept4(s->fd, NULL, NULL, SOCK_CLOEXEC);
            for (i = 0; c >= 0 && i < MAX_CLIENTS && s->clients[i] >= 0; i++)
                ;
            if (c >= 0 && i < MAX_CLIENTS)
                s->clients[i] = c;
            else if (c >= 0)
                close(c);
        }
        for (i = 0; i < MAX_CLIENTS; i++) {
            if (!p[i + 1].revents || s->clients[i] < 0)
                continue;
            if ((r = recv(s->clients[i], buffer, (size_t)bufferSize, MSG_DONTWAIT)) > 0) {
                s->current = s->clients[i];
                return (int)r;
            }
            if (r == 0 || (errno != EAGAIN && errno != EWOULDBLOCK)) {
                if (s->current == s->clients[i])
                    s->current = -1;
                close(s->clients[i]);
                s->clients[i] = -1;
            }
        }
    }
}

/* Answers the ask ReadProtocolAsk returned last. */
EXPORT int SendProtocolResponse(void *sessionHandle, const void *data, int size)
{
    session *s = valid(sessionHandle, TOOL_SERVER);
    return s && s->current >= 0 && data && size > 0 && send(s->current, data, (size_t)size, MSG_NOSIGNAL) == size;
}
