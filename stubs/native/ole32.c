/* Stand-in for COM initialisation in ole32.dll (CoInitialize / CoUninitialize), called by 001's
 * BROWSE_FOR_FOLDER around the folder picker. There is no COM here and the caller ignores the
 * result: CoInitialize answers S_OK (0), CoUninitialize does nothing. */
#include <stdint.h>

int CoInitialize(uint32_t reserved)
{
    (void)reserved;
    return 0;
}

void CoUninitialize(void)
{
}
