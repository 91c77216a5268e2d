/*
 * Stand-in for mpr.dll, the Windows network-resource library the client calls through
 * WNetWrapper (built as libmpr.so, which mono loads for DllImport("mpr.dll")). It answers with
 * this machine's facts: one provider ("Local network") holding one workgroup, WORKGROUP, holding
 * one computer, this machine (\\HOSTNAME, its host name up to the first dot, upper case), which
 * shares nothing. Connections can be made to this machine only.
 * Exports: WNetOpenEnum, WNetEnumResource, WNetCloseEnum, WNetGetNetworkInformation,
 * WNetGetResourceParent, WNetAddConnection2, WNetCancelConnection2.
 * Strings: NETRESOURCE is marshalled by the client with CharSet.Unicode, so its strings are
 * UTF-16 (uint16_t*); the imports themselves have the default charset, so the string parameters
 * (provider, password, user name, resource name) arrive as UTF-8 char*. BOOL is int.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

/* Win32 error codes */
#define NO_ERROR 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_SUPPORTED 50
#define ERROR_BAD_NETPATH 53
#define ERROR_BAD_NET_NAME 67
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_BAD_DEVICE 1200
#define ERROR_BAD_PROVIDER 1204
#define ERROR_NOT_CONNECTED 2250

/* NETRESOURCE values (NetResourceEnums) */
#define SCOPE_GLOBALNET 2
#define TYPE_ANY 0
#define DISPLAY_DOMAIN 1
#define DISPLAY_SERVER 2
#define DISPLAY_NETWORK 6
#define USAGE_CONNECTABLE 1
#define USAGE_CONTAINER 2
#define WNNC_NET_LANMAN_HIGH 0x0002

#define PROVIDER "Local network"
#define WORKGROUP "WORKGROUP"

typedef uint16_t u16;

typedef struct {
    int32_t scope, type, displayType, usage;
    u16 *localName, *remoteName, *comment, *provider;
} NETRESOURCEW;

typedef struct {
    uint32_t structure, providerVersion, status, characteristics;
    uintptr_t handle;
    uint16_t netType;
    uint32_t printers, drives;
} NETINFOSTRUCT;

enum { NODE_PROVIDER, NODE_WORKGROUP, NODE_SERVER, NODE_COUNT };

/* The resource tree; node i+1 is the only child of node i, the provider is the top's only child. */
static NETRESOURCEW nodes[NODE_COUNT];
static char serverName[300];
static int connections;

typedef struct {
    int count, pos;
    const NETRESOURCEW *items[NODE_COUNT];
} ENUM_HANDLE;

static u16 *dup16(const char *s)
{
    size_t n = strlen(s), i;
    u16 *w = malloc((n + 1) * sizeof(u16));
    if (w) {
        for (i = 0; i <= n; i++)
            w[i] = (unsigned char)s[i]; /* the names here are ASCII */
    }
    return w;
}

static size_t len16(const u16 *s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    return n;
}

/* Case-insensitive compare of a UTF-16 string with an ASCII one. */
static int same16(const u16 *w, const char *s)
{
    if (!w)
        return 0;
    for (; *w && *s; w++, s++) {
        if (*w > 0x7F || tolower(*w) != tolower((unsigned char)*s))
            return 0;
    }
    return *w == 0 && *s == 0;
}

static int same(const char *a, const char *b)
{
    return a && strcasecmp(a, b) == 0;
}

