namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// Specifies the terminal configuration of a channel.
	/// </summary>
	public enum TerminalConfiguration
	{
		/// <summary>
		/// Single-ended output.
		/// </summary>
		SingleEnded,

		/// <summary>
		/// Differential output.
		/// </summary>
		Differential
	}
}
