/* Stand-in for the Windows RPC runtime (rpcrt4.dll): the binding-handle functions that
 * ManagedRpc's NativeMethods declares, with real string-binding, handle, option and auth-info
 * bookkeeping and Windows' RPC_S_* status codes. It makes no network calls. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define RPC_S_OK 0
#define RPC_S_OUT_OF_MEMORY 14
#define RPC_S_INVALID_ARG 87
#define RPC_S_INVALID_STRING_BINDING 1700
#define RPC_S_INVALID_BINDING 1702
#define RPC_S_PROTSEQ_NOT_SUPPORTED 1703
#define RPC_S_UNKNOWN_AUTHN_SERVICE 1747
#define RPC_S_UNKNOWN_AUTHN_LEVEL 1748
#define OPTION_COUNT 16

typedef uint16_t wchar16;

typedef struct binding {
    struct binding *next;
    wchar16 *protseq, *address, *endpoint;
    uint64_t options[OPTION_COUNT];
    uint32_t authn_level, authn_svc;
    void *auth_identity;
} binding;

static binding *bindings;

static size_t wlen(const wchar16 *s) { size_t n = 0; while (s && s[n]) n++; return n; }

static wchar16 *wdup(const wchar16 *s, size_t n)
{
    wchar16 *d = malloc((n + 1) * sizeof(wchar16));
    if (d) { if (n) memcpy(d, s, n * sizeof(wchar16)); d[n] = 0; }
    return d;
}

static int wequals(const wchar16 *s, const char *a)
{
    size_t i = 0;
    for (; a[i]; i++) if (s[i] != (wchar16)a[i]) return 0;
    return s[i] == 0;
}

static binding *find(void *h)
{
    binding *b = bindings;
    while (b && b != h) b = b->next;
    return b;
}

static void append(wchar16 *d, size_t *n, const wchar16 *s) { size_t l = wlen(s); memcpy(d + *n, s, l * sizeof(wchar16)); *n += l; }

/* ObjUuid@ProtSeq:NetworkAddr[Endpoint,Options] */
int RpcStringBindingComposeW(wchar16 *uuid, wchar16 *protseq, wchar16 *address, wchar16 *endpoint, wchar16 *options, wchar16 **result)
{
    static const wchar16 at[] = { '@', 0 }, colon[] = { ':', 0 }, open[] = { '[', 0 }, comma[] = { ',', 0 }, close[] = { ']', 0 };
    size_t n = 0, size = wlen(uuid) + wlen(protseq) + wlen(address) + wlen(endpoint) + wlen(options) + 8;
    wchar16 *s;
    if (!result) return RPC_S_INVALID_ARG;
    if (!(s = malloc(size * sizeof(wchar16)))) return RPC_S_OUT_OF_MEMORY;
    if (wlen(uuid)) { append(s, &n, uuid); append(s, &n, at); }
    append(s, &n, protseq); append(s, &n, colon); append(s, &n, address);
    if (wlen(endpoint) || wlen(options)) {
        append(s, &n, open); append(s, &n, endpoint);
        if (wlen(options)) { append(s, &n, comma); append(s, &n, options); }
        append(s, &n, close);
    }
    s[n] = 0;
    *result = s;
    return RPC_S_OK;
}

int RpcBindingFromStringBindingW(wchar16 *text, void **handle)
{
    static const char *known[] = { "ncacn_ip_tcp", "ncacn_np", "ncalrpc", "ncacn_http", "ncadg_ip_udp", 0 };
    size_t i = 0, start, colon, n = wlen(text);
    binding *b;
    int k;
    if (!text || !handle) return RPC_S_INVALID_ARG;
    for (start = 0; start < n && text[start] != '@'; start++);
    start = start < n ? start + 1 : 0;
    for (colon = start; colon < n && text[colon] != ':'; colon++);
    if (colon >= n || colon == start) return RPC_S_INVALID_STRING_BINDING;
    if (!(b = calloc(1, sizeof(binding)))) return RPC_S_OUT_OF_MEMORY;
    b->protseq = wdup(text + start, colon - start);
    for (k = 0; known[k] && !wequals(b->protseq, known[k]); k++);
    if (!known[k]) { free(b->protseq); free(b); return RPC_S_PROTSEQ_NOT_SUPPORTED; }
    for (i = colon + 1; i < n && text[i] != '['; i++);
    b->address = wdup(text + colon + 1, i - colon - 1);
    if (i < n) {
        size_t e = i + 1;
        while (e < n && text[e] != ',' && text[e] != ']') e++;
        if (e >= n) { free(b->address); free(b->protseq); free(b); return RPC_S_INVALID_STRING_BINDING; }
        b->endpoint = wdup(text + i + 1, e - i - 1);
    }
    b->next = bindings;
    bindings = b;
    *handle = b;
    return RPC_S_OK;
}

int RpcStringFreeW(wchar16 **s)
{
    if (!s) return RPC_S_INVALID_ARG;
    free(*s);
    *s = 0;
    return RPC_S_OK;
}

int RpcBindingSetAuthInfoW(void *handle, wchar16 *principal, uint32_t level, uint32_t svc, void *identity, uint32_t authz)
{
    binding *b = find(handle);
    if (!b) return RPC_S_INVALID_BINDING;
    if (level > 6) return RPC_S_UNKNOWN_AUTHN_LEVEL;
    if (svc != 0 && svc != 9 && svc != 10 && svc != 14 && svc != 16 && svc != 0xffffffffu) return RPC_S_UNKNOWN_AUTHN_SERVICE;
    b->authn_level = level;
    b->authn_svc = svc;
    b->auth_identity = identity;
    return RPC_S_OK;
}

int RpcBindingSetOption(void *handle, uint32_t option, uint64_t value)
{
    binding *b = find(handle);
    if (!b) return RPC_S_INVALID_BINDING;
    if (option >= OPTION_COUNT) return RPC_S_INVALID_ARG;
    b->options[option] = value;
    return RPC_S_OK;
}

int RpcBindingFree(void **handle)
{
    binding **p = &bindings, *b;
    if (!handle) return RPC_S_INVALID_ARG;
    while (*p && *p != *handle) p = &(*p)->next;
    if (!(b = *p)) return RPC_S_INVALID_BINDING;
    *p = b->next;
    free(b->protseq); free(b->address); free(b->endpoint); free(b);
    *handle = 0;
    return RPC_S_OK;
}
