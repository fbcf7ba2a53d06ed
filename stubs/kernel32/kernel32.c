/*
 * Stand-in for the two kernel32.dll calls the game plug-in makes to read the settings the desktop app shares
 * (OpenFileMapping, MapViewOfFile), for Linux under Mono. A named mapping is the shared-memory object of the same
 * name (/dev/shm/<name>, '\' and '/' turned into '_'); the host example writes the settings there.
 * Mono reaches this library through the plug-in's dllmap (EyeTrackingPlugin.dll.config).
 */
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <sys/mman.h>
#include <unistd.h>

/* Returns the open object's descriptor as the handle, or -1 (an invalid handle) when no such mapping exists. */
intptr_t OpenFileMapping(uint32_t desiredAccess, int32_t inheritHandle, const char *name)
{
    char path[256];
    int i = snprintf(path, sizeof path, "/%s", name ? name : "");
    if (i <= 1 || i >= (int)sizeof path)
        return -1;
    for (i = 1; path[i]; i++)
        if (path[i] == '/' || path[i] == '\\')
            path[i] = '_';
    return shm_open(path, O_RDWR, 0);
}

/* Maps numberOfBytes of the object from the given offset, read and write, shared; NULL on failure. */
void *MapViewOfFile(intptr_t fileMapping, uint32_t desiredAccess, uint32_t offsetHigh, uint32_t offsetLow, uintptr_t numberOfBytes)
{
    off_t offset = (off_t)(((uint64_t)offsetHigh << 32) | offsetLow);
    void *view = mmap(NULL, numberOfBytes, PROT_READ | PROT_WRITE, MAP_SHARED, (int)fileMapping, offset);
    return view == MAP_FAILED ? NULL : view;
}
