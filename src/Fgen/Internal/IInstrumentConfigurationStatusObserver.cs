namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// Is told when the instrument configuration becomes incomplete.
    /// </summary>
    internal interface IInstrumentConfigurationStatusObserver
    {
        /// <summary>
        /// Called when the instrument configuration becomes incomplete, such as a waveform file with an error.
        /// </summary>
        void OnInstrumentConfigurationIncomplete(object sender);
    }
}
