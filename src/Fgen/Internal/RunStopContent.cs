namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// Specifies what the run button offers.
    /// </summary>
    internal enum RunStopContent
    {
        /// <summary>
        /// The instrument is stopped; the button runs it.
        /// </summary>
        Run,

        /// <summary>
        /// The instrument is running; the button stops it.
        /// </summary>
        Stop
    }
}
