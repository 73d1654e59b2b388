/* Stand-in for COM initialisation in ole32.dll (CoInitialize / CoUninitialize), called by 001's
 * BROWSE_FOR_FOLDER around the folder picker. There is no COM here: it only counts the calls per
 * thread and answers S_OK (0) for the first initialisation on a thread, S_FALSE (1) after that. */
#include <stdint.h>

static __thread int com_init_count;

int CoInitialize(uint32_t reserved)
{
    (void)reserved;
    return com_init_count++ == 0 ? 0 : 1;
}

void CoUninitialize(void)
{
    if (com_init_count > 0)
        com_init_count--;
}
