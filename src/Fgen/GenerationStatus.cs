namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// Specifies the generation status of a channel.
	/// </summary>
	public enum GenerationStatus
	{
		/// <summary>
		/// The channel is generating.
		/// </summary>
		Generating,

		/// <summary>
		/// The channel is not generating.
		/// </summary>
		NotGenerating,

		/// <summary>
		/// The channel is waiting for a trigger.
		/// </summary>
		WaitingForTrigger,

		/// <summary>
		/// The status cannot be determined.
		/// </summary>
		Unknown
	}
}
