/*
 * Settable holder for a standard waveform: its function shape, amplitude, offset, frequency, phase
 * and duty cycle. It also carries capability flags, an output buffer size, and an optional file
 * path with its samples. No property checks or derives a value.
 */
namespace NationalInstruments.InstrumentFramework.Fgen
{
	public class StandardWaveformParameters
	{
		public Function Function
		{
			get;
			set;
		}

		public double Amplitude
		{
			get;
			set;
		}

		public double Offset
		{
			get;
			set;
		}

		public double Frequency
		{
			get;
			set;
		}

		public bool SupportsOffset
		{
			get;
			set;
		}

		public double Phase
		{
			get;
			set;
		}

		public double DutyCycle
		{
			get;
			set;
		}

		public long OutputBufferSize
		{
			get;
			set;
		}

		public string FileToLoad
		{
			get;
			set;
		}

		public double[] SamplesFromFile
		{
			get;
			set;
		}

		public bool SupportsVariableLengthUserDefinedWaveform
		{
			get;
			set;
		}

		public bool IsExternalWaveform
		{
			get;
			set;
		}
	}
}
