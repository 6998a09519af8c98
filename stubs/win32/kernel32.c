/* Stand-in for Windows' kernel32.dll: only the functions that the project's DllImports call.
 * The console window is the process's own window, as user32's stand-in names it. */
#include <stdint.h>
#include <unistd.h>

intptr_t GetConsoleWindow(void) { return ((intptr_t)getpid() << 4) | 1; }
