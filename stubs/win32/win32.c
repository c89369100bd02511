/*
 * Stand-in for the Windows host calls that ingIOLib makes (kernel32.dll and user32.dll),
 * for running under Mono on Linux; ingIOLib.dll.config maps both DLL names to this library.
 *   kernel32: LoadLibrary, GetProcAddress, FreeLibrary over dlopen, dlsym, dlclose.
 *             A bare file name is looked for first in the application's folder, taken as the
 *             folder of this library (beside ingIOLib.dll), then by dlopen's own search.
 *   user32:   RegisterDeviceNotification hands out a registration handle that
 *             UnregisterDeviceNotification releases; no device message is ever sent here.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

void *LoadLibrary(const char *path)
{
    Dl_info self;
    if (!strchr(path, '/') && !strchr(path, '\\') && dladdr((void *)LoadLibrary, &self) && self.dli_fname)
    {
        const char *slash = strrchr(self.dli_fname, '/');
        char local[PATH_MAX];
        void *module;
        if (slash && snprintf(local, sizeof local, "%.*s/%s", (int)(slash - self.dli_fname), self.dli_fname, path) < (int)sizeof local
            && (module = dlopen(local, RTLD_NOW)))
            return module;
    }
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
