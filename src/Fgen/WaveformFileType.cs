namespace NationalInstruments.InstrumentFramework.Fgen
{
    /// <summary>
    /// Specifies the file types supported by the software-defined source.
    /// </summary>
    public enum WaveformFileType
    {
        /// <summary>
        /// Specifies no recognized file type.
        /// </summary>
        None = 0,

        /// <summary>
        /// Specifies a CSV file type.
        /// </summary>
        CSV = 1,

        /// <summary>
        /// Specifies a binary file type.
        /// </summary>
        Binary = 2
    }
}