__attribute__((constructor)) static void init_nodes(void)
{
    char host[256] = "localhost";
    char *p;
    gethostname(host, sizeof host - 1);
    host[sizeof host - 1] = 0;
    if ((p = strchr(host, '.')))
        *p = 0;
    for (p = host; *p; p++)
        *p = (char)toupper((unsigned char)*p);
    strcpy(serverName, "\\\\");
    strcat(serverName, host);

    nodes[NODE_PROVIDER] = (NETRESOURCEW){SCOPE_GLOBALNET, TYPE_ANY, DISPLAY_NETWORK, USAGE_CONTAINER,
                                          NULL, dup16(PROVIDER), NULL, dup16(PROVIDER)};
    nodes[NODE_WORKGROUP] = (NETRESOURCEW){SCOPE_GLOBALNET, TYPE_ANY, DISPLAY_DOMAIN, USAGE_CONTAINER,
                                           NULL, dup16(WORKGROUP), NULL, dup16(PROVIDER)};
    nodes[NODE_SERVER] = (NETRESOURCEW){SCOPE_GLOBALNET, TYPE_ANY, DISPLAY_SERVER, USAGE_CONTAINER | USAGE_CONNECTABLE,
                                        NULL, dup16(serverName), dup16(""), dup16(PROVIDER)};
}

/* The node a NETRESOURCE names (by remote name, or by provider alone); -1 if none. */
static int find_node(const NETRESOURCEW *r)
{
    int i;
    if (!r->remoteName || !r->remoteName[0])
        return same16(r->provider, PROVIDER) ? NODE_PROVIDER : -1;
    for (i = 0; i < NODE_COUNT; i++) {
        if (same16(r->remoteName, i == NODE_PROVIDER ? PROVIDER : i == NODE_WORKGROUP ? WORKGROUP : serverName))
            return i;
    }
    return -1;
}

/* 1 when the UTF-16 remote name is \\THISHOST followed by '\' and more (a share path). */
static int is_share_path(const u16 *w)
{
    size_t n = strlen(serverName), k;
    if (!w || len16(w) <= n + 1 || w[n] != '\\')
        return 0;
    for (k = 0; k < n; k++) {
        if (w[k] > 0x7F || tolower(w[k]) != tolower((unsigned char)serverName[k]))
            return 0;
    }
    return 1;
}

static size_t entry_size(const NETRESOURCEW *r)
{
    size_t n = sizeof(NETRESOURCEW);
    const u16 *s[4] = {r->localName, r->remoteName, r->comment, r->provider};
    int i;
    for (i = 0; i < 4; i++) {
        if (s[i])
            n += (len16(s[i]) + 1) * sizeof(u16);
    }
    return n;
}

static u16 *put(char **hi, const u16 *s)
{
    size_t bytes;
    if (!s)
        return NULL;
    bytes = (len16(s) + 1) * sizeof(u16);
    *hi -= bytes;
    memcpy(*hi, s, bytes);
    return (u16 *)*hi;
}

/* Copies r to the front of the buffer and its strings to the back (*lo and *hi move). */
static void copy_entry(const NETRESOURCEW *r, char **lo, char **hi)
{
    NETRESOURCEW *out = (NETRESOURCEW *)*lo;
    *lo += sizeof(NETRESOURCEW);
    *out = *r;
    out->localName = put(hi, r->localName);
    out->remoteName = put(hi, r->remoteName);
    out->comment = put(hi, r->comment);
    out->provider = put(hi, r->provider);
}

EXPORT int WNetOpenEnum(int scope, int type, int usage, const NETRESOURCEW *container, void **handle)
{
    ENUM_HANDLE *h;
    int parent, child, filter = usage & (USAGE_CONNECTABLE | USAGE_CONTAINER);
    if (!handle)
        return ERROR_INVALID_PARAMETER;
    if (scope != SCOPE_GLOBALNET)
        return ERROR_NOT_SUPPORTED;

    if (!container) {
        child = NODE_PROVIDER;
    } else if ((parent = find_node(container)) >= 0) {
        child = parent + 1; /* the server's child would be a share: there is none */
    } else {
        return ERROR_BAD_NET_NAME;
    }

    if (!(h = calloc(1, sizeof *h)))
        return ERROR_NOT_SUPPORTED;
    if (child < NODE_COUNT && (!filter || (nodes[child].usage & filter)) &&
        (type == TYPE_ANY || nodes[child].type == TYPE_ANY || nodes[child].type == type))
        h->items[h->count++] = &nodes[child];
    *handle = h;
    return NO_ERROR;
}

