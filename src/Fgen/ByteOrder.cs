namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// Specifies the byte order of samples in a binary waveform file.
	/// </summary>
	public enum ByteOrder
	{
		/// <summary>
		/// Most significant byte first.
		/// </summary>
		BigEndian,

		/// <summary>
		/// Least significant byte first.
		/// </summary>
		LittleEndian
	}
}
