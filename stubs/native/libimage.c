/* Stands in for the printer's /system/usr/lib/libimage.so.0.0.0 (a device library, the image manager). The
 * stand-in printer prints an image straight from its file, so installing one only checks that it can be read. */
#include <unistd.h>

int imgInstallImage(const char *path)
{
    return path && access(path, R_OK) == 0 ? 0 : -1;
}

int imgUninstallImage(const char *path)
{
    (void)path;
    return 0;
}
