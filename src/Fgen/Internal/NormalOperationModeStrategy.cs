/*
 * Models the normal operation mode's frequency. It owns one frequency attribute, pushes it to the
 * driver together with the standard waveform parameters, and reads it back from queried
 * parameters. It also exposes the attribute to settings panels, synchronization, configuration
 * exchange and TestStand export. The shared StandardWaveformConfiguration decides the rest: its
 * Function value hides frequency for DC voltage, and its active function strategy produces the
 * preview. Duplicate goes through the copy constructor, so a copy starts from a duplicated
 * frequency attribute rather than a fresh default.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Fgen.Resources;
using NationalInstruments.InstrumentFramework.Plugins.Attributes;
using NationalInstruments.InstrumentFramework.Plugins.Attributes.ViewModels;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class NormalOperationModeStrategy : IOperationModeStrategy
    {
        #region Constants

        /// <summary>
        /// Initial frequency, 1,000,000 in the units given by Constants.FrequencyUnitsConstant.
        /// </summary>
        private const double DefaultFrequency = 1000000.0;

        #endregion

        #region Constructors

        public NormalOperationModeStrategy()
        {
            Frequency = CreateFrequencyAttribute();
        }

        public NormalOperationModeStrategy(NormalOperationModeStrategy clone)
        {
            Frequency = clone.Frequency.Duplicate();
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Bounds are set to negative and positive infinity here. The attribute is read-only in
        /// monitor mode and applies changes on commit, with values formatted to significant digits
        /// in frequency units.
        /// </summary>
        private IDoubleAttribute CreateFrequencyAttribute()
        {
            var valueFormatter =
                NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
                    Constants.FrequencyUnitsConstant);

            return AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, 
                UpdateBehavior.WaitForCommit, new HelpSource("Fgen.Channel.Frequency"),
                double.NegativeInfinity, double.PositiveInfinity, DefaultFrequency, valueFormatter);
        }


        #endregion

        #region IOperationModeStrategy

        public IDoubleAttribute Frequency { get; }

        /// <summary>
        /// Continuous is the only trigger mode offered, and a new list is built on each read.
        /// </summary>
        public IEnumerable<TriggerMode> SupportedTriggeringModes
        {
            get
            {
                return new List<TriggerMode>()
                {
                    TriggerMode.Continuous,
                };
            }
        }

        public double ActiveFrequencyValue
        {
            get { return Frequency.CurrentValue; }
        }

        public bool SupportsDynamicReconfiguration
        {
            get { return true; }
        }

        public IOperationModeStrategy Duplicate()
        {
            return new NormalOperationModeStrategy(this);
        }

        /// <summary>
        /// Order matters here. The frequency attribute is first updated against the device
        /// capabilities, then the mode parameters are built, and then the parameters' Frequency is
        /// overwritten with this attribute's value before the driver call, so the driver receives
        /// this mode's frequency.
        /// </summary>
        public void Configure(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, IDeviceCapabilities deviceCapabilities, StandardWaveformConfiguration standardWaveformConfiguration)
        {
            standardWaveformConfiguration.UpdateFrequencyAttribute(sourceIdInfo, deviceCapabilities, Frequency);

            var waveformModeParameters = standardWaveformConfiguration.CreateStandardWaveformModeParameters(sourceIdInfo, deviceCapabilities);
            waveformModeParameters.Frequency = Frequency.CurrentValue;

            driverOperations.ConfigureStandardFunctionMode(sourceIdInfo, waveformModeParameters);
        }

        public void Query(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, StandardWaveformParameters standardWaveformParameters, BatchedAttributeSetter attributeSetter)
        {
            // The frequency write is queued on the batch setter rather than applied immediately.
            // When it runs, the queried value is stored and its interval is recomputed from that
            // new value.
            attributeSetter.AddAction(() =>
            {
                Frequency.CurrentValue = standardWaveformParameters.Frequency;
                UpdateAttributeIntervals();
            }, true);
        }

        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return new List<IAttribute>
            {
                Frequency
            };
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The cast throws InvalidCastException if lexicon is any other IConfigurationLexicon
            // implementation; it is needed to reach the Frequency key.
            var configurationLexicon = (ConfigurationLexicon) lexicon;

            lexicon.ExchangeConfiguration(container, configurationLexicon.Frequency, Frequency, export);
        }

        public void BuildTierOneSettingsForSource(SourceIdentificationInformation sourceIdInfo, ISettingsPanelViewModelAttributeBuilder builder, StandardWaveformConfiguration standardWaveformConfiguration, ChannelViewModel channelViewModel)
        {
            // DC voltage has no frequency, so no frequency row is added for it.
            if (standardWaveformConfiguration.Function.CurrentValue != Function.DCVoltage)
            {
                using (builder.AddRow())
                {
                    builder.AddItem(
                        Frequency.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Frequency, NationalInstruments.Controls.NumericTextBoxInteractionModes.NumericIncrementAndScroll));
                }
            }
        }

        public void BuildTierTwoSettingsForSource(SourceIdentificationInformation sourceIdInfo, ITierTwoViewModelAttributeBuilder builder, StandardWaveformConfiguration standardWaveformConfiguration, ChannelViewModel channelViewModel)
        {
            // The same DC voltage rule applies here, but the item is added directly with no row
            // scope.
            if (standardWaveformConfiguration.Function.CurrentValue != Function.DCVoltage)
            {
                builder.AddItem(
                    Frequency.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Frequency, NationalInstruments.Controls.NumericTextBoxInteractionModes.NumericIncrementAndScroll));
            }
        }

        /// <summary>
        /// Returns an empty list for DC voltage, and otherwise one entry with the formatted
        /// frequency for the channel.
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(
            StandardWaveformConfiguration waveformConfiguration, string channel)
        {
            var tierOneAttributes = new List<IAttributeDisplayInformation>();

            if (waveformConfiguration.Function.CurrentValue != Function.DCVoltage)
            {
                tierOneAttributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    Frequency.FormattedValueWithUnits, Strings.Frequency, channel));
            }
            return tierOneAttributes;

        }

        /// <summary>
        /// Frequency plays no direct part here; the active function strategy draws the preview,
        /// with the argument order swapped between the two signatures.
        /// </summary>
        public double[] GenerateWaveformPreview(StandardWaveformConfiguration waveformConfiguration, int numberOfPoints)
        {
            return waveformConfiguration.ActiveFunctionStrategy.GenerateWaveformPreview(numberOfPoints,
                waveformConfiguration);
        }

        /// <summary>
        /// Updates the attribute's interval from its current value; Query calls this after each
        /// read-back.
        /// </summary>
        public void UpdateAttributeIntervals()
        {
            Frequency.UpdateIntervalBasedOnCurrentValue();
        }

        #endregion

    }
}
