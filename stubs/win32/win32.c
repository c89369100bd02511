/*
 * Stand-in for the Windows host calls that ingIOLib makes (kernel32.dll and user32.dll),
 * for running under Mono on Linux; ingIOLib.dll.config maps both DLL names to this library.
 *   kernel32: LoadLibrary, GetProcAddress, FreeLibrary over dlopen, dlsym, dlclose.
 *   user32:   RegisterDeviceNotification hands out a registration handle that
 *             UnregisterDeviceNotification releases; no device message is ever sent here.
 */
#include <dlfcn.h>
#include <stdlib.h>

void *LoadLibrary(const char *path)
{
    return dlopen(path, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *name)
{
    return module ? dlsym(module, name) : NULL;
}

int FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}

void *RegisterDeviceNotification(void *recipient, const void *filter, int flags)
{
    return recipient && filter ? malloc(1) : NULL;
}

int UnregisterDeviceNotification(void *handle)
{
    free(handle);
    return handle != NULL;
}
