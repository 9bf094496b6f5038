/* Stand-in for the JETI radiometric SDK (jeti_radio_ex64.dll) over the core stand-in's devices.
   Only the functions YokozunaProbe declares. Not the vendor's code. */
#include "jeti.h"

uint32_t JETI_MeasureEx(uint64_t handle, float tint, uint16_t aver, uint32_t step)
{
    struct jeti_device *d = jeti_device(handle);
    (void)tint; (void)step;
    if (!d) return JETI_INVALID_HANDLE;
    if (aver < 1) return JETI_ERROR_PARAMETER;
    standin_light(&d->X, &d->Y, &d->Z);
    d->measured = 1;
    return 0;
}

/* The measurement is done when it is asked for. */
uint32_t JETI_MeasureStatusEx(uint64_t handle, int32_t *busy)
{
    if (!jeti_device(handle)) return JETI_INVALID_HANDLE;
    *busy = 0;
    return 0;
}

uint32_t JETI_MeasureBreakEx(uint64_t handle)
{
    struct jeti_device *d = jeti_device(handle);
    if (!d) return JETI_INVALID_HANDLE;
    d->measured = 0;
    return 0;
}

static struct jeti_device *measured(uint64_t handle)
{
    struct jeti_device *d = jeti_device(handle);
    return d && d->measured ? d : NULL;
}

uint32_t JETI_PhotoEx(uint64_t handle, float *Y)
{
    struct jeti_device *d = measured(handle);
    if (!d) return JETI_MEASURE_FAIL;
    *Y = (float)d->Y;
    return 0;
}

uint32_t JETI_ChromxyEx(uint64_t handle, float *x, float *y)
{
    struct jeti_device *d = measured(handle);
    double sum;
    if (!d) return JETI_MEASURE_FAIL;
    sum = d->X + d->Y + d->Z;
    *x = (float)(sum > 0 ? d->X / sum : 0);
    *y = (float)(sum > 0 ? d->Y / sum : 0);
    return 0;
}

uint32_t JETI_ChromXYZEx(uint64_t handle, float *X, float *Y, float *Z)
{
    struct jeti_device *d = measured(handle);
    if (!d) return JETI_MEASURE_FAIL;
    *X = (float)d->X; *Y = (float)d->Y; *Z = (float)d->Z;
    return 0;
}
