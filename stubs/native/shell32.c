/* Stand-in for the Windows shell's folder picker in shell32.dll (SHBrowseForFolder and
 * SHGetPathFromIDList), used by the setup tool's BROWSE_FOR_FOLDER. No dialog is shown: the folder "chosen"
 * is the one named in the environment variable TALRIVIA_BROWSE_FOLDER; when it is unset or empty
 * the user is taken to have chosen nothing (0). An item id list is a small positive handle into a
 * table of the distinct folders chosen so far. */
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <pthread.h>

#define MAX_PATH 260
#define MAX_PIDLS 256

static char *pidl_paths[MAX_PIDLS];
static pthread_mutex_t pidl_lock = PTHREAD_MUTEX_INITIALIZER;

/* The BROWSEINFO argument (dialog owner, title, flags) only matters to a real dialog. */
int SHBrowseForFolder(void *browse_info)
{
    const char *folder = getenv("TALRIVIA_BROWSE_FOLDER");
    int i, pidl = 0;
    (void)browse_info;
    if (folder == NULL || folder[0] == 0)
        return 0;
    pthread_mutex_lock(&pidl_lock);
    for (i = 0; i < MAX_PIDLS; i++)
    {
        if (pidl_paths[i] == NULL)
            pidl_paths[i] = strdup(folder);
        if (strcmp(pidl_paths[i], folder) == 0)
        {
            pidl = i + 1;
            break;
        }
    }
    pthread_mutex_unlock(&pidl_lock);
    return pidl;
}

/* Copies the folder of the id list into path (MAX_PATH chars); 1 on success, 0 for an unknown id. */
int SHGetPathFromIDList(intptr_t pidl, char *path)
{
    int i = (int)(uint32_t)pidl - 1, ok = 0;
    if (path == NULL)
        return 0;
    path[0] = 0;
    pthread_mutex_lock(&pidl_lock);
    if (i >= 0 && i < MAX_PIDLS && pidl_paths[i] != NULL)
    {
        strncpy(path, pidl_paths[i], MAX_PATH - 1);
        path[MAX_PATH - 1] = 0;
        ok = 1;
    }
    pthread_mutex_unlock(&pidl_lock);
    return ok;
}
