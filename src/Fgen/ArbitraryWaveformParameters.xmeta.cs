/*
 * Plain settable holder for arbitrary-waveform settings: gain, offset and sample rate, how to
 * decode a waveform file (byte order, data type, file type, path), and the samples read.
 */
namespace NationalInstruments.InstrumentFramework.Fgen
{
	public class ArbitraryWaveformParameters
	{
		public double Gain
		{
			get;
			set;
		}

		public double Offset
		{
			get;
			set;
		}

		public double SampleRate
		{
			get;
			set;
		}

		public double[] SamplesFromFile
		{
			get;
			set;
		}

		public ByteOrder ByteOrder
		{
			get;
			set;
		}

		public WaveformDataType WaveformDataType
		{
			get;
			set;
		}

		public WaveformFileType WaveformFileType
		{
			get;
			set;
		}

		public string FilePath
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
