/* Stand-in for NI's analysis library NI_AAL.dll: only the functions the plug-in calls (SineWave, SquareWave, TriangleWave, Ramp, WhiteNoise). */
/*
 * Written from the callers in src/ (SfpAalDll.NativeMethods P/Invokes, cdecl):
 *   int SineWave    (int n, double amp, double f, double *phase, double *x);
 *   int SquareWave  (int n, double amp, double f, double *phase, double duty, double *x);
 *   int TriangleWave(int n, double amp, double f, double *phase, double *x);
 *   int Ramp        (int n, double first, double last, double *rampvals);
 *   int WhiteNoise  (int n, double amp, int seed, double *noise);
 *
 * f is in cycles per sample, phase in degrees (read, then written back
 * advanced by n samples, reduced to [0, 360)), amp is the peak amplitude,
 * duty is in percent. Return 0 on success, a negative code on bad arguments.
 *
 * The error codes are this stub's own choice. They are negative and are NOT
 * in SfpAalDll.ignoredErrorCodes (-20003, -20104, -20170, -20308, -20309,
 * -20310, -20312, -20313, -20317), so SfpAalDll.ErrorCodeToException turns
 * them into an SfpAalException.
 *
 * Build: gcc -shared -fPIC -O2 -o NI_AAL.dll.so NI_AAL.c -lm
 */
#include <math.h>
#include <stddef.h>
#include <stdint.h>
#include <time.h>

#if defined(__GNUC__)
#define AAL_EXPORT __attribute__((visibility("default")))
#else
#define AAL_EXPORT
#endif

#define AAL_STUB_ERR_NULL_POINTER   (-20001) /* an output or phase pointer is NULL */
#define AAL_STUB_ERR_SAMPLE_COUNT   (-20002) /* n <= 0 */

static const double kTwoPi = 6.283185307179586476925286766559;

/* Fractional part in [0, 1). */
static double frac01(double c)
{
    double r = c - floor(c);
    return (r >= 1.0) ? 0.0 : r;
}

/* Position of sample i within its cycle, in [0, 1). */
static double cycle_pos(double phaseDeg, double f, int i)
{
    return frac01(phaseDeg / 360.0 + f * (double)i);
}

/* Phase in degrees just past the last of n samples, in [0, 360). */
static double next_phase(double phaseDeg, double f, int n)
{
    double deg = cycle_pos(phaseDeg, f, n) * 360.0;
    return (deg >= 360.0) ? 0.0 : deg;
}

/* phase is the periodic functions' phase pointer; the others pass their buffer again. */
static int check_args(int n, const void *buf, const void *phase)
{
    if (n <= 0)
        return AAL_STUB_ERR_SAMPLE_COUNT;
    if (buf == NULL || phase == NULL)
        return AAL_STUB_ERR_NULL_POINTER;
    return 0;
}

AAL_EXPORT int SineWave(int n, double amp, double f, double *phase, double *x)
{
    int err = check_args(n, x, phase);
    if (err)
        return err;

    double p = *phase;
    for (int i = 0; i < n; i++)
        x[i] = amp * sin(kTwoPi * cycle_pos(p, f, i));
    *phase = next_phase(p, f, n);
    return 0;
}

AAL_EXPORT int SquareWave(int n, double amp, double f, double *phase, double duty, double *x)
{
    int err = check_args(n, x, phase);
    if (err)
        return err;

    double p = *phase;
    double high = duty / 100.0; /* fraction of each cycle at +amp */
    for (int i = 0; i < n; i++)
        x[i] = (cycle_pos(p, f, i) < high) ? amp : -amp;
    *phase = next_phase(p, f, n);
    return 0;
}

AAL_EXPORT int TriangleWave(int n, double amp, double f, double *phase, double *x)
{
    int err = check_args(n, x, phase);
    if (err)
        return err;

    double p = *phase;
    for (int i = 0; i < n; i++) {
        double t = cycle_pos(p, f, i);
        double v;
        if (t < 0.25)
            v = 4.0 * t;          /* 0 -> +1 over 0..90 deg   */
        else if (t < 0.75)
            v = 2.0 - 4.0 * t;    /* +1 -> -1 over 90..270 deg */
        else
            v = 4.0 * t - 4.0;    /* -1 -> 0 over 270..360 deg */
        x[i] = amp * v;
    }
    *phase = next_phase(p, f, n);
    return 0;
}

AAL_EXPORT int Ramp(int n, double first, double last, double *rampvals)
{
    int err = check_args(n, rampvals, rampvals);
    if (err)
        return err;

    if (n == 1) {
        rampvals[0] = first;
        return 0;
    }
    double step = (last - first) / (double)(n - 1);
    for (int i = 0; i < n - 1; i++)
        rampvals[i] = first + step * (double)i;
    rampvals[n - 1] = last;
    return 0;
}

/* splitmix64: small, deterministic, good enough for preview noise. */
static uint64_t splitmix64(uint64_t *state)
{
    uint64_t z = (*state += 0x9E3779B97F4A7C15ULL);
    z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9ULL;
    z = (z ^ (z >> 27)) * 0x94D049BB133111EBULL;
    return z ^ (z >> 31);
}

/* Values uniformly distributed in [-amp, amp). seed > 0 gives a repeatable
 * sequence; seed <= 0 picks a seed from the clock and a call counter. */
AAL_EXPORT int WhiteNoise(int n, double amp, int seed, double *noise)
{
    static uint64_t callCounter = 0;
    int err = check_args(n, noise, noise);
    if (err)
        return err;

    uint64_t state;
    if (seed > 0)
        state = (uint64_t)seed;
    else
        state = ((uint64_t)time(NULL) << 20) ^ (++callCounter * 0xD1B54A32D192ED03ULL);

    for (int i = 0; i < n; i++) {
        double u = (double)(splitmix64(&state) >> 11) * (1.0 / 9007199254740992.0); /* [0,1) */
        noise[i] = amp * (2.0 * u - 1.0);
    }
    return 0;
}
