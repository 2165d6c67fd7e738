/* Stands in for the printer's /system/usr/bin/pwauth (a device program): checks the password read from stdin
 * for the user named by the argument against the printer's accounts, /system/etc/pwauth.users ("name:password"
 * lines). Exit code 0 when they match, 1 when not, 2 on a usage or file error. */
#include <stdio.h>
#include <string.h>

static void chomp(char *s)
{
    s[strcspn(s, "\r\n")] = '\0';
}

int main(int argc, char **argv)
{
    char password[256] = "", line[512];
    FILE *users;
    if (argc != 2)
        return 2;
    if (!fgets(password, sizeof password, stdin))
        password[0] = '\0';
    chomp(password);
    users = fopen("/system/etc/pwauth.users", "r");
    if (!users)
        return 2;
    while (fgets(line, sizeof line, users)) {
        char *colon = strchr(line, ':');
        chomp(line);
        if (!colon)
            continue;
        *colon = '\0';
        if (strcmp(line, argv[1]) == 0 && strcmp(colon + 1, password) == 0) {
            fclose(users);
            return 0;
        }
    }
    fclose(users);
    return 1;
}
