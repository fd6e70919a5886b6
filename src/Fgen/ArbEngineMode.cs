namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// Specifies whether a channel's arbitrary waveform engine runs on its own or shared with the device's other channel.
	/// </summary>
	public enum ArbEngineMode
	{
		/// <summary>
		/// Each channel has its own engine.
		/// </summary>
		Independent,

		/// <summary>
		/// Two channels share one engine with interleaved samples.
		/// </summary>
		Dual
	}
}
