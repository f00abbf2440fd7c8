/*
 * Replacement for the native Filter.dll that src/FilterProxy.cs loads: a 4th-order Butterworth
 * IIR filter (bilinear transform, cascaded second-order sections).
 * band 0: low-pass at cutOff1; 1: high-pass at cutOff1; 2: band-pass cutOff1..cutOff2 (high-pass
 * at cutOff1 then low-pass at cutOff2); any other band passes the data unchanged.
 * The state stays in FilterInfo between calls, so one sample at a time gives the same output as
 * one block: section k keeps its last two inputs in x[2k], x[2k+1] and its last two outputs in
 * w[2k], w[2k+1]; depth is the number of sections in use.
 */
#include <math.h>
#include <string.h>

#ifndef M_PI
#define M_PI 3.14159265358979323846
#endif

#pragma pack(push, 4)
typedef struct
{
    short totalDelay;
    short depth;
    double w[24];
    double x[24];
} FilterInfo;
#pragma pack(pop)

typedef struct
{
    double b0, b1, b2, a1, a2;
} Section;

/* Q of the two second-order sections of a 4th-order Butterworth filter: 1 / (2 cos((2k+1)pi/8)) */
static const double sectionQ[2] = { 0.54119610014619698, 1.3065629648763766 };

static void MakeSections(Section *s, int sampleRate, double cutOff, int highPass)
{
    double k = tan(M_PI * cutOff / sampleRate);
    for (int i = 0; i < 2; i++)
    {
        double q = sectionQ[i];
        double norm = 1.0 / (1.0 + k / q + k * k);
        s[i].b0 = highPass ? norm : k * k * norm;
        s[i].b1 = highPass ? -2.0 * s[i].b0 : 2.0 * s[i].b0;
        s[i].b2 = s[i].b0;
        s[i].a1 = 2.0 * (k * k - 1.0) * norm;
        s[i].a2 = (1.0 - k / q + k * k) * norm;
    }
}

void Filter_Init(FilterInfo *info)
{
    memset(info, 0, sizeof(FilterInfo));
}

void Filter(double *pData, int nDataSize, int nSampleRate, unsigned short band, unsigned int cutOff1,
            unsigned int cutOff2, double *pOutData, FilterInfo *info)
{
    Section sections[4];
    int depth = 0;
    if (band == 0 || band == 1)
    {
        MakeSections(sections, nSampleRate, cutOff1, band == 1);
        depth = 2;
    }
    else if (band == 2)
    {
        MakeSections(sections, nSampleRate, cutOff1, 1);
        MakeSections(sections + 2, nSampleRate, cutOff2, 0);
        depth = 4;
    }
    info->depth = (short)depth;

    for (int n = 0; n < nDataSize; n++)
    {
        double v = pData[n];
        for (int i = 0; i < depth; i++)
        {
            Section *s = &sections[i];
            double *x = &info->x[2 * i];
            double *y = &info->w[2 * i];
            double out = s->b0 * v + s->b1 * x[0] + s->b2 * x[1] - s->a1 * y[0] - s->a2 * y[1];
            x[1] = x[0];
            x[0] = v;
            y[1] = y[0];
            y[0] = out;
            v = out;
        }
        pOutData[n] = v;
    }
}
