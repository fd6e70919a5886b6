namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// The frequency list (sweep and list mode) capabilities of a source.
	/// </summary>
	public interface IFrequencyListModeCapabilities
	{
		/// <summary>
		/// Gets the constraints on the number of steps in a frequency list.
		/// </summary>
		IAttributeValueConstraints ListLengthConstraints();

		/// <summary>
		/// Gets the constraints on the duration of one step, in seconds.
		/// </summary>
		IAttributeValueConstraints StepDurationConstraints();
	}
}
