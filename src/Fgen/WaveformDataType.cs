namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// Specifies the sample type of a binary waveform file; the value is the size of a sample in bytes.
	/// </summary>
	public enum WaveformDataType
	{
		/// <summary>
		/// 8-byte double samples.
		/// </summary>
		Double = 8,

		/// <summary>
		/// 2-byte signed integer samples, scaled by 2^15.
		/// </summary>
		Short = 2
	}
}
