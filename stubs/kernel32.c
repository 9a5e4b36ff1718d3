/* Stand-in for kernel32's LoadLibraryW and FreeLibrary on non-Windows systems, over dlopen and
 * dlclose. IntraOralUsbSDK's App.config maps kernel32.dll to this library (libkernel32.so). */
#include <dlfcn.h>
#include <stdint.h>

void *LoadLibraryW(const uint16_t *name)
{
    char path[4096];
    size_t i;

    for (i = 0; name[i] != 0 && i < sizeof path - 1; i++)
        path[i] = (char)name[i];
    path[i] = 0;
    return dlopen(path, RTLD_NOW);
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}
