/* Stand-in for kernel32.dll: only the four loader calls AxHostNET makes, on the dynamic loader. */
#include <dlfcn.h>

void *LoadLibrary(const char *name) { return dlopen(name, RTLD_NOW); }

/* The handle of a module already loaded under that name, without adding a reference. */
void *GetModuleHandle(const char *name)
{
    void *module = dlopen(name, RTLD_NOW | RTLD_NOLOAD);
    if (module)
        dlclose(module);
    return module;
}

void *GetProcAddress(void *module, const char *name) { return dlsym(module, name); }

int FreeLibrary(void *module) { return dlclose(module) == 0; }
