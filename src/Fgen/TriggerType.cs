namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// Specifies the kind of start trigger.
	/// </summary>
	public enum TriggerType
	{
		/// <summary>
		/// Starts without waiting for a trigger.
		/// </summary>
		Immediate,

		/// <summary>
		/// Waits for a software trigger.
		/// </summary>
		Software,

		/// <summary>
		/// Waits for a digital edge on a trigger source.
		/// </summary>
		DigitalEdge
	}
}
