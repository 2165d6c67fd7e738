/* Stands in for the printer's /usr/bin/beep (a device program): sounds the bell of the terminal it runs on. */
#include <stdio.h>

int main(void)
{
    fputs("\a", stdout);
    fflush(stdout);
    return 0;
}
