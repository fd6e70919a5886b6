namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// Specifies whether the instrument generates standard or arbitrary waveforms.
	/// </summary>
	public enum FGenOutputMode
	{
		/// <summary>
		/// Standard function generation.
		/// </summary>
		StandardWaveform,

		/// <summary>
		/// Arbitrary waveform generation from a file.
		/// </summary>
		ArbitraryWaveform
	}
}
