/* Stand-in for COM initialisation in ole32.dll (CoInitialize / CoUninitialize), called by the setup tool's
 * BROWSE_FOR_FOLDER around the folder picker, and CoTaskMemFree, which releases the picker's item
 * id list. There is no COM here and the caller ignores the result: CoInitialize answers S_OK (0),
 * CoUninitialize does nothing. */
#include <stdint.h>

int CoInitialize(uint32_t reserved)
{
    (void)reserved;
    return 0;
}

void CoUninitialize(void)
{
}

/* The shell32 stand-in's id lists are not allocated per call: each is the index of a folder in its
 * table, shared by every id list of that folder, so there is nothing to release. */
void CoTaskMemFree(int32_t pidl)
{
    (void)pidl;
}
