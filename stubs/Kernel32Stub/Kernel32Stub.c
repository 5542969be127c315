/*
 * Stand-in for the two performance-counter entries of Windows' Kernel32.dll that syroto's
 * HiPerfTimer calls. Machines that are not Windows lack them, so the build compiles this file
 * there and syroto.dll.config maps Kernel32.dll's QueryPerformanceCounter and
 * QueryPerformanceFrequency here for Mono. Both return a Win32 BOOL: non-zero on success.
 */
#include <stdint.h>
#include <time.h>

/* A monotonic counter in nanoseconds. */
int32_t QueryPerformanceCounter(int64_t *count)
{
    struct timespec now;
    if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
        return 0;
    *count = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
    return 1;
}

/* Counts per second of QueryPerformanceCounter. */
int32_t QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}
