/* Shared state of the JETI SDK stand-ins (core and radio_ex). */
#ifndef STANDIN_JETI_H
#define STANDIN_JETI_H
#include <stdint.h>
#include "light.h"

#define JETI_DEVICES 2
#define JETI_ERROR_OPEN_PORT 2
#define JETI_ERROR_PARAMETER 13
#define JETI_INVALID_NUMBER 19
#define JETI_INVALID_HANDLE 21
#define JETI_MEASURE_FAIL 32

struct jeti_device {
    uint8_t type;
    const char *serial;
    int open, measured;
    uint8_t syncMode;
    float syncFreq;
    double X, Y, Z;
};

struct jeti_device *jeti_device(uint64_t handle);
#endif
