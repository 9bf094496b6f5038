/* Stand-in for the JETI core SDK (jeti_core64.dll): one specbos 1211 and one spectraval 1501/1511
   on USB, measuring the light STANDIN_XYZ; STANDIN_FLICKER=Hz,percent modulates it.
   Only the functions YokozunaProbe declares. Not the vendor's code. */
#include <string.h>
#include <stdint.h>
#include "jeti.h"

struct jeti_device jeti_devices[JETI_DEVICES] = {
    { 2, "SB1211-0001" },
    { 3, "SV1511-0001" },
};

struct jeti_device *jeti_device(uint64_t handle)
{
    if (handle < 1 || handle > JETI_DEVICES || !jeti_devices[handle - 1].open) return NULL;
    return &jeti_devices[handle - 1];
}

uint32_t JETI_GetNumDevices(uint32_t *count) { *count = JETI_DEVICES; return 0; }

uint32_t JETI_GetDeviceInfo(uint32_t num, uint8_t *connType, uint8_t *deviceType, char *serial,
                            uint16_t *comPort, uint32_t *baudrate, char *ip, char *usbSerial, uint64_t *btAddress)
{
    if (num >= JETI_DEVICES) return JETI_INVALID_NUMBER;
    *connType = 0; /* USB */
    *deviceType = jeti_devices[num].type;
    strcpy(serial, jeti_devices[num].serial);
    strcpy(usbSerial, jeti_devices[num].serial);
    ip[0] = 0;
    *comPort = 0; *baudrate = 0; *btAddress = 0;
    return 0;
}

uint32_t JETI_OpenDevice(uint32_t num, uint64_t *handle)
{
    if (num >= JETI_DEVICES) return JETI_INVALID_NUMBER;
    jeti_devices[num].open = 1;
    *handle = num + 1;
    return 0;
}

/* No device is on a COM port. */
uint32_t JETI_OpenCOMDevice(uint32_t port, uint32_t baudrate, uint64_t *handle)
{
    (void)port; (void)baudrate; (void)handle;
    return JETI_ERROR_OPEN_PORT;
}

uint32_t JETI_CloseDevice(uint64_t handle)
{
    struct jeti_device *d = jeti_device(handle);
    if (!d) return JETI_INVALID_HANDLE;
    d->open = d->measured = 0;
    return 0;
}

uint32_t JETI_GetDeviceType(uint64_t handle, uint8_t *type)
{
    struct jeti_device *d = jeti_device(handle);
    if (!d) return JETI_INVALID_HANDLE;
    *type = d->type;
    return 0;
}

/* Both stand-ins have the optical trigger. */
uint32_t JETI_GetOptTrigg(uint64_t handle, int32_t *option)
{
    if (!jeti_device(handle)) return JETI_INVALID_HANDLE;
    *option = 1;
    return 0;
}

uint32_t JETI_GetFlickerFreq(uint64_t handle, float *freq, uint32_t *warning)
{
    double hz = 0, percent = 0;
    const char *s = getenv("STANDIN_FLICKER");
    if (!jeti_device(handle)) return JETI_INVALID_HANDLE;
    if (s) sscanf(s, "%lf,%lf", &hz, &percent);
    *freq = percent > 0 ? (float)hz : 0;
    *warning = percent > 0 ? 0 : 11; /* no modulation */
    return 0;
}

uint32_t JETI_SetSyncMode(uint64_t handle, uint8_t mode)
{
    struct jeti_device *d = jeti_device(handle);
    if (!d) return JETI_INVALID_HANDLE;
    if (mode > 1) return JETI_ERROR_PARAMETER;
    d->syncMode = mode;
    return 0;
}

uint32_t JETI_GetSyncMode(uint64_t handle, uint8_t *mode)
{
    struct jeti_device *d = jeti_device(handle);
    if (!d) return JETI_INVALID_HANDLE;
    *mode = d->syncMode;
    return 0;
}

uint32_t JETI_SetSyncFreq(uint64_t handle, float freq)
{
    struct jeti_device *d = jeti_device(handle);
    if (!d) return JETI_INVALID_HANDLE;
    d->syncFreq = freq;
    return 0;
}

uint32_t JETI_GetSyncFreq(uint64_t handle, float *freq)
{
    struct jeti_device *d = jeti_device(handle);
    if (!d) return JETI_INVALID_HANDLE;
    *freq = d->syncFreq;
    return 0;
}
