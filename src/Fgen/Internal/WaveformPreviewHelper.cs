using System;
using System.Linq;
using NationalInstruments.InstrumentFramework.AALCSharpWrapper;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// Contains handy methods that let you do the different things needed for a preview
    /// </summary>
    internal sealed class WaveformPreviewHelper
    {
        #region Helper Methods

        /// <summary>
        /// Builds a a sawtooth waveform based on parameters
        /// </summary>
        /// <param name="dataBuffer">The target buffer to generate the sawtooth into</param>
        /// <param name="amplitude">Amplitude of the generated waveform</param>
        /// <param name="startPhase">Phase at which to begin the waveform</param>
        /// <param name="inverted">Determines if the waveform needs to be inverted or not</param>
        public static void GenerateSawtoothWaveform(double[] dataBuffer, double amplitude, double startPhase, bool inverted)
        {
            // A negated amplitude turns the rising ramp into a falling one.
            amplitude = inverted ? -amplitude : amplitude;
            // The last element repeats the first so the buffer closes one full cycle: a
            // 101-element buffer holds 100 samples per cycle. The buffer needs at least two
            // elements, since the index below is taken modulo this count.
            var samplesPerCycle = dataBuffer.Length - 1; //the last index is set to aline the first and last values in the array
            SfpAalDll.Ramp(samplesPerCycle,  -amplitude, amplitude, dataBuffer );
            // C# % keeps the dividend's sign, so -90 % 360 is -90; adding 360 and taking % again
            // gives 270.
            startPhase = ((startPhase % 360 ) + 360) % 360; // ensures that the phase is in 0 to 360 range
            // With 100 samples per cycle, 270° gives index 75. A phase that rounds up to a whole
            // cycle, such as 359.9°, wraps back to 0.
            var index = (int)Math.Round((startPhase/360) * samplesPerCycle, MidpointRounding.AwayFromZero) % samplesPerCycle; //calculate the index of the target wave at which the waveform will have its phase shifted
            if (index != 0) //no need to modify if index is 0
            {
                // This rotates the first samplesPerCycle elements left by index, leaving out the
                // closing element. ToArray must run before Array.Copy, because the lazy query
                // reads the same buffer the copy overwrites.
                Array.Copy(
                    dataBuffer.Skip(index).Take(dataBuffer.Length - index - 1)
                        .Concat(dataBuffer.Take(index))
                        .ToArray(), dataBuffer, samplesPerCycle);
            }
            // Rotation leaves the closing element stale, so it is reset to match the new first
            // sample.
            dataBuffer[dataBuffer.Length - 1] = dataBuffer[0];
        }

        /// <summary>
        /// Adds an offset to a waveform values
        /// </summary>
        /// <param name="dataBuffer">The target buffer contining the waveform values</param>
        /// <param name="offset">Offset value to add</param>
        public static void AddOffset(double[] dataBuffer, double offset)
        {
            for (var i = 0; i < dataBuffer.Length; i++)
            {
                dataBuffer[i] += offset;
            }
        }

        /// <summary>
        /// Converts a byte array to double array based on the waveform data type
        /// </summary>
        /// <param name="fileBytes">Target Byte array</param>
        /// <param name="dataType">Type for the waveform file</param>
        /// <param name="byteOrder">Endianness for the data in the file</param>
        public static double[] GenerateWaveformFromBytes(byte[] fileBytes, WaveformDataType dataType, ByteOrder byteOrder)
        {
            // The enum value is the sample size in bytes: 8 for Double, 2 for Short.
            var bytesPerSample = (int)dataType;
            var scale = Math.Pow(2, 15);

            // Trailing bytes that do not make a whole sample are dropped. For example, 17 bytes of
            // doubles give 2 samples.
            var results = new double[fileBytes.Length / bytesPerSample];

            for (var fileByteOffset = 0; fileByteOffset + bytesPerSample <= fileBytes.Length; fileByteOffset += bytesPerSample)
            {
                var subArray = new byte[bytesPerSample];
                Array.Copy(fileBytes, fileByteOffset, subArray, 0, bytesPerSample);

                // Check if the waveform is in Big Endian format and reverse the byte array if it is
                if (byteOrder == ByteOrder.BigEndian)
                {
                    // BitConverter reads in the machine's byte order. Reversing big-endian bytes
                    // gives the right value on a little-endian machine.
                    Array.Reverse(subArray);
                }

                // Convert the 8-byte double or 2-byte short to the actual value the bytes represent
                switch (dataType)
                {
                    case WaveformDataType.Double:
                        results[fileByteOffset / bytesPerSample] = BitConverter.ToDouble(subArray, 0);
                        break;
                    case WaveformDataType.Short:
                        // Dividing by 2^15 maps the short range to about -1 to 1: -32768 gives
                        // -1.0 and 32767 gives about 0.99997.
                        results[fileByteOffset / bytesPerSample] = BitConverter.ToInt16(subArray, 0) / scale;
                        break;
                }
            }

            return results;
        }
        #endregion

    }
}
