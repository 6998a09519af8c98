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
