namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// The arbitrary waveform capabilities of a source.
	/// </summary>
	public interface IArbitraryWaveformModeCapabilities
	{
		/// <summary>
		/// Gets the gain constraints.
		/// </summary>
		IAttributeValueConstraints GainConstraints(TerminalConfiguration terminalConfiguration, double loadImpedance, double outputImpedance, double offset);

		/// <summary>
		/// Gets the offset constraints, in volts.
		/// </summary>
		IAttributeValueConstraints OffsetConstraints(TerminalConfiguration terminalConfiguration, double gain, double loadImpedance, double outputImpedance);

		/// <summary>
		/// Gets the sample rate constraints, in samples per second.
		/// </summary>
		IAttributeValueConstraints SampleRateConstraints(bool digitalFilterEnabled);
	}
}
