using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// The configuration of a channel for one <see cref="FGenOutputMode"/>: its attributes, panel settings and driver calls.
    /// </summary>
    internal interface IFunctionConfiguration : IConfigurationExchange
    {
        /// <summary>
        /// Gets the operation mode of the channel.
        /// </summary>
        IEnumAttribute<OperationMode> OperationMode { get; }

        /// <summary>
        /// Gets the path of the waveform file.
        /// </summary>
        IFilePathAttribute WaveformFilePath { get; }

        /// <summary>
        /// Gets the file dialog filters of the waveform files, by file type name.
        /// </summary>
        IReadOnlyDictionary<string, string> SupportedFileExtensions { get; }

        /// <summary>
        /// Gets the attributes whose change redraws the waveform preview.
        /// </summary>
        IEnumerable<IAttribute> AttributesRequiringWaveformUpdate { get; }

        /// <summary>
        /// Gets the trigger modes of the active operation mode.
        /// </summary>
        IEnumerable<TriggerMode> SupportedTriggerModes { get; }

        /// <summary>
        /// Creates a copy of this configuration.
        /// </summary>
        IFunctionConfiguration Duplicate();

        /// <summary>
        /// Gets whether the source supports this configuration.
        /// </summary>
        bool IsSupported(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities);

        /// <summary>
        /// Configures the driver from the attributes.
        /// </summary>
        void Configure(SourceIdentificationInformation sourceIdInfo, SessionType preferredSessionType, IEnumerable<IAttribute> changedAttributes, IDriverOperations driverOperations, InstrumentMemento instrumentMemento, Channel channel);

        /// <summary>
        /// Sends the attributes that change while generating to the driver.
        /// </summary>
        void ConfigureImmediateAttributes(SourceIdentificationInformation sourceIdInfo, IEnumerable<IAttribute> changedAttributes, IDriverOperations driverOperations, IDeviceCapabilities deviceCapabilities, InstrumentMemento instrumentMemento, OutputParameters outputParameters);

        /// <summary>
        /// Reads the configuration from the driver into the attributes.
        /// </summary>
        void Query(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter, IDeviceCapabilities deviceCapabilities, InstrumentMemento instrumentMemento, Channel channel);

        /// <summary>
        /// Updates the attributes for the monitor mode and debug status.
        /// </summary>
        void UpdateAttributesBasedOnDebugState(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, MonitorMode monitorMode, DebugStatus debugStatus);

        /// <summary>
        /// Gets the attributes whose change rebuilds the panel.
        /// </summary>
        IEnumerable<IAttribute> GetAttributesCausingLayoutChange();

        /// <summary>
        /// Gets the attributes kept in step across copies of the memento.
        /// </summary>
        IEnumerable<IAttribute> CollectSynchronizedAttributes();

        /// <summary>
        /// Gets the attributes the second channel of a dual-engine pair shares with the first.
        /// </summary>
        IEnumerable<IAttribute> CollectDualChannelAttributes();

        /// <summary>
        /// Gets the attributes exported to TestStand.
        /// </summary>
        IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string channel);

        /// <summary>
        /// Adds the channel's settings to the settings panel.
        /// </summary>
        void BuildTierOneSettingsForSource(SourceIdentificationInformation sourceIdInfo, ISettingsPanelViewModelAttributeBuilder builder, bool showBlockSeparator, IDeviceCapabilities deviceCapabilities, Channel channel, ChannelViewModel channelViewModel);

        /// <summary>
        /// Adds the channel's settings to the tier two window.
        /// </summary>
        void BuildTierTwoSettingsForSource(SourceIdentificationInformation sourceIdInfo, ITierTwoViewModelAttributeBuilder builder, IDeviceCapabilities deviceCapabilities, Channel channel, ChannelViewModel channelViewModel);

        /// <summary>
        /// Computes the samples of the waveform preview.
        /// </summary>
        double[] GenerateWaveformPreview(Channel channel, int numberOfPoints);
    }
}
