namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// Specifies the hardware events a channel can export.
	/// </summary>
	public enum Event
	{
		/// <summary>
		/// The generator is ready for a start trigger.
		/// </summary>
		ReadyForStart,

		/// <summary>
		/// The start trigger.
		/// </summary>
		Start,

		/// <summary>
		/// Generation has started.
		/// </summary>
		Started,

		/// <summary>
		/// Generation is done.
		/// </summary>
		Done
	}
}
