/* Stands in for the printer's /system/usr/lib/libwebsupport.so (a device library): the printer's identity
 * (serial number, configuration number, product name) and its font installer. The identity comes from the
 * stand-in printer's settings file, the one stubs/Intermec.Printer reads ($INTERMEC_PRINTER_SETTINGS, else
 * /home/user/.intermec-printer.ini), keys "Serial Number", "Configuration Number" and "Product Name"; without
 * them the serial number is the start of this machine's /etc/machine-id and the product a "PX4i".
 * Fonts: the stand-in printer prints with the .ttf files in /home/user/fonts, so installing one only checks
 * that it can be read. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <unistd.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* Copies the setting's value into buf; returns 0 when the file has it, -1 otherwise. */
static int setting(const char *key, char *buf, int size)
{
    const char *path = getenv("INTERMEC_PRINTER_SETTINGS");
    char line[512];
    int found = -1;
    FILE *f = fopen(path && *path ? path : "/home/user/.intermec-printer.ini", "r");
    if (!f)
        return -1;
    while (found < 0 && fgets(line, sizeof line, f)) {
        char *eq = strchr(line, '='), *name = trim(line);
        if (!eq || *name == '#')
            continue;
        *eq = '\0';
        if (strcmp(trim(name), key) == 0) {
            snprintf(buf, size, "%s", trim(eq + 1));
            found = 0;
        }
    }
    fclose(f);
    return found;
}

static int copy_out(const char *value, char *buf, int size)
{
    if (!buf || size <= 0)
        return -1;
    snprintf(buf, size, "%s", value);
    return 0;
}

int wsCfgInit(const char *user, const char *password)
{
    (void)user; (void)password;
    return 1;
}

int wsCfgCleanup(int handle, const char *user, const char *password)
{
    (void)handle; (void)user; (void)password;
    return 0;
}

void wsShmInit(void)
{
}

void wsShmCleanup(void)
{
}

int wsShmGetPrinterSerialNum(int handle, char *buf, int size)
{
    char value[128] = "";
    (void)handle;
    if (setting("Serial Number", value, sizeof value) != 0) {
        FILE *f = fopen("/etc/machine-id", "r");
        if (!f || !fgets(value, 11, f))
            snprintf(value, sizeof value, "%ld", gethostid());
        if (f)
            fclose(f);
    }
    return copy_out(trim(value), buf, size);
}

int wsShmGetPrinterConfigNum(int handle, char *buf, int size)
{
    char value[128] = "0";
    (void)handle;
    setting("Configuration Number", value, sizeof value);
    return copy_out(value, buf, size);
}

int wsGetProductName(int handle, char *buf, int size)
{
    char value[128] = "PX4i";
    (void)handle;
    setting("Product Name", value, sizeof value);
    return copy_out(value, buf, size);
}

/* Installs a font file: 0 when it can be read, -1 otherwise. */
int wsAutoInstall(const char *path)
{
    return path && access(path, R_OK) == 0 ? 0 : -1;
}

/* Uninstalls the fonts of a folder; nothing is kept beside the files themselves. */
int wsAutoUnInstall(const char *path)
{
    (void)path;
    return 0;
}