EXPORT int WNetEnumResource(void *handle, int *count, void *buffer, int *bufferSize)
{
    ENUM_HANDLE *h = handle;
    char *lo, *hi;
    int n = 0, want;
    if (!h)
        return ERROR_INVALID_HANDLE;
    if (!count || !bufferSize || (!buffer && *bufferSize > 0))
        return ERROR_INVALID_PARAMETER;
    if (h->pos >= h->count)
        return ERROR_NO_MORE_ITEMS;

    want = *count; /* -1: as many as fit */
    lo = buffer;
    hi = (char *)buffer + *bufferSize;
    while (h->pos < h->count && (want < 0 || n < want)) {
        const NETRESOURCEW *r = h->items[h->pos];
        size_t need = entry_size(r);
        if ((size_t)(hi - lo) < need) {
            if (n == 0) {
                *bufferSize = (int)need;
                return ERROR_MORE_DATA;
            }
            break;
        }
        copy_entry(r, &lo, &hi);
        h->pos++;
        n++;
    }
    *count = n;
    return NO_ERROR;
}

EXPORT int WNetCloseEnum(void *handle)
{
    if (!handle)
        return ERROR_INVALID_HANDLE;
    free(handle);
    return NO_ERROR;
}

EXPORT int WNetGetNetworkInformation(const char *provider, NETINFOSTRUCT *info)
{
    if (!info || info->structure < sizeof *info)
        return ERROR_INVALID_PARAMETER;
    if (!same(provider, PROVIDER))
        return ERROR_BAD_PROVIDER;
    memset(info, 0, sizeof *info);
    info->structure = sizeof *info;
    info->providerVersion = 0x00010000;
    info->status = NO_ERROR; /* the network is running */
    info->netType = WNNC_NET_LANMAN_HIGH;
    info->printers = (uint32_t)-1;
    info->drives = (uint32_t)-1;
    return NO_ERROR;
}

EXPORT int WNetGetResourceParent(const NETRESOURCEW *resource, void *buffer, int *bufferSize)
{
    int node;
    const NETRESOURCEW *parent;
    char *lo, *hi;
    size_t need;
    if (!resource || !bufferSize || (!buffer && *bufferSize > 0))
        return ERROR_INVALID_PARAMETER;

    node = find_node(resource);
    if (node > NODE_PROVIDER)
        parent = &nodes[node - 1];
    else
        return ERROR_BAD_NET_NAME; /* the top, a share that does not exist, or unknown */

    need = entry_size(parent);
    if ((size_t)*bufferSize < need) {
        *bufferSize = (int)need;
        return ERROR_MORE_DATA;
    }
    lo = buffer;
    hi = (char *)buffer + *bufferSize;
    copy_entry(parent, &lo, &hi);
    return NO_ERROR;
}

EXPORT int WNetAddConnection2(const NETRESOURCEW *resource, const char *password, const char *userName, int flags)
{
    (void)password;
    (void)userName;
    (void)flags;
    if (!resource || !resource->remoteName)
        return ERROR_INVALID_PARAMETER;
    if (resource->localName && resource->localName[0])
        return ERROR_BAD_DEVICE; /* no drive letters here */
    if (find_node(resource) == NODE_SERVER) {
        __atomic_add_fetch(&connections, 1, __ATOMIC_SEQ_CST);
        return NO_ERROR;
    }
    if (is_share_path(resource->remoteName))
        return ERROR_BAD_NET_NAME; /* this machine shares nothing */
    return ERROR_BAD_NETPATH;
}

EXPORT int WNetCancelConnection2(const char *name, int flags, int force)
{
    int n;
    (void)flags;
    (void)force;
    if (!same(name, serverName))
        return ERROR_NOT_CONNECTED;
    n = __atomic_load_n(&connections, __ATOMIC_SEQ_CST);
    while (n > 0) {
        if (__atomic_compare_exchange_n(&connections, &n, n - 1, 0, __ATOMIC_SEQ_CST, __ATOMIC_SEQ_CST))
            return NO_ERROR;
    }
    return ERROR_NOT_CONNECTED;
}
