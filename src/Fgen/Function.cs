namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// Specifies the standard waveform function the generator outputs.
	/// </summary>
	public enum Function
	{
		/// <summary>
		/// A constant DC voltage.
		/// </summary>
		DCVoltage,

		/// <summary>
		/// An inverted (falling) sawtooth.
		/// </summary>
		InvertedSawtooth,

		/// <summary>
		/// White noise.
		/// </summary>
		Noise,

		/// <summary>
		/// A rising sawtooth.
		/// </summary>
		Sawtooth,

		/// <summary>
		/// A sine wave.
		/// </summary>
		Sine,

		/// <summary>
		/// A square wave with a duty cycle.
		/// </summary>
		Square,

		/// <summary>
		/// A triangle wave.
		/// </summary>
		Triangle,

		/// <summary>
		/// A waveform read from a file.
		/// </summary>
		UserDefined
	}
}
