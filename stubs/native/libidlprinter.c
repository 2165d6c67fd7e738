/* Stands in for the printer's /system/usr/lib/libidlprinter.so (a device library): the user the program's
 * printer calls act as, kept for the process. */
#include <stdio.h>

static char current_user[64] = "user";

int idlSecSetUser(const char *name)
{
    if (!name)
        return -1;
    snprintf(current_user, sizeof current_user, "%s", name);
    return 0;
}

int idlSecGetUser(char *buf, int size)
{
    if (!buf || size <= 0)
        return -1;
    snprintf(buf, size, "%s", current_user);
    return 0;
}
