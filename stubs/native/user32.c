/* Stand-in for user32.dll (Windows window manager) under Mono on Linux: only the function the
   setup tool imports. There is no Windows window manager here, so bringing a window to the
   front is reported as done for any real window handle. */
#include <stdint.h>

int SetForegroundWindow(intptr_t hwnd)
{
    return hwnd != 0;
}
