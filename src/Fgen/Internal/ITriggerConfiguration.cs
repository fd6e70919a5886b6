using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// The trigger configuration of a channel.
    /// </summary>
    internal interface ITriggerConfiguration : IConfigurationExchange
    {
        /// <summary>
        /// Gets the trigger type.
        /// </summary>
        IEnumAttribute<TriggerType> Type { get; }

        /// <summary>
        /// Gets the trigger mode.
        /// </summary>
        IEnumAttribute<TriggerMode> Mode { get; }

        /// <summary>
        /// Gets the attribute that sends a software trigger when set.
        /// </summary>
        IBooleanAttribute SendSoftwareTrigger { get; }

        /// <summary>
        /// Creates a copy of this configuration for an output mode attribute.
        /// </summary>
        ITriggerConfiguration Duplicate(IEnumAttribute<FGenOutputMode> outputMode);

        /// <summary>
        /// Configures the driver's triggers.
        /// </summary>
        void Configure(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, IDeviceCapabilities deviceCapabilities, IEnumerable<TriggerMode> supportedTriggerModes);

        /// <summary>
        /// Reads the triggers from the driver into the attributes.
        /// </summary>
        void Query(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter);

        /// <summary>
        /// Gets the attributes kept in step across copies of the memento.
        /// </summary>
        IEnumerable<IAttribute> CollectSynchronizedAttributes();

        /// <summary>
        /// Adds the trigger settings to the settings panel.
        /// </summary>
        void BuildTierOneSettingsForSource(SourceIdentificationInformation sourceIdInfo, ISettingsPanelViewModelAttributeBuilder builder);

        /// <summary>
        /// Adds the trigger settings to the tier two window.
        /// </summary>
        void BuildTierTwoSettingsForSource(SourceIdentificationInformation sourceIdInfo, InstrumentViewModel instrumentViewModel, ITierTwoViewModelAttributeBuilder builder);

        /// <summary>
        /// Gets the trigger attributes exported to TestStand.
        /// </summary>
        IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport();

        /// <summary>
        /// Clears the software trigger after it was sent, and makes it unavailable where the mode takes none.
        /// </summary>
        void UpdateSendSoftwareTrigger();

        /// <summary>
        /// Limits the trigger mode to the supported ones.
        /// </summary>
        void UpdateTriggerModeAttribute(IEnumerable<TriggerMode> supportedTriggerModes);
    }
}
