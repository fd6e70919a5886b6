/*
 * Models an idle operating mode whose only action is closing the driver session for a source when
 * Configure is called; querying, configuration exchange, settings-panel building and attribute
 * interval updates do nothing. Every collection it returns is empty, the preview has no samples,
 * and ActiveFrequencyValue is never assigned, so it stays 0. It still reports support for
 * continuous, single, stepped and burst triggering and for dynamic reconfiguration.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// Represents the operations needed for idle operation mode.
    /// </summary>
    internal sealed class IdleOperatingModeStrategy : IOperationModeStrategy
    {
        /// <inheritdoc />
        public IOperationModeStrategy Duplicate()
        {
            // The instance carries no state to copy, so a new one is an equivalent duplicate.
            return new IdleOperatingModeStrategy();
        }

        /// <inheritdoc />
        public double ActiveFrequencyValue { get; }

        /// <inheritdoc />
        public IEnumerable<TriggerMode> SupportedTriggeringModes => new List<TriggerMode> { TriggerMode.Continuous, TriggerMode.Single, TriggerMode.Stepped, TriggerMode.Burst };

        /// <inheritdoc />
        public bool SupportsDynamicReconfiguration => true;

        /// <inheritdoc />
        public void Configure(
            SourceIdentificationInformation sourceIdInfo,
            IDriverOperations driverOperations,
            IDeviceCapabilities deviceCapabilities,
            StandardWaveformConfiguration waveformConfiguration)
        {
            // Configuring idle means releasing the session; the device capabilities and waveform
            // configuration arguments are not read.
            driverOperations.CloseSession(sourceIdInfo);
        }

        /// <inheritdoc />
        public void Query(
            SourceIdentificationInformation sourceIdInfo,
            IDriverOperations driverOperations,
            StandardWaveformParameters waveformParameters,
            BatchedAttributeSetter attributeSetter)
        {
        }

        /// <inheritdoc />
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            // Idle has no attributes to synchronize.
            return Enumerable.Empty<IAttribute>();
        }

        /// <inheritdoc />
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
        }

        /// <inheritdoc />
        public void BuildTierOneSettingsForSource(SourceIdentificationInformation sourceIdInfo, ISettingsPanelViewModelAttributeBuilder builder, StandardWaveformConfiguration waveformConfiguration, ChannelViewModel channelViewModel)
        {
        }

        /// <inheritdoc />
        public void BuildTierTwoSettingsForSource(SourceIdentificationInformation sourceIdInfo, ITierTwoViewModelAttributeBuilder builder, StandardWaveformConfiguration waveformConfiguration, ChannelViewModel channelViewModel)
        {
        }

        /// <inheritdoc />
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(StandardWaveformConfiguration waveformConfiguration, string channel)
        {
            return Enumerable.Empty<IAttributeDisplayInformation>();
        }

        /// <inheritdoc />
        public double[] GenerateWaveformPreview(StandardWaveformConfiguration waveformConfiguration, int numberOfPoints)
        {
            // Returns zero samples whatever numberOfPoints is requested.
            return new double[] { };
        }

        /// <inheritdoc />
        public void UpdateAttributeIntervals()
        {
            // No-op, Idle has no relevant attributes to update the interval of.
        }
    }
}
