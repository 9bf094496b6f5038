/* Stand-in for the Konica Minolta CS-200 USB library (Kmsecs200.dll): one CS-200 at index 0 that
   measures the light STANDIN_XYZ. A measurement (MES) takes one second; MDR answers ER until then.
   Only the functions YokozunaProbe declares. Not the vendor's code. */
#include <string.h>
#include <time.h>
#include "light.h"

#define NO_ERROR 0
#define WRONG_INDEX (-1)
#define SEND_ERROR (-3)
#define MEASURE_SECONDS 1

static int opened;
static char command[64];
static double measured_at, Lv, x, y;

static double now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

int get_num(void) { return 1; }

int int_usb(int index)
{
    if (index != 0) return WRONG_INDEX;
    opened = 1;
    return NO_ERROR;
}

int end_usb(int index)
{
    if (index != 0) return WRONG_INDEX;
    opened = 0;
    return NO_ERROR;
}

int write64_usb(int index, const char *cmd, int timeout, int length)
{
    (void)timeout;
    if (index != 0 || !opened) return SEND_ERROR;
    if (length >= (int)sizeof command) length = sizeof command - 1;
    memcpy(command, cmd, length);
    command[length] = 0;
    if (strncmp(command, "MES", 3) == 0) {
        standin_xyY(&x, &y, &Lv);
        measured_at = now();
    }
    return length;
}

/* The reply to the last command: OK00 with its data, or ER while a measurement runs. */
int read64_usb(int index, char *data, int timeout, int length)
{
    char reply[128];
    (void)timeout;
    if (index != 0 || !opened) return SEND_ERROR;
    if (strncmp(command, "MES", 3) == 0)
        snprintf(reply, sizeof reply, "OK00,%03d\r\n", MEASURE_SECONDS);
    else if (strncmp(command, "MDR", 3) == 0 && now() - measured_at < MEASURE_SECONDS)
        snprintf(reply, sizeof reply, "ER10\r\n");
    else if (strncmp(command, "MDR", 3) == 0)
        snprintf(reply, sizeof reply, "OK00,%c,0,0,0,0,0,0,0,%.4f,%.4f,%.4f\r\n", command[4], Lv, x, y);
    else
        snprintf(reply, sizeof reply, "OK00\r\n");
    snprintf(data, length, "%s", reply);
    return (int)strlen(data);
}
