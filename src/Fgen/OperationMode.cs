namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// Specifies the operation mode of a channel.
	/// </summary>
	public enum OperationMode
	{
		/// <summary>
		/// No operation mode.
		/// </summary>
		None,

		/// <summary>
		/// The channel is not used.
		/// </summary>
		Idle,

		/// <summary>
		/// A single standard or arbitrary waveform at one frequency.
		/// </summary>
		Normal,

		/// <summary>
		/// A standard waveform swept from a start to a stop frequency.
		/// </summary>
		Sweep,

		/// <summary>
		/// A standard waveform stepped through a list of frequencies and durations.
		/// </summary>
		List,

		/// <summary>
		/// Arbitrary waveform generation, set outside the panel.
		/// </summary>
		Arbitrary,

		/// <summary>
		/// Arbitrary sequence generation, set outside the panel.
		/// </summary>
		Sequence,

		/// <summary>
		/// Script generation, set outside the panel.
		/// </summary>
		Script
	}
}
