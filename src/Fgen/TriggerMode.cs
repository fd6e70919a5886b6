namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// Specifies how the generator responds to triggers.
	/// </summary>
	public enum TriggerMode
	{
		/// <summary>
		/// Generates continuously after the start trigger.
		/// </summary>
		Continuous,

		/// <summary>
		/// Generates once per start trigger.
		/// </summary>
		Single,

		/// <summary>
		/// Steps to the next waveform or frequency on each trigger.
		/// </summary>
		Stepped,

		/// <summary>
		/// Generates while triggered, then waits for the next trigger.
		/// </summary>
		Burst
	}
}
