using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// What differs between the operation modes of a standard waveform: frequency attributes, panel settings and driver calls.
    /// </summary>
    internal interface IOperationModeStrategy
    {
        /// <summary>
        /// Gets the trigger modes of the operation mode.
        /// </summary>
        IEnumerable<TriggerMode> SupportedTriggeringModes { get; }

        /// <summary>
        /// Gets the frequency the function's constraints are computed at.
        /// </summary>
        double ActiveFrequencyValue { get; }

        /// <summary>
        /// Gets whether attributes can change while generating.
        /// </summary>
        bool SupportsDynamicReconfiguration { get; }

        /// <summary>
        /// Creates a copy of this strategy.
        /// </summary>
        IOperationModeStrategy Duplicate();

        /// <summary>
        /// Configures the driver for the operation mode.
        /// </summary>
        void Configure(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, IDeviceCapabilities deviceCapabilities, StandardWaveformConfiguration standardWaveformConfiguration);

        /// <summary>
        /// Reads the operation mode's attributes from the queried parameters.
        /// </summary>
        void Query(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, StandardWaveformParameters standardWaveformParameters, BatchedAttributeSetter attributeSetter);

        /// <summary>
        /// Gets the attributes kept in step across copies of the memento.
        /// </summary>
        IEnumerable<IAttribute> CollectSynchronizedAttributes();

        /// <summary>
        /// Imports or exports the operation mode's attributes.
        /// </summary>
        void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);

        /// <summary>
        /// Adds the operation mode's settings to the settings panel.
        /// </summary>
        void BuildTierOneSettingsForSource(SourceIdentificationInformation sourceIdInfo, ISettingsPanelViewModelAttributeBuilder builder, StandardWaveformConfiguration waveformConfiguration, ChannelViewModel channelViewModel);

        /// <summary>
        /// Adds the operation mode's settings to the tier two window.
        /// </summary>
        void BuildTierTwoSettingsForSource(SourceIdentificationInformation sourceIdInfo, ITierTwoViewModelAttributeBuilder builder, StandardWaveformConfiguration waveformConfiguration, ChannelViewModel channelViewModel);

        /// <summary>
        /// Gets the operation mode's attributes exported to TestStand.
        /// </summary>
        IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(StandardWaveformConfiguration waveformConfiguration, string channel);

        /// <summary>
        /// Computes the samples of the waveform preview.
        /// </summary>
        double[] GenerateWaveformPreview(StandardWaveformConfiguration waveformConfiguration, int numberOfPoints);

        /// <summary>
        /// Updates the increments of the operation mode's attributes from their values.
        /// </summary>
        void UpdateAttributeIntervals();
    }
}
