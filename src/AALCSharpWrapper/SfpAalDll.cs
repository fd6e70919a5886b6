/*
 * Exposes a native signal-analysis library to managed code through one static class whose public
 * methods each pass their arguments, unchanged and in the same order, to the extern of the same
 * name in the nested NativeMethods class. Every public method that returns an int status sends it
 * through ErrorCodeToException, which throws SfpAalException for negative codes not listed in
 * ignoredErrorCodes; zero, positive codes and listed negatives come back as the return value. The
 * Create calls hand out nuint handles that the caller keeps and passes to the matching work, Reset
 * and Destroy calls; those calls and AALFree skip the status check. The structs at the end fix the
 * memory layout of elements the native code reads and writes, and the int constants supply values
 * for int selector and flag parameters.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace NationalInstruments.InstrumentFramework.AALCSharpWrapper
{
    /// <summary>
    /// The class keeps no per-call state; its only static data are the constants and
    /// ignoredErrorCodes, and the shown code only reads them.
    /// </summary>
    internal static class SfpAalDll
    {
        #region define


        /// <summary>
        /// Int values for the boolean-like parameters (scaled, symmetric, shift, noEnd, reset,
        /// oneSideSpectrum, magInDb and others), which are all declared int rather than bool, so
        /// they cross the native boundary as plain 4-byte integers.
        /// </summary>
        public const int TRUE = 1;
        public const int FALSE = 0;
        /// <summary>
        /// Window selector codes, passed unchanged as the winType argument of the AllCosWin,
        /// ScaledWindow, AllWin and FFTSpectrumMagPhase wrappers; no wrapper checks winType against
        /// this list, so any int reaches the native call as is.
        /// </summary>
        public const int RECTANGLE = 0;
        public const int HANNING = 1;
        public const int HAMMING = 2;
        public const int BLKHARRIS = 3;
        public const int EXBLKMAN = 4;
        public const int BLKMAN = 5;
        public const int FLATTOP = 6;
        public const int BH4TERM = 7;
        public const int BH7TERM = 8;
        public const int LOWSIDELB = 9;
        public const int BLKMANNUTTAL = 11;
        public const int TRIANGLE = 30;
        public const int BARTHANN = 31;
        public const int BOHMAN = 32;
        public const int PARZEN = 33;
        public const int WELCH = 34;
        public const int KAISER = 60;
        public const int DOLCHEBYSHEV = 61;
        public const int GAUSSIAN = 62;
        /// <summary>
        /// These selectors are plain ints with no enum type, so the compiler cannot tell groups
        /// apart: RISING_EDGE, PERCENTAGE_LEVEL, STATELEVELS_PEAK and RAMP_LOGARITHM are all 1 and
        /// can be passed in each other's place without error.
        /// </summary>
        public const int FALLING_EDGE = 0;
        public const int RISING_EDGE = 1;
        /// <summary>
        /// Values for the int reference-unit parameters (refUnits, midRefUnits, refLevelUnits,
        /// refUnit), forwarded without range checks.
        /// </summary>
        public const int ABSOLUTE_LEVEL = 0;
        public const int PERCENTAGE_LEVEL = 1;
        /// <summary>
        /// Values for the stateLevelsMethod parameters; as with every selector here, the wrapper
        /// forwards whatever int it is given.
        /// </summary>
        public const int STATELEVELS_HISTOGRAM = 0;
        public const int STATELEVELS_PEAK = 1;
        public const int STATELEVELS_AUTOSELECT = 2;
        /// <summary>
        /// Values for the rampType argument of RampWithRampType.
        /// </summary>
        public const int RAMP_LINEAR = 0;
        public const int RAMP_LOGARITHM = 1;
        public const int AVERAGE_RMS = 0;
        public const int AVERAGE_MAX = 1;
        /// <summary>
        /// Status values that callers compare with a wrapper's return. Failed treats any code &gt;=
        /// 0 as success, so Success, SuccessForPulseOnly and HistogramMethodFailed never throw; a
        /// native return of 20021, for example, is handed back unchanged and only a caller that
        /// checks for it will notice.
        /// </summary>
        public const int Success = 0;
        public const int SuccessForPulseOnly = 20354;
        public const int HistogramMethodFailed = 20021;
        /// <summary>
        /// -20309 is also listed in ignoredErrorCodes, so although it is negative it is returned
        /// rather than thrown; a caller comparing the return against this constant relies on that
        /// list entry staying.
        /// </summary>
        public const int AmplitudeIsZero = -20309;

        #endregion define

        #region public method (call AAL function)


        /// <summary>
        /// Complex double input x and complex output y, both with n as the only count. The native
        /// side receives just a pointer to each array's first element, never its managed length, so
        /// the caller must allocate y and keep n within both arrays. Because AALComplexNumber holds
        /// only two doubles the array is blittable and is pinned during the call rather than
        /// copied.
        /// </summary>
        public static int CDBFFT(AALComplexNumber[] x, int n, [Out] AALComplexNumber[] y)
        {
            // ErrorCodeToException throws before the return for any negative code outside
            // ignoredErrorCodes, so whatever this and every other checking wrapper returns is
            // either >= 0 or one of the listed negatives.
            var retVal = NativeMethods.CDBFFT(x, n, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Single-precision twin of CDBFFT; AALSingleComplexNumber elements are two floats, 8 bytes
        /// each instead of 16, so the two element types cannot be mixed.
        /// </summary>
        public static int CSGFFT(AALSingleComplexNumber[] x, int n, [Out] AALSingleComplexNumber[] y)
        {
            var retVal = NativeMethods.CSGFFT(x, n, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Same shape as CDBFFT with complex input x and caller-allocated complex output y; only
        /// the native entry point differs.
        /// </summary>
        public static int InvCDBFFT(AALComplexNumber[] x, int n, [Out] AALComplexNumber[] y)
        {
            var retVal = NativeMethods.InvCDBFFT(x, n, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Single-precision form of InvCDBFFT, with the same caller-allocated y.
        /// </summary>
        public static int InvCSGFFT(AALSingleComplexNumber[] x, int n, [Out] AALSingleComplexNumber[] y)
        {
            var retVal = NativeMethods.InvCSGFFT(x, n, y);
            ErrorCodeToException(retVal);
            return retVal;
        }

        /// <summary>
        /// Real double samples in, complex elements out; the differing element types mean x and y
        /// are always separate arrays.
        /// </summary>
        public static int DBLFFT(double[] x, int n, [Out] AALComplexNumber[] y)
        {
            var retVal = NativeMethods.DBLFFT(x, n, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Single-precision form of DBLFFT: float samples in, AALSingleComplexNumber elements out.
        /// </summary>
        public static int SGLFFT(float[] x, int n, [Out] AALSingleComplexNumber[] y)
        {
            int retVal = NativeMethods.SGLFFT(x, n, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// y carries no [Out] attribute, unlike the complex outputs above, yet double[] is
        /// blittable and is pinned for the call, so values the native code writes into it are
        /// visible to the caller afterwards.
        /// </summary>
        public static int InvDBLFFT(AALComplexNumber[] x, int n, double[] y)
        {
            int retVal = NativeMethods.InvDBLFFT(x, n, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Float form of InvDBLFFT; float[] is blittable too, so writes into y reach the caller
        /// without an [Out] attribute.
        /// </summary>
        public static int InvSGLFFT(AALSingleComplexNumber[] x, int n, float[] y)
        {
            int retVal = NativeMethods.InvSGLFFT(x, n, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// x_len and out_len are forwarded separately from x and Y and are never compared with
        /// x.Length or Y.Length, so the caller keeps them within the arrays. M, fft_len and index
        /// go to the native call unchanged.
        /// </summary>
        public static int CDBDZT(AALComplexNumber[] x, int x_len, int M, int fft_len, int index,
            AALComplexNumber[] Y, int out_len)
        {
            int retVal = NativeMethods.CDBDZT(x, x_len, M, fft_len, index, Y, out_len);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Single-precision form of CDBDZT with the same count rules for x_len and out_len.
        /// </summary>
        public static int CSGDZT(AALSingleComplexNumber[] x, int x_len, int M, int fft_len, int index,
            AALSingleComplexNumber[] Y, int out_len)
        {
            int retVal = NativeMethods.CSGDZT(x, x_len, M, fft_len, index, Y, out_len);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Real double input with complex double output; the counts and integer parameters follow
        /// CDBDZT.
        /// </summary>
        public static int DBLDZT(double[] x, int x_len, int M, int fft_len, int index, AALComplexNumber[] Y, int out_len)
        {
            int retVal = NativeMethods.DBLDZT(x, x_len, M, fft_len, index, Y, out_len);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Float input with single-precision complex output; otherwise as DBLDZT.
        /// </summary>
        public static int SGLDZT(float[] x, int x_len, int M, int fft_len, int index, AALSingleComplexNumber[] Y,
            int out_len)
        {
            int retVal = NativeMethods.SGLDZT(x, x_len, M, fft_len, index, Y, out_len);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Returns a pointer-sized native handle with no status check, so a zero result does not
        /// become an exception here. The wrapper stores no copy: the caller owns the value, passes
        /// it as fftTable to FFTEx and InvFFTEx, and hands it to DestroyFFTTable when done.
        /// </summary>
        public static nuint CreateFFTTable(int n)
        {
            return NativeMethods.CreateFFTTable(n);
        }


        /// <summary>
        /// The native call returns void, so nothing here can report a bad or repeated handle.
        /// </summary>
        public static void DestroyFFTTable(nuint tbl)
        {
            NativeMethods.DestroyFFTTable(tbl);
        }


        /// <summary>
        /// nTmsig counts the samples in tmSig while fftSize is passed as a separate count; fftTable
        /// is the handle from CreateFFTTable and shift is an int flag. fft has no [Out] but is a
        /// blittable struct array, so it is pinned and native writes reach it.
        /// </summary>
        public static int FFTEx(double[] tmSig, int nTmsig, int fftSize, nuint fftTable, int shift,
            AALComplexNumber[] fft)
        {
            int retVal = NativeMethods.FFTEx(tmSig, nTmsig, fftSize, fftTable, shift, fft);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Reverse direction of FFTEx: complex fft in, real tmSig out, sharing the same fftTable
        /// handle; shifted is an int flag forwarded unchanged.
        /// </summary>
        public static int InvFFTEx(AALComplexNumber[] fft, int fftSize, nuint fftTable, int shifted, double[] tmSig)
        {
            int retVal = NativeMethods.InvFFTEx(fft, fftSize, fftTable, shifted, tmSig);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// amp is the only array argument, so the native call both reads its first n values and
        /// writes any result back into amp itself; copy the data first if the linear values are
        /// still needed.
        /// </summary>
        public static int ConvertToLogScale(double[] amp, int n)
        {
            int retVal = NativeMethods.ConvertToLogScale(amp, n);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Works in place on x, since there is no separate output array; dev is a double here and a
        /// float in the single-precision forms.
        /// </summary>
        public static int CDBGaussWin(AALComplexNumber[] x, int n, double dev)
        {
            int retVal = NativeMethods.CDBGaussWin(x, n, dev);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Real-valued form of CDBGaussWin, again modifying the first n values of x in place.
        /// </summary>
        public static int DBLGaussWin(double[] x, int n, double dev)
        {
            int retVal = NativeMethods.DBLGaussWin(x, n, dev);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Single-precision complex form; dev is a float to match.
        /// </summary>
        public static int CSGGaussWin(AALSingleComplexNumber[] x, int n, float dev)
        {
            int retVal = NativeMethods.CSGGaussWin(x, n, dev);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Float form, in place on x.
        /// </summary>
        public static int SGLGaussWin(float[] x, int n, float dev)
        {
            int retVal = NativeMethods.SGLGaussWin(x, n, dev);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// winType takes one of the window constants and scaled is an int flag (TRUE or FALSE); the
        /// window result is written into x itself.
        /// </summary>
        public static int CDBAllCosWin(AALComplexNumber[] x, int n, int winType, int scaled)
        {
            int retVal = NativeMethods.CDBAllCosWin(x, n, winType, scaled);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Real double form of CDBAllCosWin with the same in-place rule.
        /// </summary>
        public static int DBLAllCosWin(double[] x, int n, int winType, int scaled)
        {
            int retVal = NativeMethods.DBLAllCosWin(x, n, winType, scaled);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Single-precision complex form of CDBAllCosWin.
        /// </summary>
        public static int CSGAllCosWin(AALSingleComplexNumber[] x, int n, int winType, int scaled)
        {
            int retVal = NativeMethods.CSGAllCosWin(x, n, winType, scaled);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Float form of CDBAllCosWin.
        /// </summary>
        public static int SGLAllCosWin(float[] x, int n, int winType, int scaled)
        {
            int retVal = NativeMethods.SGLAllCosWin(x, n, winType, scaled);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// windowconstants is passed by reference, so the native side gets a pointer to the
        /// caller's struct; the struct is blittable and pinned, so ENBw and CoherentGain written
        /// there are visible in the caller's variable after return. x is modified in place.
        /// </summary>
        public static int CDBScaledWindow(AALComplexNumber[] x, int n, int winType, double para,
            ref AALWindowConstant windowconstants)
        {
            int retVal = NativeMethods.CDBScaledWindow(x, n, winType, para, ref windowconstants);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Real double form of CDBScaledWindow, using the same double-precision AALWindowConstant.
        /// </summary>
        public static int DBLScaledWindow(double[] x, int n, int winType, double para,
            ref AALWindowConstant windowconstants)
        {
            int retVal = NativeMethods.DBLScaledWindow(x, n, winType, para, ref windowconstants);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Single-precision forms pair float para with AALSingleWindowConstant; passing the double
        /// struct would not compile, which keeps the native struct widths matched.
        /// </summary>
        public static int CSGScaledWindow(AALSingleComplexNumber[] x, int n, int winType, float para,
            ref AALSingleWindowConstant windowconstants)
        {
            int retVal = NativeMethods.CSGScaledWindow(x, n, winType, para, ref windowconstants);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Float form of CSGScaledWindow.
        /// </summary>
        public static int SGLScaledWindow(float[] x, int n, int winType, float para,
            ref AALSingleWindowConstant windowconstants)
        {
            int retVal = NativeMethods.SGLScaledWindow(x, n, winType, para, ref windowconstants);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Combines the winType selector, a double shape value and the two int flags scaled and
        /// symmetric, all forwarded unchanged; x is the only buffer and is modified in place.
        /// </summary>
        public static int CDBAllWin(AALComplexNumber[] x, int n, int winType, double parameter, int scaled,
            int symmetric)
        {
            int retVal = NativeMethods.CDBAllWin(x, n, winType, parameter, scaled, symmetric);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Real double form of CDBAllWin.
        /// </summary>
        public static int DBLAllWin(double[] x, int n, int winType, double parameter, int scaled, int symmetric)
        {
            int retVal = NativeMethods.DBLAllWin(x, n, winType, parameter, scaled, symmetric);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Single-precision complex form; parameter becomes a float.
        /// </summary>
        public static int CSGAllWin(AALSingleComplexNumber[] x, int n, int winType, float parameter, int scaled,
            int symmetric)
        {
            int retVal = NativeMethods.CSGAllWin(x, n, winType, parameter, scaled, symmetric);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Float form of CDBAllWin.
        /// </summary>
        public static int SGLAllWin(float[] x, int n, int winType, float parameter, int scaled, int symmetric)
        {
            int retVal = NativeMethods.SGLAllWin(x, n, winType, parameter, scaled, symmetric);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Same ownership pattern as CreateFFTTable: the nuint handle is neither checked nor
        /// stored, goes to ResampleVariable as state, and is released through DestroyResampleState.
        /// zero_delay and anti_aliasing are int flags; nch and the two doubles are forwarded
        /// unchanged.
        /// </summary>
        public static nuint CreateResampleState(int nch, int zero_delay, int anti_aliasing, double alias_rejection,
            double normalized_bandwidth)
        {
            return NativeMethods.CreateResampleState(nch, zero_delay, anti_aliasing, alias_rejection,
                normalized_bandwidth);
        }


        /// <summary>
        /// Takes only the handle and returns void, so there is no status to check.
        /// </summary>
        public static void ResetResampleState(nuint state)
        {
            NativeMethods.ResetResampleState(state);
        }


        /// <summary>
        /// Besides the handle, two ref doubles are forwarded, which reach the native call as
        /// pointers to the caller's variables.
        /// </summary>
        public static void DestroyResampleState(nuint state, ref double t_out, ref double y_out)
        {
            NativeMethods.DestroyResampleState(state, ref t_out, ref y_out);
        }


        /// <summary>
        /// state is the handle from CreateResampleState. out_len is passed by reference, so the
        /// native call can write a count back into the caller's int; read it after the call instead
        /// of assuming a length.
        /// </summary>
        public static int ResampleVariable(double[] x, int x_len, double[] t, int t_len, ref double[] t_out,
            ref double[] y_out, ref int out_len, nuint state)
        {
            int retVal = NativeMethods.ResampleVariable(x, x_len, t, t_len, ref t_out, ref y_out, ref out_len, state);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// The counts n, initialSize and finalSize are independent and none is compared with an
        /// array length; derivatives is the caller-allocated output and method is forwarded
        /// unchanged.
        /// </summary>
        public static int Differentiate(double[] x, int n, double dt, int method, double[] initialCondition,
            int initialSize, double[] finalCondition, int finalSize, double[] derivatives)
        {
            int retVal = NativeMethods.Differentiate(x, n, dt, method, initialCondition, initialSize, finalCondition,
                finalSize, derivatives);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// method is forwarded unchanged and integral is the caller-allocated output for the n
        /// input samples.
        /// </summary>
        public static int Integrate(double[] x, int n, double dt, int method, double[] integral)
        {
            int retVal = NativeMethods.Integrate(x, n, dt, method, integral);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Takes the waveform with its start t0 and step dt plus reference-level settings and
        /// integrateMethod, and returns five values through ref parameters, including
        /// detectedCycleNum next to the requested cycleNum.
        /// </summary>
        public static int Area(double[] wfm, double t0, double dt, int wfmSize, int cycleNum, double midRef,
            int midRefUnits, int stateLevelsMethod, int histogramSize,
            int integrateMethod, ref double midRefVal, ref double area, ref double startTime, ref double endTime,
            ref int detectedCycleNum)
        {
            int retVal = NativeMethods.Area(wfm, t0, dt, wfmSize, cycleNum, midRef, midRefUnits, stateLevelsMethod,
                histogramSize, integrateMethod, ref midRefVal, ref area, ref startTime,
                ref endTime, ref detectedCycleNum);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// The result arrives through ref median; the int return carries only the status.
        /// </summary>
        public static int Median(double[] x, int n, ref double median)
        {
            int retVal = NativeMethods.Median(x, n, ref median);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Same pattern as Median, with the result in ref mean.
        /// </summary>
        public static int Mean(double[] x, int n, ref double mean)
        {
            int retVal = NativeMethods.Mean(x, n, ref mean);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// max and min are double arrays rather than ref doubles, so the caller allocates them,
        /// while iMax and iMin come back through ref ints.
        /// </summary>
        public static int MaxMin1D(double[] x, int n, double[] max, ref int iMax, double[] min, ref int iMin)
        {
            int retVal = NativeMethods.MaxMin1D(x, n, max, ref iMax, min, ref iMin);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// type is an int forwarded unchanged; both results come back by reference in one call.
        /// </summary>
        public static int VarianceStdDev(double[] x, int n, int type, ref double variance, ref double stdDev)
        {
            int retVal = NativeMethods.VarianceStdDev(x, n, type, ref variance, ref stdDev);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Single result through ref rms, as with Mean.
        /// </summary>
        public static int RMS(double[] x, int n, ref double rms)
        {
            int retVal = NativeMethods.RMS(x, n, ref rms);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// bufferSize is a C# long, 64 bits on every platform, and is forwarded separately from
        /// modes.Length, so the two must agree; nModes is written back by reference.
        /// </summary>
        public static int Mode(double[] x, int n, int histogramSize, double[] modes, long bufferSize, ref int nModes)
        {
            int retVal = NativeMethods.Mode(x, n, histogramSize, modes, bufferSize, ref nModes);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// All arguments are forwarded unchanged; histogram is passed by reference, so the native
        /// side gets the address of the caller's int, and histogramBins is forwarded next to axis.
        /// </summary>
        public static int Histogram(double[] x, int n, double xBase, double xTop, ref int histogram, double[] axis,
            int histogramBins)
        {
            int retVal = NativeMethods.Histogram(x, n, xBase, xTop, ref histogram, axis, histogramBins);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Twelve inputs and twelve ref outputs. A non-negative status such as SuccessForPulseOnly
        /// (20354) comes back without an exception, so the return value must be inspected to tell
        /// it apart from Success.
        /// </summary>
        public static int PulseMeasurement(double[] wfm, double t0, double dt, int wfmSize, int pulsePolarity,
            int cycleNum, double lowRef, double midRef,
            double highRef, int refUnits, int stateLevelsMethod, int histogramSize, ref double lowRefVal,
            ref double midRefVal, ref double highRefVal,
            ref double period, ref double frequency, ref double pulseDuration, ref double pulseCenter,
            ref double dutyCycle, ref double periodStartTime, ref double periodEndTime,
            ref double pulseStartTime, ref double pulseEndTime)
        {
            int retVal = NativeMethods.PulseMeasurement(wfm, t0, dt, wfmSize, pulsePolarity, cycleNum, lowRef, midRef,
                highRef, refUnits, stateLevelsMethod, histogramSize,
                ref lowRefVal, ref midRefVal, ref highRefVal, ref period, ref frequency, ref pulseDuration, ref pulseCenter,
                ref dutyCycle, ref periodStartTime, ref periodEndTime,
                ref pulseStartTime, ref pulseEndTime);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Twenty-one ref double outputs follow the inputs. Since they share one type, swapping two
        /// of them in this wrapper or in the extern still compiles but silently exchanges results,
        /// so their order must match the extern exactly. Note that percentMethod precedes histoSize
        /// here.
        /// </summary>
        public static int TransitionMeasurement(double[] x, double X0, double dt, int n, int polarity, int edgeNum,
            double lowRef, double midRef, double highRef,
            int refUnits, int percentMethod, int histoSize, ref double lowStateLevel, ref double highStateLevel,
            ref double slope, ref double transDuration, ref double startingTime, ref double endingTime,
            ref double lowRefVal, ref double midRefVal, ref double highRefVal, ref double PreUnderShoot,
            ref double PreOverShoot, ref double PostUnderShoot, ref double PostOverShoot, ref double VPreUnderShoot,
            ref double VPreOverShoot, ref double VPostUnderShoot, ref double VPostOverShoot, ref double PreUnderShootTime,
            ref double PreOverShootTime, ref double PostUnderShootTime, ref double PostOverShootTime)
        {
            int retVal = NativeMethods.TransitionMeasurement(x, X0, dt, n, polarity, edgeNum, lowRef, midRef, highRef,
                refUnits, percentMethod, histoSize,
                ref lowStateLevel, ref highStateLevel, ref slope, ref transDuration, ref startingTime, ref endingTime,
                ref lowRefVal, ref midRefVal, ref highRefVal,
                ref PreUnderShoot, ref PreOverShoot, ref PostUnderShoot, ref PostOverShoot, ref VPreUnderShoot,
                ref VPreOverShoot, ref VPostUnderShoot,
                ref VPostOverShoot,
                ref PreUnderShootTime, ref PreOverShootTime, ref PostUnderShootTime, ref PostOverShootTime);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// digital_signal is an array of one-byte DigitalState structs, so it reaches native code
        /// as a contiguous byte array; timestamp is uint[], 32-bit unsigned values.
        /// </summary>
        public static int DigitalMeas(DigitalState[] digital_signal, int n, uint[] timestamp, int pulseNum,
            int cycles_for_average, ref double period,
            ref double frequency, ref double positive_pulse_duration, ref double negative_pulse_duration,
            ref double positive_duty_cycle)
        {
            int retVal = NativeMethods.DigitalMeas(digital_signal, n, timestamp, pulseNum, cycles_for_average, ref period,
                ref frequency, ref positive_pulse_duration, ref negative_pulse_duration,
                ref positive_duty_cycle);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Four results come back by reference; stateLevelsMethod and histogramSize are forwarded
        /// unchanged.
        /// </summary>
        public static int StateLevels(double[] x, int n, int stateLevelsMethod, int histogramSize, ref double high,
            ref double low, ref double amplitude, ref double vpp)
        {
            int retVal = NativeMethods.StateLevels(x, n, stateLevelsMethod, histogramSize, ref high, ref low,
                ref amplitude, ref vpp);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Three ref results from one pass over the first n values of x.
        /// </summary>
        public static int MaxMinMeas(double[] x, int n, ref double Vmax, ref double Vmin, ref double Vpp)
        {
            int retVal = NativeMethods.MaxMinMeas(x, n, ref Vmax, ref Vmin, ref Vpp);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Adds x0 and dx to MaxMinMeas and returns VmaxTime and VminTime alongside the three
        /// levels.
        /// </summary>
        public static int MaxMinMeasWithTime(double[] x, double x0, double dx, int n, ref double Vmax, ref double Vmin,
            ref double Vpp,
            ref double VmaxTime, ref double VminTime)
        {
            int retVal = NativeMethods.MaxMinMeasWithTime(x, x0, dx, n, ref Vmax, ref Vmin, ref Vpp, ref VmaxTime,
                ref VminTime);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// The reference arguments run highRef, midRef, lowRef here, the reverse of
        /// PulseMeasurement's lowRef, midRef, highRef, and the ref results follow the same
        /// high-to-low order; all are doubles, so a mix-up compiles silently.
        /// </summary>
        public static int CycleRMSAverage(double[] x, double x0, double dx, int n, int cycleNum, double highRef, double midRef,
            double lowRef, int refUnits, int stateLevelsMethod, int histogramSize,
            ref double cycleAvg, ref double cycleRMS, ref double startingTime, ref double endingTime,
            ref double highRefVal, ref double midRefVal, ref double lowRefVal)
        {
            int retVal = NativeMethods.CycleRMSAverage(x, x0, dx, n, cycleNum, highRef, midRef, lowRef, refUnits,
                stateLevelsMethod,
                histogramSize, ref cycleAvg, ref cycleRMS, ref startingTime, ref endingTime,
                ref highRefVal, ref midRefVal, ref lowRefVal);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// n and m are both forwarded; neither is compared with x.Length or y.Length, and y must be
        /// allocated by the caller.
        /// </summary>
        public static int AverageWfms(double[] x, int n, int m, double[] y)
        {
            int retVal = NativeMethods.AverageWfms(x, n, m, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// search is an AALSearchType struct passed by reference, i.e. as a pointer the native call
        /// can read and write; frequency, amplitude and phase come back by reference.
        /// </summary>
        public static int SingleToneInfo(double[] x, int length, double dt, ref AALSearchType search, ref double frequency,
            ref double amplitude, ref double phase)
        {
            int retVal = NativeMethods.SingleToneInfo(x, length, dt, ref search, ref frequency, ref amplitude, ref phase);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// bufferSize is a 64-bit long forwarded unchanged, and nCrossPoint is written back by
        /// reference; crossTime and crossValue are passed as pointers to the caller's doubles.
        /// </summary>
        public static int CrossPointAll(double[] wfm1, double[] wfm2, double t0, int wfmSize, double dt, ref double crossTime,
            ref double crossValue, long bufferSize, ref int nCrossPoint)
        {
            int retVal = NativeMethods.CrossPointAll(wfm1, wfm2, t0, wfmSize, dt, ref crossTime, ref crossValue, bufferSize,
                ref nCrossPoint);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Single-search form of CrossPointAll with a start argument; found is an int written back
        /// by reference.
        /// </summary>
        public static int CrossPoint(double[] wfm1, double[] wfm2, double t0, int wfmSize, double dt, double start, ref double crossTime,
            ref double crossValue, ref int found)
        {
            int retVal = NativeMethods.CrossPoint(wfm1, wfm2, t0, wfmSize, dt, start, ref crossTime, ref crossValue, ref found);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Four int flags (oneSideSpectrum, magInDb, phaseInDeg, unwrapPhase) plus a window
        /// selector and parameter; mag and phase are caller-allocated and spectrumSize comes back
        /// by reference.
        /// </summary>
        public static int FFTSpectrumMagPhase(double[] x, int n, int winType, double winPara, int oneSideSpectrum, int magInDb,
            int phaseInDeg, int unwrapPhase, double[] mag, double[] phase, ref int spectrumSize)
        {
            int retVal = NativeMethods.FFTSpectrumMagPhase(x, n, winType, winPara, oneSideSpectrum, magInDb, phaseInDeg,
                unwrapPhase, mag, phase, ref spectrumSize);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// The wrapper keeps nothing between calls, so wfmBuffer and the two ref ints
        /// currentAverageNumber and bufferIndex are the only state that can carry from one call to
        /// the next; a caller averaging over several calls keeps and passes them again. reset is an
        /// int flag.
        /// </summary>
        public static int SpectralAverage(double[] wfmIn, int wfmSize, int reset, int method, double[] wfmBuffer, int nAverage,
            ref int currentAverageNumber, ref int bufferIndex, double[] wfmOut)
        {
            int retVal = NativeMethods.SpectralAverage(wfmIn, wfmSize, reset, method, wfmBuffer, nAverage,
                ref currentAverageNumber, ref bufferIndex, wfmOut);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// fs, fc and order are forwarded unchanged; y is the caller-allocated output for length
        /// samples.
        /// </summary>
        public static int LowPassBesselFilter(double[] x, int length, double fs, double fc, int order, double[] y)
        {
            int retVal = NativeMethods.LowPassBesselFilter(x, length, fs, fc, order, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Same argument shape as LowPassBesselFilter.
        /// </summary>
        public static int HighPassBesselFilter(double[] x, int length, double fs, double fc, int order, double[] y)
        {
            int retVal = NativeMethods.HighPassBesselFilter(x, length, fs, fc, order, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Two cutoffs, fc_low and fc_high, replace the single fc; their order is not checked here.
        /// </summary>
        public static int BandPassBesselFilter(double[] x, int length, double fs, double fc_low, double fc_high, int order,
            double[] y)
        {
            int retVal = NativeMethods.BandPassBesselFilter(x, length, fs, fc_low, fc_high, order, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Same argument shape as BandPassBesselFilter.
        /// </summary>
        public static int BandStopBesselFilter(double[] x, int length, double fs, double fc_low, double fc_high, int order,
            double[] y)
        {
            int retVal = NativeMethods.BandStopBesselFilter(x, length, fs, fc_low, fc_high, order, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Same shape as LowPassBesselFilter, with the count named n.
        /// </summary>
        public static int Bw_LPF(double[] x, int n, double fs, double fc, int order, double[] y)
        {
            int retVal = NativeMethods.Bw_LPF(x, n, fs, fc, order, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Adds ripple and atten, both doubles, ahead of order; all are forwarded unchanged.
        /// </summary>
        public static int Elp_LPF(double[] x, int n, double fs, double fc, double ripple, double atten, int order, double[] y)
        {
            int retVal = NativeMethods.Elp_LPF(x, n, fs, fc, ripple, atten, order, y);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Here histoSize precedes percentMethod, the reverse of TransitionMeasurement; both are
        /// ints, so copying an argument list between the two compiles but swaps them. Two edge
        /// numbers select the edges whose times come back by reference.
        /// </summary>
        public static int EdgeTimeMeasurement(double[] x, double initialX, double dx, int n, double lowRef, double midRef,
            double highRef, int refLevelUnits, int histoSize,
            int percentMethod, int edgeNum1, int edgeNum2, int polarity, ref double lowRefVal, ref double midRefVal,
            ref double highRefVal, ref double lowStateLevel, ref double highStateLevel,
            ref double startingTime1, ref double endingTime1, ref double startingTime2, ref double endingTime2,
            ref double edgeCrossTime1, ref double edgeCrossTime2)
        {
            int retVal = NativeMethods.EdgeTimeMeasurement(x, initialX, dx, n, lowRef, midRef, highRef, refLevelUnits,
                histoSize,
                percentMethod, edgeNum1, edgeNum2, polarity, ref lowRefVal, ref midRefVal, ref highRefVal, ref lowStateLevel,
                ref highStateLevel, ref startingTime1, ref endingTime1, ref startingTime2, ref endingTime2,
                ref edgeCrossTime1, ref edgeCrossTime2);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// The count n comes before t0 and dt here, unlike Area and PulseMeasurement, where t0 and
        /// dt precede the count; each waveform has its own three reference values.
        /// </summary>
        public static int SetupTimeMeasurement(double[] wfm1, double[] wfm2, int n, double t0, double dt, double lowRef1, double midRef1,
            double highRef1, double lowRef2, double midRef2, double highRef2, int refUnit, int histoSize, int percentMethod,
            int searchIndex, ref double midRefVal1, ref double midRefVal2, ref double crossTime1, ref double crossTime2)
        {
            int retVal = NativeMethods.SetupTimeMeasurement(wfm1, wfm2, n, t0, dt, lowRef1, midRef1, highRef1, lowRef2,
                midRef2, highRef2, refUnit, histoSize, percentMethod, searchIndex,
                ref midRefVal1, ref midRefVal2, ref crossTime1, ref crossTime2);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// phase is passed by reference, so the caller's variable may hold a different value after
        /// the call; x is the caller-allocated output of n samples.
        /// </summary>
        public static int SineWave(int n, double amp, double f, ref double phase, double[] x)
        {
            int retVal = NativeMethods.SineWave(n, amp, f, ref phase, x);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// As SineWave, with a duty argument and phase again passed by reference.
        /// </summary>
        public static int SquareWave(int n, double amp, double f, ref double phase, double duty, double[] x)
        {
            int retVal = NativeMethods.SquareWave(n, amp, f, ref phase, duty, x);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// As SineWave, with phase passed by reference.
        /// </summary>
        public static int TriangleWave(int n, double amp, double f, ref double phase, double[] x)
        {
            int retVal = NativeMethods.TriangleWave(n, amp, f, ref phase, x);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// first and last are forwarded with n; rampvals must hold the n values the native call
        /// writes.
        /// </summary>
        public static int Ramp(int n, double first, double last, double[] rampvals)
        {
            int retVal = NativeMethods.Ramp(n, first, last, rampvals);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// noEnd is an int flag and rampType takes RAMP_LINEAR or RAMP_LOGARITHM; neither is
        /// range-checked.
        /// </summary>
        public static int RampWithRampType(int n, double first, double last, int noEnd, int rampType,
            double[] rampvals)
        {
            int retVal = NativeMethods.RampWithRampType(n, first, last, noEnd, rampType, rampvals);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// seed is an int forwarded unchanged along with sDev; noise is the caller-allocated
        /// output.
        /// </summary>
        public static int GaussNoise(int n, double sDev, int seed, double[] noise)
        {
            int retVal = NativeMethods.GaussNoise(n, sDev, seed, noise);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Takes no amplitude argument, unlike GaussNoise and WhiteNoise.
        /// </summary>
        public static int UniformNoise(int n, int seed, double[] x)
        {
            int retVal = NativeMethods.UniformNoise(n, seed, x);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Same shape as GaussNoise with amp in place of sDev.
        /// </summary>
        public static int WhiteNoise(int n, double amp, int seed, double[] noise)
        {
            int retVal = NativeMethods.WhiteNoise(n, amp, seed, noise);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Unlike TriangleWave it takes no frequency or phase, only n and amp.
        /// </summary>
        public static int Triangle(int n, double amp, double[] tri)
        {
            int retVal = NativeMethods.Triangle(n, amp, tri);
            ErrorCodeToException(retVal);
            return retVal;
        }
        
        
        /// <summary>
        /// phase is passed by value here, unlike SineWave, so the caller's variable never changes.
        /// </summary>
        public static int SinePattern(int n, double amp, double phase, double cycles, double[] sine)
        {
            int retVal = NativeMethods.SinePattern(n, amp, phase, cycles, sine);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// peakIndexes (int[]) and peakAmplitudes (double[]) share one 64-bit bufferSize, so both
        /// arrays must hold at least that many elements; peakNum comes back by reference.
        /// </summary>
        public static int ExcursionPeakDetector(double[] wfm, int wfmSize, double threshold, double excursion,
            int thresholdEnable, int peakType, int[] peakIndexes, double[] peakAmplitudes, long bufferSize,
            ref int peakNum)
        {
            int retVal = NativeMethods.ExcursionPeakDetector(wfm, wfmSize, threshold, excursion, thresholdEnable,
                peakType, peakIndexes, peakAmplitudes, bufferSize, ref peakNum);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// y is the caller-allocated output and scale comes back by reference.
        /// </summary>
        public static int QScale1D(double[] x, int n, double[] y, ref double scale)
        {
            int retVal = NativeMethods.QScale1D(x, n, y, ref scale);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// x, y and y2ndDer are all double arrays sharing the count n, the same shape as the x, y
        /// and y2 arrays of Spline; the interpolated value comes back through Interp_Val.
        /// </summary>
        public static int SpInterp(double[] x, double[] y, double[] y2ndDer, int n, double x_val, ref double Interp_Val)
        {
            int retVal = NativeMethods.SpInterp(x, y, y2ndDer, n, x_val, ref Interp_Val);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// b1 and b2 are forwarded unchanged; y2 is the caller-allocated output of n values.
        /// </summary>
        public static int Spline(double[] x, double[] y, int n, double b1, double b2, double[] y2)
        {
            int retVal = NativeMethods.Spline(x, y, n, b1, b2, y2);
            ErrorCodeToException(retVal);
            return retVal;
        }


        /// <summary>
        /// Forwards a raw pointer-sized value with no status to check; the wrapper keeps no record
        /// of native allocations, so it cannot tell where p came from.
        /// </summary>
        public static void AALFree(nuint p)
        {
            NativeMethods.AALFree(p);
        }

        /// <summary>
        /// Turns a failing status into SfpAalException carrying the raw code, e.g. -1 gives the
        /// message "Analysis library returned error code -1."; codes that Failed accepts return
        /// without effect.
        /// </summary>
        static void ErrorCodeToException(int errorCode)
        {
            if (Failed(errorCode))
            {
                string errorMessage = string.Format("Analysis library returned error code {0}.", errorCode);
                throw new SfpAalException(errorCode, errorMessage);
            }
        }

        static bool Failed(int errorCode)
        {
            // Any non-negative code counts as success, including the positive values
            // SuccessForPulseOnly (20354) and HistogramMethodFailed (20021).
            if (errorCode >= 0)
                return false;

            // Listed negative codes also count as success; e.g. -20309 returns false here and
            // reaches the caller as the wrapper's return value. Contains is the LINQ extension,
            // scanning the nine entries in order.
            if (ignoredErrorCodes.Contains(errorCode))
                return false;

            // Any other negative code, e.g. -1, is a failure and makes ErrorCodeToException throw.
            return true;
        }

        /// <summary>
        /// Adding a code here makes every checking wrapper return it instead of throwing; removing
        /// -20309 would make the AmplitudeIsZero status throw.
        /// </summary>
        static int[] ignoredErrorCodes = {
            -20003, -20104, -20170, -20308, -20309, -20310, -20312, -20313, -20317
        };

        #endregion public method (call AAL function)

        #region NativeMethods

        
        /// <summary>
        /// Each wrapper above calls the extern of the same name with the same arguments in the same
        /// order, so a signature change must be made in both places. All declarations use Cdecl,
        /// which must match the native exports; on 32-bit x86 a mismatch unbalances the stack. The
        /// library is bound on the first call to any extern, so a missing library shows up as
        /// DllNotFoundException at that call, not when the class is first touched.
        /// </summary>
        internal sealed class NativeMethods
        {
            /// <summary>
            /// A bare file name with no path, so the runtime's normal library search decides which
            /// copy gets loaded.
            /// </summary>
            const string DllFileName = "NI_AAL.dll";

            /// <summary>
            /// Parameter types must match the native prototype in width and order: int stays
            /// 32-bit, long 64-bit and double 8 bytes on both sides.
            /// </summary>
            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CDBFFT(AALComplexNumber[] x, int n, [Out] AALComplexNumber[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CSGFFT(AALSingleComplexNumber[] x, int n, [Out] AALSingleComplexNumber[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int InvCDBFFT(AALComplexNumber[] x, int n, [Out] AALComplexNumber[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int InvCSGFFT(AALSingleComplexNumber[] x, int n, [Out] AALSingleComplexNumber[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int DBLFFT(double[] x, int n, [Out] AALComplexNumber[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SGLFFT(float[] x, int n, [Out] AALSingleComplexNumber[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int InvDBLFFT(AALComplexNumber[] x, int n, double[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int InvSGLFFT(AALSingleComplexNumber[] x, int n, float[] y);
            
            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CDBDZT(AALComplexNumber[] x, int x_len, int M, int fft_len, int index, AALComplexNumber[] Y, int out_len);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CSGDZT(AALSingleComplexNumber[] x, int x_len, int M, int fft_len, int index, AALSingleComplexNumber[] Y, int out_len);
            
            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int DBLDZT(double[] x, int x_len, int M, int fft_len, int index, AALComplexNumber[] Y, int out_len);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SGLDZT(float[] x, int x_len, int M, int fft_len, int index, AALSingleComplexNumber[] Y, int out_len);
            
            /// <summary>
            /// nuint has the process's pointer width on both 32- and 64-bit runtimes, so a native
            /// handle is carried without truncation.
            /// </summary>
            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern nuint CreateFFTTable(int n);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern void DestroyFFTTable(nuint tbl);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int FFTEx(double[] tmSig, int nTmsig, int fftSize, nuint fftTable, int shift,
                AALComplexNumber[] fft);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int InvFFTEx(AALComplexNumber[] fft, int fftSize, nuint fftTable, int shifted,
                double[] tmSig);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int ConvertToLogScale(double[] amp, int n);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CDBGaussWin(AALComplexNumber[] x, int n, double dev);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int DBLGaussWin(double[] x, int n, double dev);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CSGGaussWin(AALSingleComplexNumber[] x, int n, float dev);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SGLGaussWin(float[] x, int n, float dev);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CDBAllCosWin(AALComplexNumber[] x, int n, int winType, int scaled);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int DBLAllCosWin(double[] x, int n, int winType, int scaled);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CSGAllCosWin(AALSingleComplexNumber[] x, int n, int winType, int scaled);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SGLAllCosWin(float[] x, int n, int winType, int scaled);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CDBScaledWindow(AALComplexNumber[] x, int n, int winType, double para,
                ref AALWindowConstant windowconstants);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int DBLScaledWindow(double[] x, int n, int winType, double para,
                ref AALWindowConstant windowconstants);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CSGScaledWindow(AALSingleComplexNumber[] x, int n, int winType, float para,
                ref AALSingleWindowConstant windowconstants);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SGLScaledWindow(float[] x, int n, int winType, float para,
                ref AALSingleWindowConstant windowconstants);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CDBAllWin(AALComplexNumber[] x, int n, int winType, double parameter, int scaled,
                int symmetric);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int DBLAllWin(double[] x, int n, int winType, double parameter, int scaled,
                int symmetric);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CSGAllWin(AALSingleComplexNumber[] x, int n, int winType, float parameter,
                int scaled, int symmetric);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SGLAllWin(float[] x, int n, int winType, float parameter, int scaled, int symmetric);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern nuint CreateResampleState(int nch, int zero_delay, int anti_aliasing,
                double alias_rejection, double normalized_bandwidth);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ResetResampleState(nuint state);

            /// <summary>
            /// The two ref doubles marshal as pointers to the caller's variables.
            /// </summary>
            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern void DestroyResampleState(nuint state, ref double t_out, ref double y_out);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int ResampleVariable(double[] x, int x_len, double[] t, int t_len, ref double[] t_out,
                ref double[] y_out, ref int out_len, nuint state);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Differentiate(double[] x, int n, double dt, int method, double[] initialCondition,
                int initialSize, double[] finalCondition, int finalSize, double[] derivatives);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Integrate(double[] x, int n, double dt, int method, double[] integral);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern
                int Area(double[] wfm, double t0, double dt, int wfmSize, int cycleNum, double midRef,
                    int midRefUnits, int stateLevelsMethod, int histogramSize,
                    int integrateMethod, ref double midRefVal, ref double area, ref double startTime, ref double endTime,
                    ref int detectedCycleNum);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Median(double[] x, int n, ref double median);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Mean(double[] x, int n, ref double mean);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int MaxMin1D(double[] x, int n, double[] max, ref int iMax, double[] min, ref int iMin);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int VarianceStdDev(double[] x, int n, int type, ref double variance, ref double stdDev);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int RMS(double[] x, int n, ref double rms);

            /// <summary>
            /// long is 64-bit in C# on every platform, so bufferSize stays 8 bytes whatever the
            /// process bitness.
            /// </summary>
            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Mode(double[] x, int n, int histogramSize, double[] modes, long bufferSize,
                ref int nModes);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Histogram(double[] x, int n, double xBase, double xTop, ref int histogram,
                double[] axis, int histogramBins);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern
                int PulseMeasurement(double[] wfm, double t0, double dt, int wfmSize, int pulsePolarity, int cycleNum,
                    double lowRef, double midRef,
                    double highRef, int refUnits, int stateLevelsMethod, int histogramSize, ref double lowRefVal,
                    ref double midRefVal, ref double highRefVal,
                    ref double period, ref double frequency, ref double pulseDuration, ref double pulseCenter,
                    ref double dutyCycle, ref double periodStartTime, ref double periodEndTime,
                    ref double pulseStartTime, ref double pulseEndTime);

            /// <summary>
            /// The 21 ref outputs here must stay in the same order as the wrapper's call, since
            /// they all share one type.
            /// </summary>
            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern
                int TransitionMeasurement(double[] x, double X0, double dt, int n, int polarity, int edgeNum,
                    double lowRef,
                    double midRef, double highRef, int refUnits, int percentMethod, int histoSize,
                    ref double lowStateLevel, ref double highStateLevel,
                    ref double slope, ref double transDuration, ref double startingTime, ref double endingTime,
                    ref double lowRefVal, ref double midRefVal, ref double highRefVal,
                    ref double PreUnderShoot, ref double PreOverShoot, ref double PostUnderShoot,
                    ref double PostOverShoot,
                    ref double VPreUnderShoot, ref double VPreOverShoot, ref double VPostUnderShoot,
                    ref double VPostOverShoot,
                    ref double PreUnderShootTime, ref double PreOverShootTime, ref double PostUnderShootTime,
                    ref double PostOverShootTime);

            /// <summary>
            /// DigitalState[] marshals as a contiguous array of one-byte elements.
            /// </summary>
            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int DigitalMeas(DigitalState[] digital_signal, int n, uint[] timestamp, int pulseNum,
                int cycles_for_average, ref double period,
                ref double frequency, ref double positive_pulse_duration, ref double negative_pulse_duration,
                ref double positive_duty_cycle);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int StateLevels(double[] x, int n, int stateLevelsMethod, int histogramSize,
                ref double high,
                ref double low, ref double amplitude, ref double vpp);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int MaxMinMeas(double[] x, int n, ref double Vmax, ref double Vmin, ref double Vpp);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int MaxMinMeasWithTime(double[] x, double x0, double dx, int n, ref double Vmax,
                ref double Vmin, ref double Vpp,
                ref double VmaxTime, ref double VminTime);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CycleRMSAverage(double[] x, double x0, double dx, int n, int cycleNum, double highRef,
                double midRef, double lowRef, int refUnits, int stateLevelsMethod, int histogramSize,
                ref double cycleAvg, ref double cycleRMS, ref double startingTime, ref double endingTime,
                ref double highRefVal, ref double midRefVal, ref double lowRefVal);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int AverageWfms(double[] x, int n, int m, double[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SingleToneInfo(double[] x, int length, double dt, ref AALSearchType search,
                ref double frequency,
                ref double amplitude, ref double phase);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CrossPointAll(double[] wfm1, double[] wfm2, double t0, int wfmSize, double dt,
                ref double crossTime,
                ref double crossValue, long bufferSize, ref int nCrossPoint);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CrossPoint(double[] wfm1, double[] wfm2, double t0, int wfmSize, double dt,
                double start, ref double crossTime,
                ref double crossValue, ref int found);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int FFTSpectrumMagPhase(double[] x, int n, int winType, double winPara,
                int oneSideSpectrum, int magInDb,
                int phaseInDeg, int unwrapPhase, double[] mag, double[] phase, ref int spectrumSize);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SpectralAverage(double[] wfmIn, int wfmSize, int reset, int method,
                double[] wfmBuffer, int nAverage, ref int currentAverageNumber,
                ref int bufferIndex, double[] wfmOut);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int LowPassBesselFilter(double[] x, int length, double fs, double fc, int order,
                double[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int HighPassBesselFilter(double[] x, int length, double fs, double fc, int order,
                double[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int BandPassBesselFilter(double[] x, int length, double fs, double fc_low,
                double fc_high, int order, double[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int BandStopBesselFilter(double[] x, int length, double fs, double fc_low,
                double fc_high, int order, double[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Bw_LPF(double[] x, int n, double fs, double fc, int order, double[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Elp_LPF(double[] x, int n, double fs, double fc, double ripple, double atten,
                int order, double[] y);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int EdgeTimeMeasurement(double[] x, double initialX, double dx, int n, double lowRef,
                double midRef, double highRef, int refLevelUnits, int histoSize,
                int percentMethod, int edgeNum1, int edgeNum2, int polarity, ref double lowRefVal, ref double midRefVal,
                ref double highRefVal, ref double lowStateLevel, ref double highStateLevel,
                ref double startingTime1, ref double endingTime1, ref double startingTime2, ref double endingTime2,
                ref double edgeCrossTime1, ref double edgeCrossTime2);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SetupTimeMeasurement(double[] wfm1, double[] wfm2, int n, double t0, double dt, double lowRef1, double midRef1,
                double highRef1, double lowRef2, double midRef2, double highRef2, int refUnit, int histoSize,
                int percentMethod, int searchIndex, ref double midRefVal1, ref double midRefVal2, ref double crossTime1,
                ref double crossTime2);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SineWave(int n, double amp, double f, ref double phase, double[] x);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern
                int SquareWave(int n, double amp, double f, ref double phase, double duty, double[] x);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int TriangleWave(int n, double amp, double f, ref double phase, double[] x);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Ramp(int n, double first, double last, double[] rampvals);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int RampWithRampType(int n, double first, double last, int noEnd, int rampType,
                double[] rampvals);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int GaussNoise(int n, double sDev, int seed, double[] noise);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int UniformNoise(int n, int seed, double[] x);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int WhiteNoise(int n, double amp, int seed, double[] noise);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Triangle(int n, double amp, double[] tri);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SinePattern(int n, double amp, double phase, double cycles, double[] sine);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int ExcursionPeakDetector(double[] wfm, int wfmSize, double threshold,
                double excursion,
                int thresholdEnable, int peakType, int[] peakIndexes, double[] peakAmplitudes, long bufferSize,
                ref int peakNum);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int QScale1D(double[] x, int n, double[] y, ref double scale);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SpInterp(double[] x, double[] y, double[] y2ndDer, int n, double x_val,
                ref double Interp_Val);

            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Spline(double[] x, double[] y, int n, double b1, double b2, double[] y2);

            /// <summary>
            /// Returns void, so no status is available for this call.
            /// </summary>
            [DllImport(DllFileName, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AALFree(nuint p);
        }

        #endregion NativeMethods

        #region structure

        /// <summary>
        /// one element of complex array.
        /// </summary>
        public struct AALComplexNumber
        {
            /// <summary>
            /// C# structs default to sequential layout, so Real must stay first and Imaginary
            /// second to match the native element; reordering them would silently swap the parts of
            /// every complex value.
            /// </summary>
            public double Real;
            public double Imaginary;

            /// <summary>
            /// construct method
            /// </summary>
            public AALComplexNumber(double real, double imaginary)
            {
                this.Real = real;
                this.Imaginary = imaginary;
            }
        }

        /// <summary>
        /// Float counterpart of AALComplexNumber, 8 bytes per element, used by the CSG and SGL
        /// calls; its field order matters in the same way.
        /// </summary>
        public struct AALSingleComplexNumber
        {
            public float Real;
            public float Imaginary;

            public AALSingleComplexNumber(float real, float imaginary)
            {
                this.Real = real;
                this.Imaginary = imaginary;
            }
        }

        /// <summary>
        /// Passed by reference to the double-precision ScaledWindow calls; these two doubles, in
        /// this order, form the whole native struct, so adding or reordering fields would change
        /// what the native code reads and writes.
        /// </summary>
        public struct AALWindowConstant
        {
            public double ENBw;
            public double CoherentGain;

            public AALWindowConstant(double enbw, double coherentGain)
            {
                this.ENBw = enbw;
                this.CoherentGain = coherentGain;
            }
        }

        /// <summary>
        /// Float counterpart used by the single-precision ScaledWindow calls, with the same layout
        /// rule.
        /// </summary>
        public struct AALSingleWindowConstant
        {
            public float ENBw;
            public float CoherentGain;

            public AALSingleWindowConstant(float enbw, float coherentGain)
            {
                this.ENBw = enbw;
                this.CoherentGain = coherentGain;
            }
        }

        /// <summary>
        /// Passed by reference to SingleToneInfo, so its two doubles, in this order, must match the
        /// native struct.
        /// </summary>
        public struct AALSearchType
        {
            public double CenterFrequency;
            public double RangePercentage;

            public AALSearchType(double centerFrequency, double rangePercentage)
            {
                this.CenterFrequency = centerFrequency;
                this.RangePercentage = rangePercentage;
            }
        }

        /// <summary>
        /// one element of DigitalState array.
        /// </summary>

        public struct DigitalState
        {
            /// <summary>
            /// One byte per element, so a DigitalState[] reaches DigitalMeas as a packed byte
            /// array; a wider field would change the stride the native code steps by.
            /// </summary>
            public byte State;

            /// <summary>
            /// construct method
            /// </summary>
            public DigitalState(byte state)
            {
                this.State = state;
            }
        }

        #endregion structure
    }
}
