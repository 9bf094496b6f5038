/* Stand-in for the X-Rite i1Pro SDK (i1Pro64.dll): one i1Pro that measures the light STANDIN_XYZ.
   Only the functions YokozunaProbe declares. Not the vendor's code. */
#include <string.h>
#include <stdint.h>
#include "light.h"

enum { eNoError = 0, eInvalidHandle = 9, eDeviceNotOpen = 11, eDeviceNotCalibrated = 13,
       eNoDataAvailable = 14, eDeviceAlreadyOpen = 20 };
enum { eButtonNotPressed = 1001 };
enum { eInvalidConnectionHandle = 0, eI1ProClosed = 1, eI1ProOpen = 3 };

/* The project loads this library under two names, so two copies may be loaded: all state lives
   behind the device handle, which either copy accepts. */
#define MAGIC 0x69317072
static struct device { int magic, open, calibrated, measured; char colorSpace[32]; double X, Y, Z; } the_device = { MAGIC };
static void *devices[1] = { &the_device };

static struct device *dev(void *h) { return h && ((struct device *)h)->magic == MAGIC ? h : NULL; }

int I1_GetDevices(void ***list, uint64_t *count) { *list = devices; *count = 1; return eNoError; }

int I1_OpenDevice(void *h)
{
    struct device *d = dev(h);
    if (!d) return eInvalidHandle;
    if (d->open) return eDeviceAlreadyOpen;
    d->open = 1;
    return eNoError;
}

int I1_CloseDevice(void *h)
{
    struct device *d = dev(h);
    if (!d) return eInvalidHandle;
    d->open = d->calibrated = d->measured = 0;
    return eNoError;
}

int I1_GetConnectionStatus(void *h)
{
    struct device *d = dev(h);
    return !d ? eInvalidConnectionHandle : d->open ? eI1ProOpen : eI1ProClosed;
}

int I1_SetOption(void *h, const char *key, const char *value)
{
    struct device *d = dev(h);
    if (!d) return eInvalidHandle;
    if (strcmp(key, "ColorSpaceDescription.Type") == 0) snprintf(d->colorSpace, sizeof d->colorSpace, "%s", value);
    return eNoError;
}

int I1_Calibrate(void *h)
{
    struct device *d = dev(h);
    if (!d) return eInvalidHandle;
    if (!d->open) return eDeviceNotOpen;
    d->calibrated = 1;
    return eNoError;
}

int I1_TriggerMeasurement(void *h)
{
    struct device *d = dev(h);
    if (!d) return eInvalidHandle;
    if (!d->open) return eDeviceNotOpen;
    if (!d->calibrated) return eDeviceNotCalibrated;
    standin_light(&d->X, &d->Y, &d->Z);
    d->measured = 1;
    return eNoError;
}

/* The last measurement in the colour space set by ColorSpaceDescription.Type (CIExyY or XYZ). */
int I1_GetTriStimulus(void *h, float *data, int key)
{
    struct device *d = dev(h);
    double sum;
    (void)key;
    if (!d) return eInvalidHandle;
    if (!d->measured) return eNoDataAvailable;
    sum = d->X + d->Y + d->Z;
    if (strcmp(d->colorSpace, "CIExyY") == 0) {
        data[0] = (float)(sum > 0 ? d->X / sum : 0);
        data[1] = (float)(sum > 0 ? d->Y / sum : 0);
        data[2] = (float)d->Y;
    } else {
        data[0] = (float)d->X; data[1] = (float)d->Y; data[2] = (float)d->Z;
    }
    return eNoError;
}

int I1_GetButtonPressedD(void *h) { (void)h; return eButtonNotPressed; }
