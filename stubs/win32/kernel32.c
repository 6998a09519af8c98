/* Stand-in for Windows' kernel32.dll: only the functions that the project's DllImports call.
 * The console window is the process's own window, as user32's stand-in names it. */
#include <stdint.h>
#include <unistd.h>

intptr_t GetConsoleWindow(void) { return ((intptr_t)getpid() << 4) | 1; }

/* The local Bluetooth radio's handle (bluetoothapis.c) answers IOCTL_BTH_GET_LOCAL_INFO with a
 * BTH_LOCAL_RADIO_INFO of a Bluetooth 4.0 radio: LMP version 6, the LE feature bit (38) set. */
#include <string.h>
int DeviceIoControl(intptr_t device, uint32_t code, void *in, uint32_t inSize, unsigned char *out, uint32_t outSize, uint32_t *returned, void *overlapped)
{
    uint64_t features = (uint64_t)1 << 38;
    if (device != 0xB7 || code != 0x00410000 || outSize < 296) return 0;
    memset(out, 0, 296);
    memcpy(out + 280, &features, sizeof features);
    out[292] = 6;
    *returned = 296;
    return 1;
}
int CloseHandle(intptr_t handle) { return 1; }

/* The user's locale is the one the environment names (LC_ALL, LC_MESSAGES or LANG, as "da_DK.UTF-8");
 * with none set, or the C/POSIX locale, it is en_US. GetUserDefaultLCID answers LOCALE_USER_DEFAULT, and
 * GetLocaleInfo gives its LOCALE_SNAME ("da-DK") in UTF-16; for anything else the call fails. */
#include <stdlib.h>
uint32_t GetUserDefaultLCID(void) { return 0x0400; }
int GetLocaleInfoW(uint32_t lcid, uint32_t type, uint16_t *data, int size)
{
    const char *names[] = { "LC_ALL", "LC_MESSAGES", "LANG" }, *locale = NULL;
    int i, n = 0;
    for (i = 0; i < 3 && (locale == NULL || *locale == '\0'); i++) locale = getenv(names[i]);
    if (lcid != 0x0400 || type != 0x5c) return 0;
    if (locale == NULL || *locale == '\0' || !strncmp(locale, "C.", 2) || !strcmp(locale, "C") || !strcmp(locale, "POSIX")) locale = "en_US";
    for (; locale[n] != '\0' && locale[n] != '.' && locale[n] != '@'; n++) {
        if (n + 1 >= size) return 0;
        data[n] = locale[n] == '_' ? '-' : (unsigned char)locale[n];
    }
    data[n] = 0;
    return n + 1;
}
