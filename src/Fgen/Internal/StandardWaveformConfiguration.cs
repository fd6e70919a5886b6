/*
 * Keeps one channel's standard-waveform settings as attribute objects (function, operation mode,
 * amplitude, discrete amplitude, offset, duty cycle, phase, buffer size, file path and file
 * samples) and hands most behavior to strategy objects looked up by the selected function and by
 * the selected operation mode. Query reads parameters and the mode from the driver, then queues a
 * batched action that refreshes ranges and copies the values into the attributes. Configure and
 * ConfigureImmediateAttributes do the reverse: they refresh modes, file samples and ranges from
 * device capabilities before sending values to the driver. Settings rows for both panel tiers are
 * built through a table of per-attribute builder delegates, and a second table maps queried driver
 * fields onto attributes. The list of offered operation modes is rebuilt from the monitor,
 * standalone or control state.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Numerics;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Document.Controls;
using NationalInstruments.InstrumentFramework.Fgen.Resources;
using NationalInstruments.InstrumentFramework.Plugins;
using NationalInstruments.Shell;
using NationalInstruments.UI.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// An implementation of IFunctionConfiguration that handles support for all
    /// standard waveform functions defined in NationalInstruments.InstrumentFramework.Fgen.Function.
    /// </summary>
    internal sealed class StandardWaveformConfiguration : IFunctionConfiguration, IConfigurationExchange
    {
        #region Private Constants
        /// <summary>
        /// Starting value of the Amplitude attribute; its range stays unbounded until
        /// UpdateAmplitudeRange narrows it.
        /// </summary>
        private const double DefaultAmplitude = 1.0;
        /// <summary>
        /// Length of the zero-filled sample array that SamplesFromFileAttribute starts with and
        /// that ResetSamplesFromFileAttribute restores.
        /// </summary>
        private const long DefaultNumberOfSamples = 1024;
        /// <summary>
        /// One full cycle in degrees; ConvertPhaseFromDriver wraps driver phase by this amount.
        /// </summary>
        private const double FullCycleDegrees = 360.0;
        /// <summary>
        /// Half a cycle, used as the bound of the Phase attribute range and of the wrapped phase,
        /// so phase stays within -180 to +180 degrees.
        /// </summary>
        private const double HalfCycleDegrees = 180.0;
        /// <summary>
        /// Because the field is thread-static, each thread starts with null, so FormatVolts creates
        /// the formatter lazily on every thread that calls it instead of relying on an initializer.
        /// </summary>
        [ThreadStatic]
        private static DoubleValueFormatter _voltFormatter;
        #endregion

        /// <summary>
        /// Labels for the operation modes offered outside monitor mode. It is also the base set in
        /// monitor mode and the source of the Idle and Normal labels in the per-state mode lists.
        /// </summary>
        private static readonly IDictionary<OperationMode, string> _uIStringForOperationMode = new Dictionary<OperationMode, string>
        {
            { Fgen.OperationMode.Idle, Strings.Idle },
            { Fgen.OperationMode.Normal, Strings.Normal },
            { Fgen.OperationMode.Sweep, Strings.Sweep },
            { Fgen.OperationMode.List, Strings.List },
        };

        /// <summary>
        /// Modes added to the choices only while in monitor mode;
        /// UpdateOperationModeAttributeForMonitorMode merges them with the regular set.
        /// </summary>
        private static readonly IDictionary<OperationMode, string> _uIStringForOperationModeInMonitorMode = new Dictionary<OperationMode, string>
        {
            { Fgen.OperationMode.Arbitrary, Strings.Arbitrary },
            { Fgen.OperationMode.Script, Strings.Script },
            { Fgen.OperationMode.Sequence, Strings.Sequence },
        };

        /// <summary>
        /// One strategy per function value. ActiveFunctionStrategy indexes this table with the
        /// current function, so a function without an entry would throw KeyNotFoundException.
        /// UpdateAvailableFunctions offers only the keys listed here.
        /// </summary>
        private readonly IDictionary<Function, IFunctionStrategy> _strategyForFunction =
            new Dictionary<Function, IFunctionStrategy>
            {
                { Fgen.Function.DCVoltage, new VoltageFunctionStrategy() },
                { Fgen.Function.InvertedSawtooth, new InvertedSawtoothFunctionStrategy() },
                { Fgen.Function.Noise, new NoiseFunctionStrategy() },
                { Fgen.Function.Sawtooth, new SawtoothFunctionStrategy() },
                { Fgen.Function.Sine, new SineFunctionStrategy() },
                { Fgen.Function.Square, new SquareFunctionStrategy() },
                { Fgen.Function.Triangle, new TriangleFunctionStrategy() },
                { Fgen.Function.UserDefined, new UserDefinedFunctionStrategy() }
            };

        /// <summary>
        /// Arbitrary, Sequence and Script each map to their own IdleOperatingModeStrategy instance.
        /// CollectSynchronizedAttributes and ExchangeConfiguration walk every value, not only the
        /// active one. The copy constructor also runs this initializer, so a duplicate gets new
        /// strategy instances rather than the source's.
        /// </summary>
        private readonly IDictionary<OperationMode, IOperationModeStrategy> _strategyForOperationMode =
            new Dictionary<OperationMode, IOperationModeStrategy>
            {
                { Fgen.OperationMode.Idle, new IdleOperatingModeStrategy() },
                { Fgen.OperationMode.Normal, new NormalOperationModeStrategy() },
                { Fgen.OperationMode.Sweep, new SweepOperationModeStrategy() },
                { Fgen.OperationMode.List, new ListOperationModeStrategy() },
                { Fgen.OperationMode.Arbitrary, new IdleOperatingModeStrategy() },
                { Fgen.OperationMode.Sequence, new IdleOperatingModeStrategy() },
                { Fgen.OperationMode.Script, new IdleOperatingModeStrategy() },
            };
        /// <summary>
        /// Tier-one row builders keyed by attribute instance; tier two reuses them. Only the seven
        /// attributes added in CreateTierOneViewModelAttributeDelegates have entries, so looking up
        /// any other attribute throws.
        /// </summary>
        private readonly IDictionary<IAttribute, AddViewModelAttributeDelegate> _addViewModelAttributeDelegateForAttribute;
        /// <summary>
        /// Maps queried driver parameters onto attributes, keyed by attribute instance. Its keys
        /// also serve as the synchronized-attribute list returned by CollectSynchronizedAttributes.
        /// </summary>
        private readonly IDictionary<IAttribute, UpdateAttributeFromQueriedParametersDelegate> _updateAttributeDelegateForAttribute;
        /// <summary>
        /// Enum attribute used in place of Amplitude when the device gives amplitude as a set of
        /// discrete values. CreateStandardWaveformModeParameters copies its value into Amplitude
        /// before parameters go to the driver.
        /// </summary>
        private readonly IEnumAttribute<double> _discreteAmplitude;
        /// <summary>
        /// Cache for AttributesRequiringWaveformUpdate; null until that property is first read.
        /// </summary>
        private IEnumerable<IAttribute> _attributesRequiringWaveformUpdate;

        /// <summary>
        /// Creates every attribute with its defaults, then builds the two delegate tables.
        /// </summary>
        public StandardWaveformConfiguration()
        {
            Function = CreateFunctionAttribute();
            OperationMode = CreateOperationModeAttribute();
            DutyCycle = CreateDutyCycleValueAttribute();
            Amplitude = CreateAmplitudeAttribute();
            Offset = CreateOffsetAttribute();
            Phase = CreatePhaseAttribute();
            _discreteAmplitude = CreateDiscreteAmplitudeAttribute();
            OutputBufferSize = CreateOutputBufferSizeAttribute();
            WaveformFilePath = CreateFileToLoadAttribute();
            SamplesFromFileAttribute = CreateSamplesFromFileAttribute();
            // Must run after all attributes are assigned: the tables use the attribute instances
            // as keys, and a key read before assignment would be null and make Dictionary throw.
            _addViewModelAttributeDelegateForAttribute = CreateTierOneViewModelAttributeDelegates();
            _updateAttributeDelegateForAttribute = CreateUpdateAttributeFromParametersDelegates();
        }

        /// <summary>
        /// Duplicates each attribute, then rebuilds both delegate tables so their keys and lambdas
        /// refer to this copy's attributes, not the source's. UserDefinedWaveformSizeRange and the
        /// cached update list are not copied; they start null.
        /// </summary>
        public StandardWaveformConfiguration(StandardWaveformConfiguration clone)
        {
            Function = clone.Function.Duplicate();
            OperationMode = clone.OperationMode.Duplicate();
            Amplitude = clone.Amplitude.Duplicate();
            Offset = clone.Offset.Duplicate();
            DutyCycle = clone.DutyCycle.Duplicate();
            Phase = clone.Phase.Duplicate();
            _discreteAmplitude = clone._discreteAmplitude.Duplicate();
            OutputBufferSize = clone.OutputBufferSize.Duplicate();

            // The duplicated path attribute is cast back to IFilePathAttribute, because the
            // property and the FileName and UpdateFilePathInformationAttribute members used later
            // need that type.
            WaveformFilePath = (IFilePathAttribute)clone.WaveformFilePath.Duplicate();
            SamplesFromFileAttribute = clone.SamplesFromFileAttribute.Duplicate();
            _addViewModelAttributeDelegateForAttribute = CreateTierOneViewModelAttributeDelegates();
            _updateAttributeDelegateForAttribute = CreateUpdateAttributeFromParametersDelegates();
        }

        public IFilePathAttribute WaveformFilePath { get; }
        public IEnumAttribute<Function> Function { get; }
        public IEnumAttribute<OperationMode> OperationMode { get; }
        public IDoubleAttribute Amplitude { get; }
        public IDoubleAttribute Offset { get; }
        public IDoubleAttribute DutyCycle { get; }
        public IDoubleAttribute Phase { get; }

        /// <summary>
        /// Attributes whose changes affect the previewed waveform. Built on first read and cached,
        /// which holds because the listed properties are get-only. OutputBufferSize and
        /// WaveformFilePath are not in the list, but SamplesFromFileAttribute is.
        /// </summary>
        public IEnumerable<IAttribute> AttributesRequiringWaveformUpdate
        {
            get
            {
                if (_attributesRequiringWaveformUpdate == null)
                {
                    _attributesRequiringWaveformUpdate = new List<IAttribute>
                    {
                        Function,
                        OperationMode,
                        Amplitude,
                        Offset,
                        DutyCycle,
                        Phase,
                        SamplesFromFileAttribute
                    };
                }
                return _attributesRequiringWaveformUpdate;
            }
        }
        public IArrayAttribute<double> SamplesFromFileAttribute { get; }
        public IIntegerAttribute OutputBufferSize { get; }

        /// <summary>
        /// Returns a new dictionary on every read, mapping a display name to a semicolon-separated
        /// file filter pattern.
        /// </summary>
        public IReadOnlyDictionary<string, string> SupportedFileExtensions
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { Strings.CSV, "*.csv;*.txt" }
                };
            }
        }

        /// <summary>
        /// Follows the current operation mode, so the result changes when OperationMode changes.
        /// </summary>
        public IEnumerable<TriggerMode> SupportedTriggerModes
        {
            get { return ActiveOperatingModeStrategy.SupportedTriggeringModes; }
        }

        /// <summary>
        /// Indexes the function table with the current value; a function missing from the table
        /// throws KeyNotFoundException.
        /// </summary>
        public IFunctionStrategy ActiveFunctionStrategy
        {
            get { return _strategyForFunction[Function.CurrentValue]; }
        }

        /// <summary>
        /// Buffer size limits for user-defined waveforms, set by
        /// CreateStandardWaveformModeParameters and UpdateAttributes. Query tells the driver
        /// whether this has been set yet.
        /// </summary>
        private IRange UserDefinedWaveformSizeRange { get; set; }

        /// <summary>
        /// Strategy for the current operation mode; every listed mode has an entry, and three of
        /// them share the idle strategy type.
        /// </summary>
        private IOperationModeStrategy ActiveOperatingModeStrategy
        {
            get { return _strategyForOperationMode[OperationMode.CurrentValue]; }
        }

        /// <summary>
        /// Frequency held by the active mode strategy. GetFrequencyRangeLimits clamps it, and
        /// ConfigureImmediateAttributes sends it to the driver.
        /// </summary>
        private double ActiveFrequencyValue
        {
            get { return ActiveOperatingModeStrategy.ActiveFrequencyValue; }
        }

        /// <summary>
        /// An external waveform is marked by storing a fixed marker string in the file path
        /// attribute rather than a real path; monitor mode writes it and standalone mode clears it.
        /// </summary>
        private bool IsExternalWaveform
        {
            get { return WaveformFilePath.CurrentValue.Equals(Strings.ExternalWaveformConfiguration); }
        }

        /// <summary>
        /// Formats a volts value as a string suitable for display in tier 1 and tier 2 views.
        /// </summary>
        /// <param name="volts">The volts value to format.</param>
        /// <returns>A formatted value string that includes the volts value and units.</returns>
        public static string FormatVolts(double volts)
        {
            // Created on first use for this thread; see the thread-static field.
            if (_voltFormatter == null)
            {
                // Metric-prefix formatter in volts; the formatting arguments are passed through as
                // given.
                _voltFormatter = new DoubleValueFormatter(DoubleFormattingMode.MetricUnits,
                    2,
                    false,
                    UnitsFactory.CreateMetricUnits(Units.Volts),
                    -1,
                    MetricValueFormat.OriginalUnits);
            }

            // Uses the current UI culture for number formatting.
            return _voltFormatter.FormatValueWithUnit(volts, new ValuePresenterArgs(null, CultureInfo.CurrentUICulture));
        }

        public IFunctionConfiguration Duplicate()
        {
            // Deep copy through the copy constructor, which duplicates every attribute.
            return new StandardWaveformConfiguration(this);
        }

        /// <summary>
        /// Reads the standard-function parameters and the device's operation mode from the driver
        /// now. Copying them into attributes is queued on the batched setter. The flag passed to
        /// the driver says whether a user-defined buffer range has been learned yet. After that,
        /// the strategy for the queried mode adds its own query work.
        /// </summary>
        public void Query(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter, IDeviceCapabilities deviceCapabilities, InstrumentMemento instrumentMemento, Channel channel)
        {
            var queriedParameters = driverOperations.QueryStandardFunctionMode(sourceIdInfo, UserDefinedWaveformSizeRange != null);
            // An empty function label means the function choices still hold the initial empty
            // strings from CreateFunctionAttribute. The choices are filled in from device
            // capabilities before any queried function is applied.
            if (string.IsNullOrEmpty(Function.CurrentValueAsString))
            {
                UpdateAvailableFunctions(sourceIdInfo, deviceCapabilities);
            }
            var operatingMode = driverOperations.QueryOperationMode(sourceIdInfo);

            // Deferred work: the lambda keeps the queried parameters and reads the channel's
            // output parameters only when the batched setter runs it.
            attributeSetter.AddAction(() =>
            {
                UpdateAttributesFromQueriedParameters(sourceIdInfo, deviceCapabilities, queriedParameters, instrumentMemento, channel.GetOutputParameters());
            }, true);
            // Indexed by the mode the driver reported, not OperationMode.CurrentValue, because the
            // attribute is only updated later by the batched action and may still hold the old
            // mode.
            _strategyForOperationMode[operatingMode].Query(sourceIdInfo, driverOperations, queriedParameters, attributeSetter);
        }

        /// <summary>
        /// Changing either attribute changes which rows and attributes the panels show, so the
        /// layout must be rebuilt.
        /// </summary>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return new List<IAttribute> { Function, OperationMode };
        }

        /// <summary>
        /// Builds the tier-one panel. The header row always has the channel name and a mode
        /// selector. In idle or monitor-only modes it stops there. Otherwise it adds the function
        /// selector with status and output switch, a file path row for user-defined waveforms, the
        /// mode strategy's rows, one row per function-strategy attribute group, and finally the
        /// tier-two indicator.
        /// </summary>
        public void BuildTierOneSettingsForSource(SourceIdentificationInformation sourceIdInfo, ISettingsPanelViewModelAttributeBuilder builder, bool showBlockSeparator, IDeviceCapabilities deviceCapabilities, Channel channel, ChannelViewModel channelViewModel)
        {
            // Collected before the idle check, but used only when the method continues past it.
            var groupsOfAttributes = ActiveFunctionStrategy.CollectConfigurableTierOneAttributes(this);

            OperationMode operationMode = OperationMode.CurrentValue;
            // Monitor-only modes get the same reduced idle header and layout as Idle.
            bool idle = operationMode.IsIdle() || operationMode.IsMonitorOnlyOperationMode();
            SettingsPanelRowLayoutInformation header = idle
                ? CustomSettingsPanelRowLayoutInformation.IdleChannelHeaderRowLayoutInformation
                : CustomSettingsPanelRowLayoutInformation.ChannelHeaderRowLayoutInformation;
            ISettingsPanelGroupTierTwoInformation tierTwo =
                SettingsPanelGroupTierTwoInformationFactory.CreateSettingsPanelTierTwoInformation(Constants.ChannelSettingsTierTwoWindowIdentifier, channelViewModel.Name, new HelpSource("ChannelSettings"));
            using (builder.AddRow(header, tierTwo))
            {
                channel.AddChannelNameToTier1SettingsPanel(builder);
                // The mode selector is built here with an empty label instead of through the
                // delegate table, whose entry uses the operation mode label; both use the same
                // update action factory.
                builder.AddItem(OperationMode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, string.Empty, EnumControlType.HorizontalRadioButtons,
                    new EnumViewModelAttributeStrategy<OperationMode>(OperationMode, CreateUpdateActionForOperationModeAttribute)));
            }

            if (idle)
            {
                return;
            }

            // Created before the row opens but added as its last item, after the function selector
            // and the generation status.
            IBooleanViewModelAttribute outputEnabled = channel.OutputEnabled.CreateBooleanViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Output, BooleanControlType.SwitchButton);
            using (builder.AddRow(CustomSettingsPanelRowLayoutInformation.OutputAndGenerationStatusRowLayoutInformation))
            {
                // Function selector; the delegate attaches CreateUpdateActionForFunctionAttribute
                // so choosing a function goes through that update action.
                _addViewModelAttributeDelegateForAttribute[Function].Invoke(sourceIdInfo, deviceCapabilities, builder);
                builder.AddCustomItem(new CustomVisualFactory(() => channelViewModel.GenerationStatus));
                builder.AddItem(outputEnabled);
            }

            if (Function.CurrentValue == Fgen.Function.UserDefined)
            {
                using (builder.AddRow())
                {
                    // Read through a lambda so the view model's active configuration is looked up
                    // when the factory creates the visual, not when the row is built.
                    builder.AddCustomItem(new CustomVisualFactory(() => channelViewModel.ActiveConfigurationViewModel.FilePathViewForTierOne));
                }
            }

            // Rows from the operation mode strategy come before the function's attribute groups.
            ActiveOperatingModeStrategy.BuildTierOneSettingsForSource(sourceIdInfo, builder, this, channelViewModel);
            foreach (IEnumerable<IAttribute> group in groupsOfAttributes)
            {
                using (builder.AddRow())
                {
                    foreach (IAttribute attribute in group)
                    {
                        // Every attribute the function strategy returns must have a tier-one
                        // delegate; _discreteAmplitude, WaveformFilePath and
                        // SamplesFromFileAttribute have none. Amplitude's delegate picks the
                        // discrete or continuous control.
                        _addViewModelAttributeDelegateForAttribute[attribute].Invoke(sourceIdInfo, deviceCapabilities, builder);
                    }
                }
            }

            builder.AddCustomItem(new CustomVisualFactory(() => channelViewModel.ActiveConfigurationViewModel.TierOneIndicatorForTierTwoView));
        }

        /// <summary>
        /// Builds the tier-two view as a flat sequence of items. It adds the mode selector, stops
        /// for idle or monitor-only modes, then adds the function selector, the file path view for
        /// user-defined waveforms, the mode strategy's items, every function attribute from both
        /// tiers, and an output selector shown as radio buttons.
        /// </summary>
        public void BuildTierTwoSettingsForSource(SourceIdentificationInformation sourceIdInfo, ITierTwoViewModelAttributeBuilder builder, IDeviceCapabilities deviceCapabilities, Channel channel, ChannelViewModel channelViewModel)
        {
            // Goes through the delegate table, so here the mode selector carries the operation
            // mode label, unlike the unlabeled tier-one header.
            _addViewModelAttributeDelegateForAttribute[OperationMode].Invoke(sourceIdInfo, deviceCapabilities, builder);

            OperationMode operationMode = OperationMode.CurrentValue;
            if (operationMode.IsIdle() || operationMode.IsMonitorOnlyOperationMode())
            {
                return;
            }

            _addViewModelAttributeDelegateForAttribute[Function].Invoke(sourceIdInfo, deviceCapabilities, builder);
            if (Function.CurrentValue == Fgen.Function.UserDefined)
            {
                builder.AddCustomItem(new CustomVisualFactory(() => channelViewModel.ActiveConfigurationViewModel.FilePathViewForTierTwo), GridLength.Auto);
            }

            ActiveOperatingModeStrategy.BuildTierTwoSettingsForSource(sourceIdInfo, builder, this, channelViewModel);
            // Tier-one attributes come first here as well, so tier two shows a superset of tier
            // one.
            IEnumerable<IAttribute> activeAttributes = CollectAggregateTierTwoConfigurableAttributes();
            foreach (IAttribute attribute in activeAttributes)
            {
                _addViewModelAttributeDelegateForAttribute[attribute].Invoke(sourceIdInfo, deviceCapabilities, builder);
            }

            builder.AddItem(channel.OutputEnabled.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Output, EnumControlType.HorizontalRadioButtons));
        }

        /// <summary>
        /// Flattens the tier-one groups and appends the tier-two attributes in that order, without
        /// removing duplicates.
        /// </summary>
        public IEnumerable<IAttribute> CollectAggregateTierTwoConfigurableAttributes()
        {
            IEnumerable<IAttribute> tierOneAttributeGroups = ActiveFunctionStrategy.CollectConfigurableTierOneAttributes(this).SelectMany(x => x);
            IEnumerable<IAttribute> tierTwoAttributes = ActiveFunctionStrategy.CollectConfigurableTierTwoAttributes(this);
            return tierOneAttributeGroups.Concat(tierTwoAttributes);
        }

        /// <summary>
        /// Builds export entries: operation mode and function as strings first, the file name only
        /// for user-defined waveforms, then the mode strategy's entries followed by the function
        /// strategy's.
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string channel)
        {
            var attributeDisplayInformation = new List<IAttributeDisplayInformation>
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(OperationMode.CurrentValueAsString, Strings.OperationMode, channel),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(Function.CurrentValueAsString, Strings.Function, channel),
            };

            if (Function.CurrentValue == Fgen.Function.UserDefined)
            {
                attributeDisplayInformation.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(WaveformFilePath.CurrentValue, InstrumentFramework.Resources.Strings.FileName, channel));
            }

            attributeDisplayInformation.AddRange(ActiveOperatingModeStrategy.CollectAttributesForTestStandExport(this, channel));
            attributeDisplayInformation.AddRange(ActiveFunctionStrategy.CollectAttributesForTestStandExport(this, channel));

            return attributeDisplayInformation;
        }

        public void Configure(SourceIdentificationInformation sourceIdInfo, SessionType preferredSessionType, IEnumerable<IAttribute> changedAttributes, IDriverOperations driverOperations, InstrumentMemento instrumentMemento, Channel channel)
        {
            // Fetched once so the same load impedance, output impedance and terminal configuration
            // feed all range calculations.
            OutputParameters outputParameters = channel.GetOutputParameters();
            // Refreshes mode choices, file samples and ranges. It can throw
            // InvalidWaveformFileException for a bad user-defined file, which stops Configure
            // before anything is sent to the driver.
            UpdateAttributes(sourceIdInfo, channel.DeviceCapabilities, instrumentMemento, outputParameters.LoadImpedance, outputParameters.OutputImpedance, outputParameters.TerminalConfiguration);
            // Runs after UpdateAttributes because that call may switch the operation mode, and the
            // update behavior depends on the active mode.
            UpdateAttributeBehaviorsBasedOnOperationMode();

            channel.ConfigureOutputParameters(driverOperations);
            // The mode strategy is resolved after the mode refresh, so the possibly new mode does
            // the configuration.
            ActiveOperatingModeStrategy.Configure(sourceIdInfo, driverOperations, channel.DeviceCapabilities, this);
        }

        /// <summary>
        /// Pushes values to the driver at once, but only when the active mode supports dynamic
        /// reconfiguration; otherwise it returns without refreshing anything.
        /// </summary>
        public void ConfigureImmediateAttributes(SourceIdentificationInformation sourceIdInfo, IEnumerable<IAttribute> changedAttributes, IDriverOperations driverOperations, IDeviceCapabilities deviceCapabilities, InstrumentMemento instrumentMemento, OutputParameters outputParameters)
        {
            if (!ActiveOperatingModeStrategy.SupportsDynamicReconfiguration)
            {
                return;
            }

            UpdateAttributes(sourceIdInfo, deviceCapabilities, instrumentMemento, outputParameters.LoadImpedance, outputParameters.OutputImpedance, outputParameters.TerminalConfiguration);
            // Besides building the parameters, this may overwrite Amplitude with the discrete
            // amplitude and sets UserDefinedWaveformSizeRange.
            StandardWaveformParameters standardWaveformParameters = CreateStandardWaveformModeParameters(sourceIdInfo, deviceCapabilities);
            driverOperations.UpdateImmediateAttributes(sourceIdInfo, standardWaveformParameters, ActiveFrequencyValue);

            if (Function.CurrentValue == Fgen.Function.UserDefined)
            {
                // For user-defined waveforms the buffer size shown is taken from the parameter
                // object after the driver call.
                OutputBufferSize.CurrentValue = standardWaveformParameters.OutputBufferSize;
            }

            // Intervals are recomputed last so they reflect the values just sent.
            UpdateAttributeIntervals();
        }

        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            // Includes the synchronized attributes of every mode strategy, active or not.
            IEnumerable<IAttribute> operationModeStrategyAttributes = _strategyForOperationMode.Values.SelectMany(strategy => strategy.CollectSynchronizedAttributes());
            // Every update-delegate key counts, including the discrete amplitude, file path, file
            // samples and the operation mode whose delegate does nothing.
            return _updateAttributeDelegateForAttribute.Keys.Concat(operationModeStrategyAttributes);
        }

        public IEnumerable<IAttribute> CollectDualChannelAttributes()
        {
            return Enumerable.Empty<IAttribute>();
        }

        /// <summary>
        /// One method serves both directions, chosen by the export flag. The lexicon must be a
        /// ConfigurationLexicon or the cast throws InvalidCastException. OutputBufferSize and the
        /// file samples are not exchanged; the file path is, and the samples come from the file
        /// later.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            var specificLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, specificLexicon.Function, Function, export);
            lexicon.ExchangeConfiguration(container, specificLexicon.OperatingMode, OperationMode, export);
            lexicon.ExchangeConfiguration(container, specificLexicon.Amplitude, Amplitude, export);
            lexicon.ExchangeConfiguration(container, specificLexicon.DiscreteAmplitude, _discreteAmplitude, export);
            lexicon.ExchangeConfiguration(container, specificLexicon.Offset, Offset, export);
            lexicon.ExchangeConfiguration(container, specificLexicon.DutyCycle, DutyCycle, export);
            lexicon.ExchangeConfiguration(container, specificLexicon.Phase, Phase, export);
            lexicon.ExchangeConfiguration(container, specificLexicon.FilenamePath, WaveformFilePath, export);

            // All mode strategies exchange their settings, so values of inactive modes are kept
            // too.
            foreach (IOperationModeStrategy strategy in _strategyForOperationMode.Values)
            {
                strategy.ExchangeConfiguration(lexicon, container, export);
            }
        }

        /// <summary>
        /// Builds the parameter object sent to the driver. It has side effects: it records the
        /// user-defined buffer range when the device supports that function, and replaces Amplitude
        /// with the discrete amplitude when the device constrains amplitude to fixed values.
        /// </summary>
        public StandardWaveformParameters CreateStandardWaveformModeParameters(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
        {
            bool hasVariableLengthUserDefinedWaveform = false;
            if (deviceCapabilities.SupportedFunctionsForSource(sourceIdInfo).Contains(Fgen.Function.UserDefined))
            {
                UserDefinedWaveformSizeRange = deviceCapabilities.OutputBufferConstraints(sourceIdInfo, Fgen.Function.UserDefined).Range;
                // Variable length when the buffer range has different ends: a range of 16 to 65536
                // gives true, while 1024 to 1024 gives false.
                hasVariableLengthUserDefinedWaveform = UserDefinedWaveformSizeRange.Minimum != UserDefinedWaveformSizeRange.Maximum;
            }

            if (AmplitudeConstraintsAreDiscrete(sourceIdInfo, deviceCapabilities))
            {
                Amplitude.CurrentValue = _discreteAmplitude.CurrentValue;
            }

            return new StandardWaveformParameters
            {
                Function = Function.CurrentValue,
                Amplitude = Amplitude.CurrentValue,
                Offset = Offset.CurrentValue,
                SupportsOffset = Offset.Access == AttributeAccess.ReadWrite,
                Phase = Phase.CurrentValue,
                DutyCycle = DutyCycle.CurrentValue,
                OutputBufferSize = OutputBufferSize.CurrentValue,
                FileToLoad = WaveformFilePath.FileName,
                SamplesFromFile = SamplesFromFileAttribute.CurrentValue,
                SupportsVariableLengthUserDefinedWaveform = hasVariableLengthUserDefinedWaveform,
                IsExternalWaveform = IsExternalWaveform
            };
        }

        /// <summary>
        /// DC voltage has no frequency, so its frequency range is left alone. For square waves the
        /// duty-cycle range is then refreshed for the frequency attribute's current value.
        /// </summary>
        public void UpdateFrequencyAttribute(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, IDoubleAttribute frequencyAttribute)
        {
            if (Function.CurrentValue != Fgen.Function.DCVoltage)
            {
                double minimum, maximum, coercedValue;
                GetFrequencyRangeLimits(sourceIdInfo, deviceCapabilities, out minimum, out maximum, out coercedValue);

                frequencyAttribute.UpdateRange(minimum, maximum, Constants.FrequencyUnitsConstant);
            }

            if (Function.CurrentValue == Fgen.Function.Square)
            {
                var dutyCycleConstraints = deviceCapabilities.DutyCycleConstraints(sourceIdInfo, Fgen.Function.Square, frequencyAttribute.CurrentValue);
                IRange range = dutyCycleConstraints.Range;
                DutyCycle.UpdateRange(range.Minimum, range.Maximum, Constants.DutyCycleUnitsConstant);
            }
        }

        /// <summary>
        /// The active operation mode strategy computes the preview points from this configuration.
        /// </summary>
        public double[] GenerateWaveformPreview(Channel channel, int numberOfPoints)
        {
            return ActiveOperatingModeStrategy.GenerateWaveformPreview(this, numberOfPoints);
        }

        public bool IsSupported(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
        {
            // Every device is accepted for this configuration.
            return true;
        }

        /// <summary>
        /// Adjusts the file path for the current debug state, then rebuilds the operation mode
        /// choices. Standalone clears an external-waveform marker. Control mode resets the samples
        /// after a file error on a user-defined waveform. Monitor mode stores the marker.
        /// </summary>
        public void UpdateAttributesBasedOnDebugState(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, MonitorMode monitorMode, DebugStatus debugStatus)
        {
            if (monitorMode.IsStandaloneMode(debugStatus))
            {
                if (IsExternalWaveform)
                {
                    WaveformFilePath.CurrentValue = string.Empty;
                }

                if (FileParsingHelper.IsFilePathEmpty(WaveformFilePath.CurrentValue))
                {
                    // Both flags false marks an empty path as invalid for path and content, the
                    // same flag pair UpdateAttributes derives from a file error.
                    WaveformFilePath.UpdateFilePathInformationAttribute(false, false);
                }
            }
            else if (monitorMode.IsControlMode(debugStatus))
            {
                if (WaveformFilePath.HasError() && Function.CurrentValue == Fgen.Function.UserDefined)
                {
                    ResetSamplesFromFileAttribute();
                }
            }
            else if (monitorMode.IsMonitorMode(debugStatus))
            {
                // In monitor mode the path shows the external-waveform marker instead of a file,
                // and both validity flags are set to true.
                WaveformFilePath.CurrentValue = Strings.ExternalWaveformConfiguration;
                WaveformFilePath.UpdateFilePathInformationAttribute(true, true);
            }

            // Runs for every state, after the file path handling.
            UpdateOperationMode(sourceIdInfo, deviceCapabilities, monitorMode, debugStatus);
        }

        internal static double ConvertPeakToPeakAmplitudeToPeakAmplitude(double amplitudePeakToPeak)
        {
            // Example: 2.0 V peak-to-peak gives 1.0 V peak.
            return amplitudePeakToPeak / 2.0;
        }

        /// <summary>
        /// Normal is always offered; Sweep and List only when the device reports frequency-list
        /// capabilities. Idle is never added here; callers decide whether to add it.
        /// </summary>
        private static IDictionary<OperationMode, string> GetSupportedOperationModeEnumValuePairs(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
        {
            var dictionary = new Dictionary<OperationMode, string>
            {
                { Fgen.OperationMode.Normal, _uIStringForOperationMode[Fgen.OperationMode.Normal] }
            };
            if (deviceCapabilities.FrequencyListModeCapabilities(sourceIdInfo) != null)
            {
                dictionary.Add(Fgen.OperationMode.Sweep, Strings.Sweep);
                dictionary.Add(Fgen.OperationMode.List, Strings.List);
            }

            return dictionary;
        }

        /// <summary>
        /// Wraps a driver phase into -180 to +180 degrees, matching the Phase attribute range. C# %
        /// keeps the sign of the dividend. Examples: 270 gives -90; 540 gives 180, which stays
        /// since only values above 180 are shifted; -270 gives 90; -190 gives 170; 720 gives 0.
        /// </summary>
        private static double ConvertPhaseFromDriver(double driverPhase)
        {
            double phase = driverPhase % FullCycleDegrees;
            if (phase > HalfCycleDegrees)
            {
                phase -= FullCycleDegrees;
            }

            if (phase < -HalfCycleDegrees)
            {
                phase += FullCycleDegrees;
            }

            return phase;
        }

        /// <summary>
        /// Gets the device's frequency range for the current function and clamps the active
        /// frequency into it. For a variable-size user-defined buffer the maximum becomes the
        /// maximum sample rate divided by the sample count. Example: 100 MS/s over 1000 samples
        /// gives a maximum of 100 kHz, and an active 250 kHz is coerced to 100 kHz.
        /// </summary>
        private void GetFrequencyRangeLimits(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, out double minimum, out double maximum, out double coercedValue)
        {
            IRange functionRange = deviceCapabilities.FrequencyRangeForFunction(Function.CurrentValue, sourceIdInfo);
            minimum = functionRange.Minimum;
            maximum = functionRange.Maximum;
            if (Function.CurrentValue == Fgen.Function.UserDefined)
            {
                IRange bufferRange = deviceCapabilities.OutputBufferConstraints(sourceIdInfo, Fgen.Function.UserDefined).Range;
                // must be a variable size waveform for this to have an effect
                if (!EqualityUtility.EqualWithinTolerance(bufferRange.Minimum, bufferRange.Maximum))
                {
                    double maximumSampleRate = deviceCapabilities.MaximumSampleRate(sourceIdInfo);
                    maximum = maximumSampleRate / SamplesFromFileAttribute.CurrentValue.Length;
                }
            }

            // Clamps from below first, then from above; if the minimum exceeds the maximum, the
            // maximum wins.
            coercedValue = Math.Max(minimum, ActiveFrequencyValue);
            coercedValue = Math.Min(coercedValue, maximum);
        }

        /// <summary>
        /// Runs later, inside the batched setter queued by Query. The function is taken from the
        /// driver except in List or Sweep outside monitor mode. Ranges are refreshed before the
        /// values are written. Each active function attribute is then copied from the driver
        /// parameters, with the discrete amplitude written instead of Amplitude when the device's
        /// amplitudes are discrete.
        /// </summary>
        private void UpdateAttributesFromQueriedParameters(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, StandardWaveformParameters queriedParameters, InstrumentMemento instrumentMemento, OutputParameters outputParameters)
        {
            if ((OperationMode.CurrentValue != Fgen.OperationMode.List && OperationMode.CurrentValue != Fgen.OperationMode.Sweep) ||
                instrumentMemento.MonitorMode.CurrentValue.IsMonitorMode(instrumentMemento.DebugStatus.CurrentValue))
            {
                _updateAttributeDelegateForAttribute[Function].Invoke(queriedParameters);
            }

            UpdateAttributeRanges(sourceIdInfo, deviceCapabilities, outputParameters.LoadImpedance, outputParameters.OutputImpedance, outputParameters.TerminalConfiguration);
            foreach (IAttribute attribute in CollectActiveFunctionStrategyConfigurableAttributes())
            {
                IAttribute target = attribute;
                if (target == Amplitude && AmplitudeConstraintsAreDiscrete(sourceIdInfo, deviceCapabilities))
                {
                    target = _discreteAmplitude;
                }

                // Every attribute returned by the function strategy needs an update delegate, or
                // the lookup throws KeyNotFoundException.
                _updateAttributeDelegateForAttribute[target].Invoke(queriedParameters);
            }

            UpdateAttributeIntervals();
        }

        /// <summary>
        /// DC voltage skips the amplitude range. The offset range is updated afterward in all
        /// cases, because its constraints use the current amplitude.
        /// </summary>
        private void UpdateAttributeRanges(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, double loadImpedance, double outputImpedance, TerminalConfiguration terminalConfiguration)
        {
            if (Function.CurrentValue != Fgen.Function.DCVoltage)
            {
                UpdateAmplitudeRange(sourceIdInfo, deviceCapabilities, loadImpedance, outputImpedance, terminalConfiguration);
            }

            UpdateOffsetRange(sourceIdInfo, deviceCapabilities, loadImpedance, outputImpedance, terminalConfiguration);
        }

        /// <summary>
        /// Recomputes step intervals for amplitude and offset from their current values, then lets
        /// the active mode strategy do the same for its attributes.
        /// </summary>
        private void UpdateAttributeIntervals()
        {
            Amplitude.UpdateIntervalBasedOnCurrentValue();
            Offset.UpdateIntervalBasedOnCurrentValue();
            ActiveOperatingModeStrategy.UpdateAttributeIntervals();
        }

        /// <summary>
        /// Same attributes in the same order as CollectAggregateTierTwoConfigurableAttributes,
        /// returned as a concrete list.
        /// </summary>
        private IEnumerable<IAttribute> CollectActiveFunctionStrategyConfigurableAttributes()
        {
            var attributes = new List<IAttribute>();
            IEnumerable<IEnumerable<IAttribute>> ownAttributes = ActiveFunctionStrategy.CollectConfigurableTierOneAttributes(this);
            attributes.AddRange(ownAttributes.SelectMany(x => x));

            IEnumerable<IAttribute> ownAttributesTierTwo = ActiveFunctionStrategy.CollectConfigurableTierTwoAttributes(this);
            attributes.AddRange(ownAttributesTierTwo);

            return attributes;
        }

        private IDoubleAttribute CreateDutyCycleValueAttribute()
        {
            var dutyCycleFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(Constants.DutyCycleUnitsConstant, Constants.NumberOfDigitsForInputAttributes, false);
            // Percent range 0 to 100 with default 50; updates immediately.
            // UpdateFrequencyAttribute narrows the range for square waves.
            var dutyCycle = AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, new HelpSource("Fgen.SquareFunctionConfiguration.DutyCycleValue"), 0.0, 100.0, 50.0, dutyCycleFormatter);
            dutyCycle.Label = Strings.DutyCycle;
            return dutyCycle;
        }

        private IEnumAttribute<Function> CreateFunctionAttribute()
        {
            // Every Function value starts with an empty label. Query and UpdateAttributes treat an
            // empty current label as the sign that UpdateAvailableFunctions has not yet replaced
            // these with the device's supported functions.
            Dictionary<Function, string> functions = Enum.GetValues(typeof(Function)).Cast<Function>().ToDictionary(function => function, _ => string.Empty);

            return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Deferred, new HelpSource("Fgen.Channel.Function"), functions, InstrumentMemento.DefaultChannelFunctionType);
        }

        private IEnumAttribute<OperationMode> CreateOperationModeAttribute()
        {
            // Starts with the four regular modes and Normal selected; the per-state update methods
            // narrow or widen the choices later.
            return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeOrInactiveInControllerModeReadOnly, UpdateBehavior.Deferred, new HelpSource("Fgen.Channel.OperationMode"), _uIStringForOperationMode, Fgen.OperationMode.Normal);
        }

        private IDoubleAttribute CreateAmplitudeAttribute()
        {
            var amplitudeFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(Constants.AmplitudeUnitsConstant, Constants.NumberOfDigitsForInputAttributes, MetricValueFormat.ScaledUnits);
            // Unbounded range until UpdateAmplitudeRange applies device constraints.
            return AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, new HelpSource("Fgen.Channel.Amplitude"), double.NegativeInfinity, double.PositiveInfinity, DefaultAmplitude, amplitudeFormatter);
        }

        private IDoubleAttribute CreateOffsetAttribute()
        {
            var offsetFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(Constants.OffsetUnitsConstant, Constants.NumberOfDigitsForInputAttributes, MetricValueFormat.ScaledUnits);
            // Step interval derived from a value of 1.0; passed to the offset attribute below.
            double stablePercentage = DoubleAttribute.GetPercentageIntervalForValue(1.0);
            // Range, minimum and default are all 0, so offset cannot move until UpdateOffsetRange
            // sets real limits and read-write access.
            return AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, new HelpSource("Fgen.Channel.Offset"), 0, 0, 0, stablePercentage, offsetFormatter);
        }

        private IEnumAttribute<double> CreateDiscreteAmplitudeAttribute()
        {
            // A single 0 V placeholder choice, replaced by UpdateAmplitudeRange when the device
            // reports discrete amplitudes.
            var supportedAmplitude = new Dictionary<double, string>
            {
                { 0.0, FormatVolts(0.0) }
            };
            return AttributeFactory.CreateEnumCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, new HelpSource("Fgen.Channel.DiscreteAmplitude"), supportedAmplitude, 0.0);
        }

        private IDoubleAttribute CreatePhaseAttribute()
        {
            // Deferred updates, limited to -180 to +180 degrees, default 0.
            return AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Deferred, new HelpSource("Fgen.Channel.Phase"), Constants.PhaseUnitsConstant, -HalfCycleDegrees, HalfCycleDegrees, 0.0);
        }

        private IIntegerAttribute CreateOutputBufferSizeAttribute()
        {
            // Always read-only, from 0 to int.MaxValue; it changes only from driver parameters.
            return AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.Immediate, new HelpSource("Fgen.Channel.OutputBufferSize"), Constants.OutputBufferUnitsConstant, 0L, int.MaxValue, 0L);
        }

        private IFilePathAttribute CreateFileToLoadAttribute()
        {
            // Starts with an empty path, which FileParsingHelper treats as empty, so
            // UpdateAttributes fills samples with zeros.
            return new FilePathAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Deferred, new HelpSource("Fgen.LoadFileForUserDefinedWaveform"), string.Empty);
        }

        private IArrayAttribute<double> CreateSamplesFromFileAttribute()
        {
            // Starts as DefaultNumberOfSamples zeros.
            return AttributeFactory.CreateArrayAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, new HelpSource("Fgen.Channel.SamplesFromFile"), new double[DefaultNumberOfSamples]);
        }

        /// <summary>
        /// A null Range means the device allows only discrete amplitudes. The discrete enum then
        /// gets one choice per value, labeled in volts, and Amplitude's own range is opened to 0
        /// through double.MaxValue so a value copied from the enum fits. Otherwise Amplitude takes
        /// the device's continuous range.
        /// </summary>
        private void UpdateAmplitudeRange(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, double loadImpedance, double outputImpedance, TerminalConfiguration terminalConfiguration)
        {
            IAttributeValueConstraints constraints = GetAmplitudeConstraints(sourceIdInfo, deviceCapabilities, loadImpedance, outputImpedance, terminalConfiguration);
            if (ConstraintsAreDiscrete(constraints))
            {
                var choices = constraints.DiscreteValues.ToDictionary(value => value,
                    value =>
                    {
                        return (IEnumValueInformation)new EnumValueInformation
                        {
                            Enabled = true,
                            ValueAsString = FormatVolts(value)
                        };
                    });

                _discreteAmplitude.UpdateSupportedEnumValueInformationPairs(choices);
                Amplitude.UpdateRange(0, double.MaxValue, Constants.AmplitudeUnitsConstant);
            }
            else
            {
                Amplitude.UpdateRange(constraints.Range.Minimum, constraints.Range.Maximum, Constants.AmplitudeUnitsConstant);
            }
        }

        private void UpdateOffsetRange(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, double loadImpedance, double outputImpedance, TerminalConfiguration terminalConfiguration)
        {
            double amplitude = Amplitude.CurrentValue;
            Function function = Function.CurrentValue;

            // Offset limits depend on the current function, terminal configuration, amplitude and
            // impedances.
            IRange range = deviceCapabilities.OffsetConstraints(sourceIdInfo, function, terminalConfiguration, amplitude, loadImpedance, outputImpedance).Range;
            Offset.UpdateRange(range.Minimum, range.Maximum, Constants.OffsetUnitsConstant);
            // A single-point range, such as 0 to 0, makes offset read-only.
            // CreateStandardWaveformModeParameters then reports it as not supported.
            if (Offset.Minimum == Offset.Maximum)
            {
                Offset.MarkReadOnly();
            }
            else
            {
                Offset.UpdateReadWriteAccess();
            }
        }

        /// <summary>
        /// Builders used by both tiers, since the tier-two builder is passed to the same delegates.
        /// Function and OperationMode get enum selectors with custom update actions, Amplitude
        /// decides between discrete and continuous controls when the row is built, and the numeric
        /// fields accept arrow keys, button clicks and typed input.
        /// </summary>
        private IDictionary<IAttribute, AddViewModelAttributeDelegate> CreateTierOneViewModelAttributeDelegates()
        {
            return new Dictionary<IAttribute, AddViewModelAttributeDelegate>
            {
                {
                    Function, (sourceIdInfo, deviceCapabilities, builder) =>
                    {
                        // Its update action may change the function's update behavior when no file
                        // has been chosen; see CreateUpdateActionForFunctionAttribute.
                        builder.AddItem(Function.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Waveform,
                            EnumControlType.HorizontalRadioButtons,
                            new EnumViewModelAttributeStrategy<Function>(Function, CreateUpdateActionForFunctionAttribute)));
                    }
                },
                {
                    OperationMode, (sourceIdInfo, deviceCapabilities, builder) =>
                    {
                        builder.AddItem(OperationMode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.OperationMode, EnumControlType.HorizontalRadioButtons,
                            new EnumViewModelAttributeStrategy<OperationMode>(OperationMode, CreateUpdateActionForOperationModeAttribute)));
                    }
                },
                {
                    Amplitude, (sourceIdInfo, deviceCapabilities, builder) =>
                    {
                        builder.AddItem(CreateAmplitudeViewModelAttribute(sourceIdInfo, deviceCapabilities, builder));
                    }
                },
                {
                    Offset, (sourceIdInfo, deviceCapabilities, builder) =>
                    {
                        builder.AddItem(Offset.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Offset, NumericTextBoxInteractionModes.ArrowKeys | NumericTextBoxInteractionModes.ButtonClicks | NumericTextBoxInteractionModes.TextInput));
                    }
                },
                {
                    DutyCycle, (sourceIdInfo, deviceCapabilities, builder) =>
                    {
                        builder.AddItem(DutyCycle.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.DutyCycle, NumericTextBoxInteractionModes.ArrowKeys | NumericTextBoxInteractionModes.ButtonClicks | NumericTextBoxInteractionModes.TextInput));
                    }
                },
                {
                    Phase, (sourceIdInfo, deviceCapabilities, builder) =>
                    {
                        builder.AddItem(Phase.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Phase, NumericTextBoxInteractionModes.ArrowKeys | NumericTextBoxInteractionModes.ButtonClicks | NumericTextBoxInteractionModes.TextInput));
                    }
                },
                {
                    OutputBufferSize, (sourceIdInfo, deviceCapabilities, builder) =>
                    {
                        builder.AddItem(OutputBufferSize.CreateReadOnlyIntegerViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.OutputBufferSize));
                    }
                },
            };
        }

        /// <summary>
        /// Each delegate copies one field of the driver parameters into its attribute. Both
        /// Amplitude and the discrete amplitude read the same Amplitude field. OperationMode's
        /// entry does nothing and exists only so the attribute counts as a key here.
        /// </summary>
        private IDictionary<IAttribute, UpdateAttributeFromQueriedParametersDelegate> CreateUpdateAttributeFromParametersDelegates()
        {
            return new Dictionary<IAttribute, UpdateAttributeFromQueriedParametersDelegate>
            {
                {
                    Function, parameters =>
                    {
                        Function.CurrentValue = parameters.Function;
                    }
                },
                {
                    Amplitude, parameters =>
                    {
                        Amplitude.CurrentValue = parameters.Amplitude;
                    }
                },
                {
                    _discreteAmplitude, parameters =>
                    {
                        _discreteAmplitude.CurrentValue = parameters.Amplitude;
                    }
                },
                {
                    Offset, parameters =>
                    {
                        Offset.CurrentValue = parameters.Offset;
                    }
                },
                {
                    DutyCycle, parameters =>
                    {
                        DutyCycle.CurrentValue = parameters.DutyCycle;
                    }
                },
                {
                    Phase, parameters =>
                    {
                        // The driver phase is wrapped into -180 to +180 degrees before it is
                        // stored.
                        Phase.CurrentValue = ConvertPhaseFromDriver(parameters.Phase);
                    }
                },
                {
                    OutputBufferSize, parameters =>
                    {
                        OutputBufferSize.CurrentValue = parameters.OutputBufferSize;
                    }
                },
                {
                    WaveformFilePath, parameters =>
                    {
                        WaveformFilePath.CurrentValue = parameters.FileToLoad;
                    }
                },
                {
                    SamplesFromFileAttribute, parameters =>
                    {
                        SamplesFromFileAttribute.CurrentValue = parameters.SamplesFromFile;
                    }
                },
                {
                    OperationMode, parameters => {}
                },
            };
        }

        /// <summary>
        /// Decided by the device's constraints at the fixed default impedances, so the same
        /// attribute serves both the control and CreateStandardWaveformModeParameters.
        /// </summary>
        private IViewModelAttribute CreateAmplitudeViewModelAttribute(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, IViewModelAttributeBuilder builder)
        {
            if (AmplitudeConstraintsAreDiscrete(sourceIdInfo, deviceCapabilities))
            {
                return _discreteAmplitude.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Amplitude, EnumControlType.HorizontalRadioButtons);
            }
            else
            {
                return Amplitude.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Amplitude, NumericTextBoxInteractionModes.ArrowKeys | NumericTextBoxInteractionModes.ButtonClicks | NumericTextBoxInteractionModes.TextInput);
            }
        }

        /// <summary>
        /// Exactly one list is rebuilt for the first state that matches; if none match, the choices
        /// stay as they are.
        /// </summary>
        private void UpdateOperationMode(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, MonitorMode monitorMode, DebugStatus debugStatus)
        {
            if (monitorMode.IsMonitorMode(debugStatus))
            {
                UpdateOperationModeAttributeForMonitorMode();
            }
            else if (monitorMode.IsStandaloneMode(debugStatus))
            {
                UpdateOperationModeAttributeForStandaloneMode(sourceIdInfo, deviceCapabilities);
            }
            else if (monitorMode.IsControlMode(debugStatus))
            {
                UpdateOperationModeAttributeForControllerMode(sourceIdInfo, deviceCapabilities);
            }
        }

        /// <summary>
        /// Refreshes the mode choices, fills the function choices if they are still empty, and
        /// loads user-defined samples. An external marker or an empty path fills zeros of the
        /// minimum buffer length and returns early. A file error does the same and rethrows. In all
        /// of these cases the final range refresh is skipped.
        /// </summary>
        private void UpdateAttributes(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, InstrumentMemento instrumentMemento, double loadImpedance, double outputImpedance, TerminalConfiguration terminalConfiguration)
        {
            UpdateOperationMode(sourceIdInfo, deviceCapabilities, instrumentMemento.MonitorMode.CurrentValue, instrumentMemento.DebugStatus.CurrentValue);
            if (Function.CurrentValueAsString == string.Empty)
            {
                UpdateAvailableFunctions(sourceIdInfo, deviceCapabilities);
            }

            if (Function.CurrentValue == Fgen.Function.UserDefined)
            {
                // Recorded here so Query can tell the driver a user-defined range is known.
                UserDefinedWaveformSizeRange = deviceCapabilities.OutputBufferConstraints(sourceIdInfo, Function.CurrentValue).Range;

                if (IsExternalWaveform)
                {
                    // Zero samples of the minimum buffer length; for a minimum of 16 that is 16
                    // zeros. The range bound is cast from double to long for the array length.
                    SamplesFromFileAttribute.CurrentValue = new double[(long)UserDefinedWaveformSizeRange.Minimum];
                    return;
                }
                else if (FileParsingHelper.IsFilePathEmpty(WaveformFilePath.CurrentValue))
                {
                    SamplesFromFileAttribute.CurrentValue = new double[(long)UserDefinedWaveformSizeRange.Minimum];
                    WaveformFilePath.UpdateFilePathInformationAttribute(false, false);
                    return;
                }
                else
                {
                    try
                    {
                        // Reads samples from the file, checked against the buffer size range. On
                        // success both path and content are marked valid.
                        SamplesFromFileAttribute.CurrentValue = FileParsingHelper.GetValuesFromFileForUserDefinedFunction(WaveformFilePath.FileName, WaveformFilePath.CurrentValue, UserDefinedWaveformSizeRange);
                        WaveformFilePath.UpdateFilePathInformationAttribute(true, true);
                    }
                    catch (InvalidWaveformFileException e)
                    {
                        SamplesFromFileAttribute.CurrentValue = new double[(long)UserDefinedWaveformSizeRange.Minimum];
                        // Flags the path and the content separately, so the view can show which of
                        // them is wrong.
                        WaveformFilePath.UpdateFilePathInformationAttribute(!e.FileErrorType.IsPathInvalid(), !e.FileErrorType.IsContentInvalid());
                        // Rethrown after the placeholder samples and flags are set, so the caller
                        // still sees the failure while the attributes stay consistent.
                        throw;
                    }
                }
            }

            UpdateAttributeRanges(sourceIdInfo, deviceCapabilities, loadImpedance, outputImpedance, terminalConfiguration);
        }

        /// <summary>
        /// Offers only functions that have a strategy and that the device supports for this source,
        /// each labeled with the strategy's localized name and icon.
        /// </summary>
        private void UpdateAvailableFunctions(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
        {
            IEnumerable<Function> supportedFunctions = deviceCapabilities.SupportedFunctionsForSource(sourceIdInfo);
            var functionValuePairs = new Dictionary<Function, IEnumValueInformation>();
            foreach (Function function in _strategyForFunction.Keys)
            {
                if (supportedFunctions.Contains(function))
                {
                    IFunctionStrategy functionStrategy = _strategyForFunction[function];
                    functionValuePairs[function] = new EnumValueInformation
                    {
                        ValueAsString = functionStrategy.LocalizedName,
                        Icon = functionStrategy.Icon,
                        Enabled = true
                    };
                }
            }

            Function.UpdateSupportedEnumValueInformationPairs(functionValuePairs);
        }

        /// <summary>
        /// Uses a fixed single-ended, 50 ohm load and 0 ohm output impedance, independent of the
        /// channel's actual output settings, so the answer does not change with those settings.
        /// </summary>
        private bool AmplitudeConstraintsAreDiscrete(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
        {
            var terminalConfiguration = TerminalConfiguration.SingleEnded;
            double loadImpedance = 50.0;
            double outputImpedance = 0.0;
            var constraints = GetAmplitudeConstraints(sourceIdInfo, deviceCapabilities, loadImpedance, outputImpedance, terminalConfiguration);
            return ConstraintsAreDiscrete(constraints);
        }

        private bool ConstraintsAreDiscrete(IAttributeValueConstraints constraints)
        {
            // Constraints without a continuous Range are treated as discrete.
            return constraints.Range == null;
        }

        private IAttributeValueConstraints GetAmplitudeConstraints(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, double loadImpedance, double outputImpedance, TerminalConfiguration terminalConfiguration)
        {
            // Only the clamped frequency is needed, so the constraints are asked for at a
            // frequency within the function's limits.
            GetFrequencyRangeLimits(sourceIdInfo, deviceCapabilities, out _, out _, out double coercedValue);
            // Amplitude limits also depend on the current offset.
            return deviceCapabilities.AmplitudeConstraints(sourceIdInfo, Function.CurrentValue, terminalConfiguration, loadImpedance, outputImpedance, coercedValue, Offset.CurrentValue);
        }

        /// <summary>
        /// Idle is offered first, and only when the channel supports it, followed by Normal and,
        /// when available, Sweep and List. The current mode is kept if it is still offered;
        /// otherwise the first key of the new dictionary is chosen.
        /// </summary>
        private void UpdateOperationModeAttributeForStandaloneMode(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
        {
            var possibleOperationModes = new Dictionary<OperationMode, string>();

            if (Channel.SupportsIdleMode(sourceIdInfo, deviceCapabilities))
            {
                possibleOperationModes.Add(Fgen.OperationMode.Idle, _uIStringForOperationMode[Fgen.OperationMode.Idle]);
            }

            possibleOperationModes.AddRange(GetSupportedOperationModeEnumValuePairs(sourceIdInfo, deviceCapabilities));

            OperationMode valueToSwitchTo = OperationMode.CurrentValue;
            if (!possibleOperationModes.ContainsKey(valueToSwitchTo))
            {
                valueToSwitchTo = possibleOperationModes.Keys.First();
            }

            OperationMode.UpdateSupportedEnumValuePairsAndValue(possibleOperationModes, valueToSwitchTo);
        }

        private void UpdateOperationModeAttributeForMonitorMode()
        {
            // Copies the regular set so the shared static dictionary is not modified, then adds
            // the monitor-only modes; all seven modes are offered and the current one is kept.
            var possibleOperationModes = new Dictionary<OperationMode, string>(_uIStringForOperationMode);
            possibleOperationModes.AddRange(_uIStringForOperationModeInMonitorMode);
            OperationMode.UpdateSupportedEnumValuePairsAndValue(possibleOperationModes, OperationMode.CurrentValue);
        }

        /// <summary>
        /// In control mode Idle is always offered, along with the device's other modes. The list is
        /// rebuilt only when the set of keys differs. Example: current Idle and Normal against new
        /// Idle and Normal returns early; when the device adds Sweep and List, the counts 2 and 4
        /// differ and the list is rebuilt.
        /// </summary>
        private void UpdateOperationModeAttributeForControllerMode(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
        {
            var possibleOperationModes = new Dictionary<OperationMode, string>
            {
                { Fgen.OperationMode.Idle, _uIStringForOperationMode[Fgen.OperationMode.Idle] }
            };

            possibleOperationModes.AddRange(GetSupportedOperationModeEnumValuePairs(sourceIdInfo, deviceCapabilities));

            // only update when the supported operation modes change
            if ((OperationMode.SupportedEnumValueInformationPairs.Count == possibleOperationModes.Count) &&
                possibleOperationModes.Keys.All(x => OperationMode.SupportedEnumValueInformationPairs.ContainsKey(x)))
            {
                return;
            }

            OperationMode.UpdateSupportedEnumValuePairsAndValue(possibleOperationModes, OperationMode.CurrentValue);
        }

        /// <summary>
        /// Amplitude, offset and duty cycle update immediately only when the active mode supports
        /// dynamic reconfiguration; otherwise they are deferred. Phase and the other attributes
        /// keep the behavior they were created with.
        /// </summary>
        private void UpdateAttributeBehaviorsBasedOnOperationMode()
        {
            var attributesToUpdate = new List<IAttribute>
            {
                Amplitude,
                Offset,
                DutyCycle
            };

            UpdateBehavior updateBehavior = ActiveOperatingModeStrategy.SupportsDynamicReconfiguration ? UpdateBehavior.Immediate : UpdateBehavior.Deferred;
            foreach (var attribute in attributesToUpdate)
            {
                attribute.ModifyUpdateBehavior(updateBehavior);
            }
        }

        /// <summary>
        /// Builds the action that applies a new function. Choosing user-defined while no file name
        /// is set gets UpdateBehavior.Indefinitely instead of Deferred. The value is assigned only
        /// when the action runs.
        /// </summary>
        private IUpdateAction CreateUpdateActionForFunctionAttribute(object newValueAsObject, System.Action completion)
        {
            UpdateBehavior updateBehavior = UpdateBehavior.Deferred;

            var newValue = (Function)newValueAsObject;

            if (newValue == Fgen.Function.UserDefined && string.IsNullOrEmpty(WaveformFilePath.FileName))
            {
                updateBehavior = UpdateBehavior.Indefinitely;
            }

            return new UpdateAction(() => { Function.CurrentValue = newValue; }, updateBehavior);
        }

        /// <summary>
        /// Same rule as for the function selector, applied when entering any non-idle mode while
        /// user-defined is selected without a file name.
        /// </summary>
        private IUpdateAction CreateUpdateActionForOperationModeAttribute(object newValueAsObject, System.Action completion)
        {
            UpdateBehavior updateBehavior = UpdateBehavior.Deferred;

            var newValue = (OperationMode)newValueAsObject;

            if (newValue != Fgen.OperationMode.Idle && Function.CurrentValue == Fgen.Function.UserDefined && string.IsNullOrEmpty(WaveformFilePath.FileName))
            {
                updateBehavior = UpdateBehavior.Indefinitely;
            }

            return new UpdateAction(() => { OperationMode.CurrentValue = newValue; }, updateBehavior);
        }

        /// <summary>
        /// Restores DefaultNumberOfSamples zeros, whereas UpdateAttributes uses the device's
        /// minimum buffer length for its placeholder.
        /// </summary>
        private void ResetSamplesFromFileAttribute()
        {
            SamplesFromFileAttribute.CurrentValue = new double[DefaultNumberOfSamples];
        }

        /// <summary>
        /// Signature of the tier-one and tier-two row builders stored in
        /// _addViewModelAttributeDelegateForAttribute.
        /// </summary>
        private delegate void AddViewModelAttributeDelegate(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, IViewModelAttributeBuilder builder);

        /// <summary>
        /// Signature of the per-attribute copy delegates stored in
        /// _updateAttributeDelegateForAttribute.
        /// </summary>
        private delegate void UpdateAttributeFromQueriedParametersDelegate(StandardWaveformParameters queriedParameters);
    }
}
