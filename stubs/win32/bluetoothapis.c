/* Stand-in for Windows' BluetoothApis.dll (the classic Win32 Bluetooth API): only the functions
 * the project's DllImports call. This machine has one local radio, switched on; its handle answers
 * kernel32's DeviceIoControl(IOCTL_BTH_GET_LOCAL_INFO) (see kernel32.c). SIMULATED_BLUETOOTH=off
 * switches it off (not connectable), SIMULATED_BLUETOOTH=none takes it away. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static int setting(const char *value)
{
    const char *bluetooth = getenv("SIMULATED_BLUETOOTH");
    return bluetooth != 0 && strcmp(bluetooth, value) == 0;
}

#define RADIO_HANDLE ((intptr_t)0xB7)
#define FIND_HANDLE ((intptr_t)0xF1)

typedef struct { uint32_t dwSize; } BLUETOOTH_FIND_RADIO_PARAMS;

intptr_t BluetoothFindFirstRadio(const BLUETOOTH_FIND_RADIO_PARAMS *params, intptr_t *radio)
{
    if (params == 0 || params->dwSize != sizeof(BLUETOOTH_FIND_RADIO_PARAMS) || setting("none")) return 0;
    *radio = RADIO_HANDLE;
    return FIND_HANDLE;
}

int BluetoothFindRadioClose(intptr_t find) { return find == FIND_HANDLE; }

int BluetoothIsConnectable(intptr_t radio) { return radio == RADIO_HANDLE && !setting("off"); }
