/* Stand-in for Windows' shell32.dll: SHGetSpecialFolderPath for the two common folders that
 * Going9Command's AddShortcut asks for, taken from the ProgramData and PUBLIC environment
 * variables. Built as libshell32.so beside the program, where Mono's DllImport("shell32.dll")
 * finds it. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <sys/stat.h>

#define CSIDL_COMMON_PROGRAMS 0x17
#define CSIDL_COMMON_DESKTOPDIRECTORY 0x19
#define MAX_PATH 260

static int make_dirs(char *path)
{
    char *c;
    for (c = path + 1; *c; c++) {
        if (*c == '/') {
            *c = 0;
            if (mkdir(path, 0755) != 0 && errno != EEXIST) {
                *c = '/';
                return 0;
            }
            *c = '/';
        }
    }
    return mkdir(path, 0755) == 0 || errno == EEXIST;
}

int SHGetSpecialFolderPath(void *hwndOwner, char *lpszPath, int nFolder, int fCreate)
{
    const char *base, *rest;
    char path[4096];
    (void)hwndOwner;
    if (nFolder == CSIDL_COMMON_PROGRAMS) {
        base = getenv("ProgramData");
        rest = "/Microsoft/Windows/Start Menu/Programs";
    } else if (nFolder == CSIDL_COMMON_DESKTOPDIRECTORY) {
        base = getenv("PUBLIC");
        rest = "/Desktop";
    } else {
        return 0;
    }
    if (!base || !*base)
        return 0;
    snprintf(path, sizeof path, "%s%s", base, rest);
    if (strlen(path) >= MAX_PATH)
        return 0;
    if (fCreate && !make_dirs(path))
        return 0;
    strcpy(lpszPath, path);
    return 1;
}
