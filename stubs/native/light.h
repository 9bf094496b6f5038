/* Shared by the native SDK stand-ins: the light they measure, from STANDIN_XYZ=X,Y,Z (cd/m2),
   read at each measurement; unset means darkness. */
#ifndef STANDIN_LIGHT_H
#define STANDIN_LIGHT_H
#include <stdlib.h>
#include <stdio.h>

static inline void standin_light(double *X, double *Y, double *Z)
{
    const char *s = getenv("STANDIN_XYZ");
    *X = *Y = *Z = 0;
    if (s) sscanf(s, "%lf,%lf,%lf", X, Y, Z);
}

/* x, y and Y of the light; x = y = 0 in darkness. */
static inline void standin_xyY(double *x, double *y, double *Y)
{
    double X, Z, sum;
    standin_light(&X, Y, &Z);
    sum = X + *Y + Z;
    *x = sum > 0 ? X / sum : 0;
    *y = sum > 0 ? *Y / sum : 0;
}
#endif
