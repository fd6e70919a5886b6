namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// Specifies how the load impedance of a channel is set.
	/// </summary>
	public enum LoadImpedanceMode
	{
		/// <summary>
		/// The load impedance matches the output impedance.
		/// </summary>
		SameAsOutput,

		/// <summary>
		/// A one megaohm load.
		/// </summary>
		OneMegaOhm,

		/// <summary>
		/// An open (high impedance) load.
		/// </summary>
		Open,

		/// <summary>
		/// A user-specified load impedance.
		/// </summary>
		Custom
	}
}
