/* Stand-in for AxHost.dll, not an ActiveX host: _CreateObjectAx@8 (see AxHost.ld) gives a bare
   COM IUnknown for a CLSID in braces or a ProgID, and NULL for any other name. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct Object Object;
struct Vtbl {
    int32_t (*QueryInterface)(Object *self, const void *iid, void **out);
    uint32_t (*AddRef)(Object *self);
    uint32_t (*Release)(Object *self);
};
struct Object { const struct Vtbl *vtbl; uint32_t refs; };

static const unsigned char IID_IUnknown[16] = { [8] = 0xC0, [15] = 0x46 };

static uint32_t AddRef(Object *self) { return ++self->refs; }

static uint32_t Release(Object *self)
{
    uint32_t refs = --self->refs;
    if (refs == 0)
        free(self);
    return refs;
}

static int32_t QueryInterface(Object *self, const void *iid, void **out)
{
    if (memcmp(iid, IID_IUnknown, sizeof IID_IUnknown) != 0) {
        *out = NULL;
        return (int32_t)0x80004002; /* E_NOINTERFACE */
    }
    AddRef(self);
    *out = self;
    return 0;
}

static const struct Vtbl vtbl = { QueryInterface, AddRef, Release };

static int is_hex(uint16_t c) { return (c >= '0' && c <= '9') || ((c | 0x20) >= 'a' && (c | 0x20) <= 'f'); }
static int is_letter(uint16_t c) { return (c | 0x20) >= 'a' && (c | 0x20) <= 'z'; }

static int well_formed(const uint16_t *name)
{
    static const char clsid[] = "{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}";
    size_t n = 0, i;
    while (name && name[n])
        n++;
    if (n > 0 && name[0] == '{') {
        if (n != sizeof clsid - 1)
            return 0;
        for (i = 0; i < n; i++)
            if (clsid[i] == 'x' ? !is_hex(name[i]) : name[i] != clsid[i])
                return 0;
        return 1;
    }
    if (n == 0 || n > 39 || !is_letter(name[0]))
        return 0;
    for (i = 0; i < n; i++)
        if (!is_letter(name[i]) && !(name[i] >= '0' && name[i] <= '9') && name[i] != '.')
            return 0;
    return 1;
}

void *CreateObjectAx(const uint16_t *name, uint32_t flags)
{
    Object *object;
    (void)flags;
    if (!well_formed(name) || !(object = malloc(sizeof *object)))
        return NULL;
    object->vtbl = &vtbl;
    object->refs = 1;
    return object;
}
