/*
 * Keeps the settings of a function-generator channel in arbitrary-waveform mode as attribute
 * objects: gain, offset, sample rate, operation mode, waveform file path and format, and the
 * samples parsed from the file. Configure and ConfigureImmediateAttributes first refresh derived
 * state: the file type from the path, the allowed operation modes, the device-dependent ranges
 * and, when needed, a reparse of the file. They then pack the current values into
 * ArbitraryWaveformParameters for the driver. Query reads values back from the driver and applies
 * them later through a batched setter. The settings-panel builders and the preview share
 * per-instance dictionaries keyed by the attribute objects, and the debug-state handler switches
 * the file path between a real file and an external-waveform marker.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Fgen.Resources;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.Shell.MeasurementSetupSupport;
using NationalInstruments.Shell.CustomizedSettingsPanel;
using NationalInstruments.InstrumentFramework.Plugin;
using NationalInstruments.Shell.SettingsPanel;
using NationalInstruments.InstrumentFramework.Fgen;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// Each instance owns its attribute objects, and three dictionaries are keyed by those exact
    /// instances. Any constructor must assign every attribute before it builds the dictionaries.
    /// </summary>
    internal sealed class ArbitraryWaveformConfiguration : IFunctionConfiguration, IConfigurationExchange
    {
        #region Constructor

        /// <summary>
        /// The attributes are created before the dictionaries because the dictionary initializers
        /// use the attribute properties as keys. If a property were still null, adding it as a key
        /// would throw ArgumentNullException.
        /// </summary>
        public ArbitraryWaveformConfiguration()
        {
            Gain = CreateGainAttribute();
            Offset = CreateOffsetAttribute();
            SampleRate = CreateSampleRateAttribute();
            OperationMode = CreateOperationModeAttribute();
            WaveformFilePath = CreateFileToLoadAttribute();
            SamplesFromFile = CreateSamplesFromFileAttribute();
            ByteOrder = CreateByteOrderAttribute();
            WaveformFileType = CreateWaveformFileTypeAttribute();
            WaveformDataType = CreateWaveformDataTypeAttribute();
            _addViewModelAttributeDelegateForAttribute = CreateTierOneViewModelAttributeDelegates();
            _updateAttributeDelegateForAttribute = CreateUpdateAttributeFromParametersDelegates();
            _waveformPreviewForOperationMode = CreateWaveformPreviewForOperationModeDictionary();
        }

        /// <summary>
        /// Each attribute is duplicated so the copy can change without affecting the source. The
        /// dictionaries are rebuilt rather than copied because their keys and lambdas must refer to
        /// this copy's attributes. The import flag starts false, and the cached attribute lists are
        /// rebuilt lazily from the copy.
        /// </summary>
        public ArbitraryWaveformConfiguration(ArbitraryWaveformConfiguration clone)
        {
            Gain = clone.Gain.Duplicate();
            Offset = clone.Offset.Duplicate();
            SampleRate = clone.SampleRate.Duplicate();
            OperationMode = clone.OperationMode.Duplicate();
            // The cast is required because the value returned by Duplicate is not implicitly an
            // IFilePathAttribute; if the object is not one at run time, the cast throws.
            WaveformFilePath = (IFilePathAttribute)clone.WaveformFilePath.Duplicate();
            SamplesFromFile = clone.SamplesFromFile.Duplicate();
            ByteOrder = clone.ByteOrder.Duplicate();
            WaveformFileType = clone.WaveformFileType.Duplicate();
            WaveformDataType = clone.WaveformDataType.Duplicate();
            _addViewModelAttributeDelegateForAttribute = CreateTierOneViewModelAttributeDelegates();
            _updateAttributeDelegateForAttribute = CreateUpdateAttributeFromParametersDelegates();
            _waveformPreviewForOperationMode = CreateWaveformPreviewForOperationModeDictionary();
        }

        #endregion
        #region Delegates
        /// <summary>
        /// Adds one labeled control for a specific attribute to a builder; used by both the
        /// tier-one and tier-two panel builders.
        /// </summary>
        delegate void AddViewModelAttributeDelegate(IViewModelAttributeBuilder builder);
        /// <summary>
        /// Copies one value from parameters read back from the driver into the matching attribute.
        /// </summary>
        delegate void UpdateAttributeFromQueriedParametersDelegate(ArbitraryWaveformParameters queriedParameters);
        #endregion

        #region Properties

        public IDoubleAttribute Gain { get; }
        public IDoubleAttribute Offset { get; }
        public IDoubleAttribute SampleRate { get; }
        public IEnumAttribute<OperationMode> OperationMode { get; }
        public IEnumAttribute<WaveformFileType> WaveformFileType { get; }
        public IEnumAttribute<WaveformDataType> WaveformDataType { get; }
        public IEnumAttribute<ByteOrder> ByteOrder { get; }

        /// <summary>
        /// Built on first access and cached afterwards, which is valid because every attribute
        /// property is get-only and never replaced. Gain and offset appear here but not in
        /// AttributesCausingSamplesRefresh, because they change the scaled preview without
        /// requiring the file to be read again.
        /// </summary>
        public IEnumerable<IAttribute> AttributesRequiringWaveformUpdate
        {
            get
            {
                if (_attributesRequiringWaveformUpdate == null)
                {
                    _attributesRequiringWaveformUpdate = new List<IAttribute>
                    {
                        Gain,
                        Offset,
                        SamplesFromFile,
                        ByteOrder,
                        WaveformFileType,
                        OperationMode
                    };
                }

                return _attributesRequiringWaveformUpdate;
            }
        }

        /// <summary>
        /// A new list is returned on each call, so callers may modify it freely.
        /// </summary>
        public IEnumerable<TriggerMode> SupportedTriggerModes
        {
            get
            {
                return new List<TriggerMode>
                {
                    TriggerMode.Continuous,
                    TriggerMode.Single,
                    TriggerMode.Stepped,
                    TriggerMode.Burst
                };
            }
        }

        public IFilePathAttribute WaveformFilePath { get; }

        public IArrayAttribute<double> SamplesFromFile { get; }

        /// <summary>
        /// Maps a display label to a file-dialog filter, where several patterns are separated by
        /// semicolons (the CSV entry also accepts .txt files).
        /// </summary>
        public IReadOnlyDictionary<string, string> SupportedFileExtensions
        {
            get
            {
                return _uIStringForFileExtensions;
            }
        }

        /// <summary>
        /// UpdateAttributes rereads the waveform file when any of these attributes appears among
        /// the changed ones. They decide which file is read and how its bytes are decoded, or, for
        /// OperationMode, when a reparse is triggered.
        /// </summary>
        private IEnumerable<IAttribute> AttributesCausingSamplesRefresh
        {
            get
            {
                if (_attributeCausingSamplesRefresh == null)
                {
                    _attributeCausingSamplesRefresh = new List<IAttribute>
                    {
                        WaveformFilePath,
                        WaveformDataType,
                        WaveformFileType,
                        ByteOrder,
                        OperationMode
                    };
                }
                return _attributeCausingSamplesRefresh;
            }
        }

        /// <summary>
        /// True while the path holds the localized external-waveform marker that monitor mode
        /// writes in place of a real path. The comparison is an exact string match.
        /// </summary>
        private bool IsExternalWaveform
        {
            get
            {
                return WaveformFilePath.CurrentValue.Equals(Strings.ExternalWaveformConfiguration);
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Builds a header row with the channel name and an operation-mode combo box. In idle mode
        /// it stops after the header. Otherwise it adds, row by row: file path, status and output
        /// toggle; data type and byte order for binary files only; gain and offset; sample rate
        /// with the trigger settings; and finally the indicator. The layout branches on
        /// OperationMode and WaveformFileType, the same two attributes
        /// GetAttributesCausingLayoutChange reports.
        /// </summary>
        public void BuildTierOneSettingsForSource(SourceIdentificationInformation sourceIdInfo, ISettingsPanelViewModelAttributeBuilder builder, bool showBlockSeparator, IDeviceCapabilities deviceCapabilities, Channel channel, ChannelViewModel channelViewModel)
        {
            var isIdle = OperationMode.CurrentValue.IsIdle();
            var headerRowLayout = isIdle ? CustomSettingsPanelRowLayoutInformation.IdleChannelHeaderRowLayoutInformation : CustomSettingsPanelRowLayoutInformation.ChannelHeaderRowLayoutInformation;
            var channelHeaderInfo = SettingsPanelGroupTierTwoInformationFactory.CreateSettingsPanelTierTwoInformation(Constants.ChannelSettingsTierTwoWindowIdentifier, channelViewModel.Name, new HelpSource("ChannelSettings"));

            using (builder.AddRow(headerRowLayout, channelHeaderInfo))
            {
                channel.AddChannelNameToTier1SettingsPanel(builder);
                // The strategy routes changes through CreateUpdateActionForOperationModeAttribute.
                // Picking a non-idle mode before a file is loaded therefore updates only the value
                // and skips the device update. The label is empty because the control sits in the
                // header row.
                builder.AddItem(OperationMode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, string.Empty,
                        EnumControlType.ComboBox,
                        new EnumViewModelAttributeStrategy<OperationMode>(OperationMode, CreateUpdateActionForOperationModeAttribute)));
            }

            if (isIdle)
                return;

            var outputEnabled = channel.OutputEnabled.CreateBooleanViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Output, BooleanControlType.Button);

            using (builder.AddRow(CustomSettingsPanelRowLayoutInformation.OutputAndGenerationStatusRowLayoutInformation))
            {
                builder.AddCustomItem(new CustomVisualFactory(() => channelViewModel.ActiveConfigurationViewModel.FilePathViewForTierOne));
                builder.AddCustomItem(new CustomVisualFactory(() => channelViewModel.GenerationStatus));
                builder.AddItem(outputEnabled);
            }

            // CSV files always decode as Double and have no byte order, so these two controls
            // appear only for binary files.
            if (WaveformFileType.CurrentValue == Fgen.WaveformFileType.Binary)
            {
                using (builder.AddRow())
                {
                    // The indexer throws KeyNotFoundException for an attribute without an entry.
                    // Showing a new attribute here requires a matching entry in
                    // CreateTierOneViewModelAttributeDelegates.
                    _addViewModelAttributeDelegateForAttribute[WaveformDataType](builder);
                    _addViewModelAttributeDelegateForAttribute[ByteOrder](builder);
                }
            }

            using (builder.AddRow())
            {
                _addViewModelAttributeDelegateForAttribute[Gain](builder);
                _addViewModelAttributeDelegateForAttribute[Offset](builder);
            }

            using (builder.AddRow())
            {
                _addViewModelAttributeDelegateForAttribute[SampleRate](builder);
                channel.TriggerConfiguration.BuildTierOneSettingsForSource(sourceIdInfo, builder);
            }
            builder.AddCustomItem(new CustomVisualFactory(() => channelViewModel.ActiveConfigurationViewModel.TierOneIndicatorForTierTwoView));
        }

        /// <summary>
        /// Reuses the same delegate dictionary as tier one and adds controls in this order: data
        /// type and byte order (binary files only), gain, offset, sample rate. Unlike tier one, the
        /// output control here is a combo box rather than a button.
        /// </summary>
        public void BuildTierTwoSettingsForSource(SourceIdentificationInformation sourceIdInfo, ITierTwoViewModelAttributeBuilder builder, IDeviceCapabilities deviceCapabilities, Channel channel, ChannelViewModel channelViewModel)
        {
            _addViewModelAttributeDelegateForAttribute[OperationMode](builder);

            // Idle mode shows only the operation-mode control, matching the early return in the
            // tier-one layout.
            if (OperationMode.CurrentValue.IsIdle())
            {
                return;
            }

            builder.AddCustomItem(new CustomVisualFactory(() => channelViewModel.ActiveConfigurationViewModel.FilePathViewForTierTwo), GridLength.Auto);

            var attributesToAddToTierTwoForArbitraryWaveformMode = new List<IAttribute>();

            if (WaveformFileType.CurrentValue == Fgen.WaveformFileType.Binary)
            {
                attributesToAddToTierTwoForArbitraryWaveformMode.Add(WaveformDataType);
                attributesToAddToTierTwoForArbitraryWaveformMode.Add(ByteOrder);
            }

            attributesToAddToTierTwoForArbitraryWaveformMode.Add(Gain);
            attributesToAddToTierTwoForArbitraryWaveformMode.Add(Offset);
            attributesToAddToTierTwoForArbitraryWaveformMode.Add(SampleRate);

            foreach (var attribute in attributesToAddToTierTwoForArbitraryWaveformMode)
            {
                _addViewModelAttributeDelegateForAttribute[attribute](builder);
            }

            builder.AddItem(channel.OutputEnabled.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Output, EnumControlType.ComboBox));
        }

        /// <summary>
        /// Returns all nine attributes the class owns, including the file path and the parsed
        /// samples.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return new List<IAttribute>()
            {
                Gain,
                Offset,
                SampleRate,
                OperationMode,
                ByteOrder,
                WaveformDataType,
                WaveformFileType,
                WaveformFilePath,
                SamplesFromFile,
            };
        }

        /// <summary>
        /// Produces label/value pairs for export. Enum values are written as their display strings
        /// and numeric values with their formatted units. Data type and byte order are included
        /// only for binary files, mirroring the panel layout.
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string channel)
        {
            var attributes = new List<IAttributeDisplayInformation>()
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(OperationMode.CurrentValueAsString,Strings.OperationMode,channel),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(WaveformFilePath.CurrentValue,InstrumentFramework.Resources.Strings.FileName,channel)
            };

            if (WaveformFileType.CurrentValue == Fgen.WaveformFileType.Binary)
            {
                attributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(WaveformDataType.CurrentValueAsString, Strings.DataType, channel));
                attributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ByteOrder.CurrentValueAsString, Strings.ByteOrder, channel));
            }

            attributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(Gain.FormattedValueWithUnits, Strings.Gain, channel));
            attributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(Offset.FormattedValueWithUnits, Strings.Offset, channel));
            attributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(SampleRate.FormattedValueWithUnits, Strings.SampleRate, channel));

            return attributes;
        }

        /// <summary>
        /// Returns the subset without gain, offset, operation mode or file type. In non-independent
        /// engine mode SamplesFromFile holds both channels interleaved, so the file, its decoding
        /// and the sample rate apply to the pair.
        /// </summary>
        public IEnumerable<IAttribute> CollectDualChannelAttributes()
        {
            return new List<IAttribute>()
            {
                SampleRate,
                WaveformDataType,
                ByteOrder,
                WaveformFilePath,
                SamplesFromFile,
            };
        }

        /// <summary>
        /// Output parameters are read before UpdateAttributes because ranges and CSV parsing depend
        /// on them. A failed file parse rethrows inside UpdateAttributes, so neither driver call
        /// runs. The parameters are packed only after the parse, so the driver receives freshly
        /// parsed samples.
        /// </summary>
        public void Configure(SourceIdentificationInformation sourceIdInfo, SessionType preferredSessionType, IEnumerable<IAttribute> changedAttributes, IDriverOperations driverOperations, InstrumentMemento instrumentMemento, Channel channel)
        {
            var outputParameters = channel.GetOutputParameters();

            UpdateAttributes(sourceIdInfo, changedAttributes, channel.DeviceCapabilities, outputParameters);
            ArbitraryWaveformParameters arbitraryWaveformParameters = CreateArbitraryWaveformParameters();

            driverOperations.ConfigureArbitraryWaveformMode(sourceIdInfo, arbitraryWaveformParameters);
            channel.ConfigureOutputParameters(driverOperations);
        }

        /// <summary>
        /// Performs the same attribute refresh as Configure but sends the values through the
        /// immediate-update path and does not reconfigure output parameters. Intervals are
        /// recomputed afterwards from the values just sent.
        /// </summary>
        public void ConfigureImmediateAttributes(SourceIdentificationInformation sourceIdInfo, IEnumerable<IAttribute> changedAttributes, IDriverOperations driverOperations, IDeviceCapabilities deviceCapabilities, InstrumentMemento instrumentMemento, OutputParameters outputParameters)
        {
            UpdateAttributes(sourceIdInfo, changedAttributes, deviceCapabilities, outputParameters);
            ArbitraryWaveformParameters arbitraryWaveformParameters = CreateArbitraryWaveformParameters();

            driverOperations.UpdateImmediateAttributes(sourceIdInfo, arbitraryWaveformParameters);
            UpdateAttributeIntervals();
        }

        public IFunctionConfiguration Duplicate()
        {
            return new ArbitraryWaveformConfiguration(this);
        }

        /// <summary>
        /// On import, the flag forces the next UpdateAttributes to reparse the file.
        /// SamplesFromFile is not exchanged, so after an import the samples come only from that
        /// reparse. The lexicon must be a ConfigurationLexicon or the cast throws
        /// InvalidCastException.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            if (!export)
            {
                _firstCallToImportConfiguration = true;
            }

            var myLexicon = (ConfigurationLexicon)lexicon;

            lexicon.ExchangeConfiguration(container, myLexicon.Gain, Gain, export);
            lexicon.ExchangeConfiguration(container, myLexicon.Offset, Offset, export);
            lexicon.ExchangeConfiguration(container, myLexicon.SampleRate, SampleRate, export);
            lexicon.ExchangeConfiguration(container, myLexicon.OperatingMode, OperationMode, export);
            lexicon.ExchangeConfiguration(container, myLexicon.FilenamePath, WaveformFilePath, export);
            lexicon.ExchangeConfiguration(container, myLexicon.ByteOrder, ByteOrder, export);
            lexicon.ExchangeConfiguration(container, myLexicon.WaveformFileType, WaveformFileType, export);
            lexicon.ExchangeConfiguration(container, myLexicon.WaveformDataType, WaveformDataType, export);
        }

        /// <summary>
        /// These are the two attributes whose current values choose the rows in both settings-panel
        /// builders.
        /// </summary>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return new List<IAttribute> { OperationMode, WaveformFileType };
        }
        /// <summary>
        /// The driver is queried right away, but applying the results is deferred to the batched
        /// setter. Because the lambda calls GetOutputParameters itself, the output parameters are
        /// read when the action runs, not at query time.
        /// </summary>
        public void Query(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter, IDeviceCapabilities deviceCapabilities, InstrumentMemento instrumentMemento, Channel channel)
        {
            ArbitraryWaveformParameters queriedParameters = driverOperations.QueryArbitraryWaveformMode(sourceIdInfo);

            attributeSetter.AddAction(() =>
                UpdateAttributesFromQueriedParameters(sourceIdInfo, deviceCapabilities, queriedParameters, channel.GetOutputParameters()), true);
        }

        /// <summary>
        /// Normal mode maps to the gain- and offset-scaled samples and Idle to an empty array. An
        /// operation mode with no entry in the dictionary makes the indexer throw.
        /// </summary>
        public double[] GenerateWaveformPreview(Channel channel, int numberOfPoints)
        {
            return _waveformPreviewForOperationMode[OperationMode.CurrentValue]?.Invoke(channel);
        }

        /// <summary>
        /// A channel supports this mode when the device reports arbitrary-waveform capabilities for
        /// the source.
        /// </summary>
        public bool IsSupported(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
        {
            return deviceCapabilities.ArbitraryWaveformModeCapabilities(sourceIdInfo) != null;
        }

        /// <summary>
        /// Standalone mode drops the external marker, marks an empty path as invalid in both path
        /// and content, and limits operation modes to what the device supports. Monitor mode writes
        /// the marker, marks it valid, replaces the samples with zeros and offers both modes.
        /// Control mode resets the samples only if the path has an error, then offers both modes.
        /// Any other state changes nothing.
        /// </summary>
        public void UpdateAttributesBasedOnDebugState(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, MonitorMode monitorMode, DebugStatus debugStatus)
        {
            if (monitorMode.IsStandaloneMode(debugStatus))
            {
                if (IsExternalWaveform)
                    WaveformFilePath.CurrentValue = string.Empty;

                if (FileParsingHelper.IsFilePathEmpty(WaveformFilePath.CurrentValue))
                   WaveformFilePath.UpdateFilePathInformationAttribute(false, false);

                UpdateOperationModeAttributeForStandaloneMode(sourceIdInfo, deviceCapabilities);
                return;
            }

            if (monitorMode.IsMonitorMode(debugStatus))
            {
                WaveformFilePath.CurrentValue = Strings.ExternalWaveformConfiguration;
                WaveformFilePath.UpdateFilePathInformationAttribute(true, true);
                ResetSamplesFromFileAttribute();
                UpdateOperationModeAttributeForDebugMode();
                return;
            }

            if (monitorMode.IsControlMode(debugStatus))
            {
                if (WaveformFilePath.HasError())
                    ResetSamplesFromFileAttribute();

                UpdateOperationModeAttributeForDebugMode();
                return;
            }
        }
        #endregion

        #region Non-Public Methods

        /// <summary>
        /// Uses 32 zeros as a placeholder, so the driver and the preview always receive a non-null
        /// array of known length.
        /// </summary>
        private void ResetSamplesFromFileAttribute()
        {
            SamplesFromFile.CurrentValue = new double[DefaultNumberOfSamples];
        }

        /// <summary>
        /// Takes a snapshot of the current values. IsExternalWaveform tells the receiver that
        /// FilePath holds the marker rather than a real file.
        /// </summary>
        private ArbitraryWaveformParameters CreateArbitraryWaveformParameters()
        {
            return new ArbitraryWaveformParameters
            {
                Gain = Gain.CurrentValue,
                Offset = Offset.CurrentValue,
                SampleRate = SampleRate.CurrentValue,
                SamplesFromFile = SamplesFromFile.CurrentValue,
                ByteOrder = ByteOrder.CurrentValue,
                WaveformDataType = WaveformDataType.CurrentValue,
                WaveformFileType = WaveformFileType.CurrentValue,
                FilePath = WaveformFilePath.CurrentValue,
                IsExternalWaveform = IsExternalWaveform
            };
        }

        /// <summary>
        /// Only gain, offset and sample rate are copied back from queried parameters. The other
        /// fields of the queried object are ignored, and the keys themselves are never looked up,
        /// only the values are iterated.
        /// </summary>
        private IDictionary<IAttribute, UpdateAttributeFromQueriedParametersDelegate> CreateUpdateAttributeFromParametersDelegates()
        {
            return new Dictionary<IAttribute, UpdateAttributeFromQueriedParametersDelegate>()
            {
                { Gain, (ArbitraryWaveformParameters parameters) => { Gain.CurrentValue = parameters.Gain; } },
                { Offset, (ArbitraryWaveformParameters parameters) => { Offset.CurrentValue = parameters.Offset; } },
                { SampleRate, (ArbitraryWaveformParameters parameters) => { SampleRate.CurrentValue = parameters.SampleRate; } }
            };
        }

        /// <summary>
        /// Maps each operation mode to the function that builds its preview;
        /// GenerateWaveformPreview looks up this table.
        /// </summary>
        private IDictionary<OperationMode, Func<Channel, double[]>> CreateWaveformPreviewForOperationModeDictionary()
        {
            return new Dictionary<OperationMode, Func<Channel, double[]>>()
            {
                { Fgen.OperationMode.Normal, GenerateWaveformPreviewForNormalMode },
                { Fgen.OperationMode.Idle, GenerateWaveformPreviewForIdleMode }
            };
        }

        /// <summary>
        /// Ranges are refreshed from the current output parameters before the queried values are
        /// assigned. Intervals are recomputed last because they derive from the newly assigned
        /// values.
        /// </summary>
        private void UpdateAttributesFromQueriedParameters(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, ArbitraryWaveformParameters queriedParameters, OutputParameters outputParameters)
        {
            UpdateAttributeRanges(sourceIdInfo, deviceCapabilities, outputParameters);

            foreach (var updateMethod in _updateAttributeDelegateForAttribute.Values)
            {
                updateMethod.Invoke(queriedParameters);
            }

            UpdateAttributeIntervals();
        }

        /// <summary>
        /// Each numeric attribute recomputes its interval from its own current value.
        /// </summary>
        private void UpdateAttributeIntervals()
        {
            Gain.UpdateIntervalBasedOnCurrentValue();
            Offset.UpdateIntervalBasedOnCurrentValue();
            SampleRate.UpdateIntervalBasedOnCurrentValue();
        }

        /// <summary>
        /// Gain starts unbounded at 1.0. Its real limits arrive later from UpdateGainRange, once
        /// device capabilities and output parameters are known.
        /// </summary>
        private IDoubleAttribute CreateGainAttribute()
        {
            var gainValueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(Constants.GainUnitsConstant, Constants.NumberOfDigitsForInputAttributes, MetricValueFormat.AlwaysShown);

            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Offline,
                new HelpSource("Fgen.ArbitraryWaveformConfiguration.Gain"),
                minimum: double.NegativeInfinity,
                maximum: double.PositiveInfinity,
                currentValue: DefaultGain,
                currentValueFormatter: gainValueFormatter);
        }
        /// <summary>
        /// Offset starts pinned to the range [0, 0] at 0. Its initial interval is taken from
        /// DefaultGain (1.0). The real range comes from UpdateOffsetRange, which also makes the
        /// offset read-only while its minimum equals its maximum.
        /// </summary>
        private IDoubleAttribute CreateOffsetAttribute()
        {
            var offsetValueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(Constants.OffsetUnitsConstant, Constants.NumberOfDigitsForInputAttributes, MetricValueFormat.AlwaysShown);
            var integrationIntervalPercentageForDefaultChannelValue = DoubleAttribute.GetPercentageIntervalForValue(DefaultGain);

            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Offline,
                new HelpSource("Fgen.Channel.Offset"),
                minimum: 0.00,
                maximum: 0.00,
                currentValue: 0.00,
                interval: integrationIntervalPercentageForDefaultChannelValue,
                currentValueFormatter: offsetValueFormatter);
        }

        /// <summary>
        /// The default is 1e6 in frequency units, unbounded until UpdateSampleRateRange applies the
        /// device limits for the current digital-filter setting.
        /// </summary>
        private IDoubleAttribute CreateSampleRateAttribute()
        {
            var frequencyValueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(Constants.FrequencyUnitsConstant, Constants.NumberOfDigitsForInputAttributes, MetricValueFormat.AlwaysShown);

            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.OfflineAndImmediate,
                new HelpSource("Fgen.ArbitraryWaveformConfiguration.SampleRate"),
                minimum: double.NegativeInfinity,
                maximum: double.PositiveInfinity,
                currentValue: DefaultSampleRate,
                currentValueFormatter: frequencyValueFormatter);
        }

        /// <summary>
        /// Starts empty. ParseWaveformFile and the standalone branch treat an empty path as invalid
        /// in both path and content.
        /// </summary>
        private IFilePathAttribute CreateFileToLoadAttribute()
        {
            return new FilePathAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.OfflineAndImmediate,
                new HelpSource("Fgen.LoadFileForArbitraryWaveform"),
                string.Empty);
        }

        /// <summary>
        /// Starts as 32 zeros rather than null, so the preview and
        /// CreateArbitraryWaveformParameters work before any file has been parsed.
        /// </summary>
        private IArrayAttribute<double> CreateSamplesFromFileAttribute()
        {
            return AttributeFactory.CreateArrayAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Offline,
                new HelpSource("Fgen.Channel.SamplesFromFile"),
                new double[DefaultNumberOfSamples]);
        }

        /// <summary>
        /// Unlike the other attributes, the operation mode also becomes read-only when inactive in
        /// controller mode. It starts in Normal.
        /// </summary>
        private IEnumAttribute<OperationMode> CreateOperationModeAttribute()
        {
            return AttributeFactory.CreateEnumAttribute(
                accessBehavior: AttributeAccessBehavior.MonitorModeOrInactiveInControllerModeReadOnly,
                updateBehavior: UpdateBehavior.OfflineAndImmediate,
                helpSource: new HelpSource("Fgen.Channel.OperationMode"),
                uiStringForEnumValue: _uIStringForOperationMode,
                currentValue: Fgen.OperationMode.Normal);
        }

        private IEnumAttribute<WaveformFileType> CreateWaveformFileTypeAttribute()
        {
            return AttributeFactory.CreateEnumAttribute<WaveformFileType>(
                accessBehavior: AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior: UpdateBehavior.OfflineAndImmediate,
                helpSource: new HelpSource("Fgen.ArbitraryWaveformConfiguration.WaveformFileType"),
                uiStringForEnumValue: _uIStringForWaveformFileType,
                currentValue: Fgen.WaveformFileType.CSV);
        }

        private IEnumAttribute<WaveformDataType> CreateWaveformDataTypeAttribute()
        {
            return AttributeFactory.CreateEnumAttribute<WaveformDataType>(
                accessBehavior: AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior: UpdateBehavior.OfflineAndImmediate,
                helpSource: new HelpSource("Fgen.ArbitraryWaveformConfiguration.WaveformDataType"),
                uiStringForEnumValue: _uIStringForWaveformDataType,
                currentValue: Fgen.WaveformDataType.Double);
        }

        private IEnumAttribute<ByteOrder> CreateByteOrderAttribute()
        {
            return AttributeFactory.CreateEnumAttribute(
                accessBehavior: AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior: UpdateBehavior.OfflineAndImmediate,
                helpSource: new HelpSource("Fgen.ArbitraryWaveformConfiguration.ByteOrder"),
                uiStringForEnumValue: _uIStringForByteOrder,
                currentValue: Fgen.ByteOrder.BigEndian);
        }

        /// <summary>
        /// Derives the file type from the path. Binary sets only the file type and keeps the chosen
        /// data type and byte order. CSV also forces Double, the only data type offered for text
        /// files. None, or any other result, leaves both attributes unchanged; for example, an
        /// empty path keeps the last file type.
        /// </summary>
        private void UpdateWaveformFileAttributes()
        {
            var waveformFileType = WaveformFilePath.GetWaveformFileType();
            switch (waveformFileType)
            {
                case Fgen.WaveformFileType.Binary:
                    WaveformFileType.CurrentValue = Fgen.WaveformFileType.Binary;
                    break;
                case Fgen.WaveformFileType.CSV:
                    WaveformFileType.CurrentValue = Fgen.WaveformFileType.CSV;
                    WaveformDataType.CurrentValue = Fgen.WaveformDataType.Double;
                    break;
                case Fgen.WaveformFileType.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// The order matters: the file type is derived first so a reparse decodes the right format,
        /// then operation modes and ranges are refreshed. A reparse runs when a refresh attribute
        /// changed, right after an import, or while the path is still in error. For example, a
        /// change to Gain alone with a valid path does not reread the file. The flag is cleared
        /// before parsing, so it stays cleared even if the parse throws.
        /// </summary>
        private void UpdateAttributes(SourceIdentificationInformation sourceIdInfo, IEnumerable<IAttribute> changedAttributes, IDeviceCapabilities deviceCapabilities, OutputParameters outputParameters)
        {
            var changedAttributesList = changedAttributes.ToList();

            UpdateWaveformFileAttributes();
            UpdateOperationModeAttributeForStandaloneMode(sourceIdInfo, deviceCapabilities);
            UpdateAttributeRanges(sourceIdInfo, deviceCapabilities, outputParameters);

            if (AttributesCausingSamplesRefresh.Intersect(changedAttributesList).Any() ||
                _firstCallToImportConfiguration ||
                WaveformFilePath.HasError())
            {
                _firstCallToImportConfiguration = false;
                ParseWaveformFile(outputParameters);
            }
        }

        /// <summary>
        /// Gain limits depend on the current offset and offset limits on the current gain. Gain is
        /// therefore computed against the existing offset, then offset against that gain.
        /// Sample-rate limits depend only on whether the digital filter is enabled.
        /// </summary>
        private void UpdateAttributeRanges(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, OutputParameters outputParameters)
        {
            UpdateGainRange(sourceIdInfo, deviceCapabilities, outputParameters.LoadImpedance, outputParameters.OutputImpedance, outputParameters.TerminalConfiguration);
            UpdateOffsetRange(sourceIdInfo, deviceCapabilities, outputParameters.LoadImpedance, outputParameters.OutputImpedance, outputParameters.TerminalConfiguration);
            UpdateSampleRateRange(sourceIdInfo, deviceCapabilities, outputParameters.DigitalFilterEnabled);
        }

        /// <summary>
        /// An external waveform gets 32 zeros without touching any file. An empty path is marked
        /// invalid and returns, leaving the samples unchanged. A file yielding fewer than two
        /// values is replaced by 32 zeros but still marked valid. An InvalidWaveformFileException
        /// resets the samples, sets the path and content flags from its error type, and is rethrown
        /// to the caller.
        /// </summary>
        private void ParseWaveformFile(OutputParameters outputParameters)
        {
            if (IsExternalWaveform)
            {
                SamplesFromFile.CurrentValue = new double[DefaultNumberOfSamples];
                return;
            }

            try
            {
                if (FileParsingHelper.IsFilePathEmpty(WaveformFilePath.CurrentValue))
                {
                    WaveformFilePath.UpdateFilePathInformationAttribute(false, false);
                    return;
                }

                if (WaveformFileType.CurrentValue == Fgen.WaveformFileType.CSV)
                {
                    var sampleValues = GetWaveformSamplesFromCSVFile(outputParameters);
                    // A single parsed value counts as no waveform. For example, a file containing
                    // only 0.5 yields 32 zeros.
                    SamplesFromFile.CurrentValue = sampleValues.Length > 1 ? sampleValues : new double[DefaultNumberOfSamples];
                }
                else
                {
                    // Binary files are read as raw bytes and decoded by the current data type and
                    // byte order. The length test here counts bytes, not decoded samples.
                    var bytesFromFile = FileParsingHelper.GetBytesFromFile(WaveformFilePath.FileName, WaveformFilePath.CurrentValue);
                    SamplesFromFile.CurrentValue = bytesFromFile.Length > 1
                        ? WaveformPreviewHelper.GenerateWaveformFromBytes(bytesFromFile, WaveformDataType.CurrentValue, ByteOrder.CurrentValue)
                        : new double[DefaultNumberOfSamples];
                }

                WaveformFilePath.UpdateFilePathInformationAttribute(isPathValid: true, isContentValid: true);
            }
            catch (InvalidWaveformFileException ex)
            {
                SamplesFromFile.CurrentValue = new double[DefaultNumberOfSamples];
                WaveformFilePath.UpdateFilePathInformationAttribute(!ex.FileErrorType.IsPathInvalid(), !ex.FileErrorType.IsContentInvalid());
                throw;
            }
        }

        /// <summary>
        /// In Independent engine mode only the default values are read. Otherwise the values from
        /// the default read are stored as channel one and those from the read passing 1 as channel
        /// two, then merged alternately: even indexes from channel one, odd from channel two. For
        /// example, [a, b] and [c, d] give [a, c, b, d].
        /// </summary>
        private double[] GetWaveformSamplesFromCSVFile(OutputParameters outputParameters)
        {
            double[] sampleValues;

            if (outputParameters.ArbEngineMode == ArbEngineMode.Independent)
            {
                sampleValues = FileParsingHelper.GetValuesFromFileForArbitraryWaveformMode(WaveformFilePath.FileName, WaveformFilePath.CurrentValue);
            }
            else
            {
                var samplesForChannelOne = FileParsingHelper.GetValuesFromFileForArbitraryWaveformMode(WaveformFilePath.FileName, WaveformFilePath.CurrentValue);
                var samplesForChannelTwo = FileParsingHelper.GetValuesFromFileForArbitraryWaveformMode(WaveformFilePath.FileName, WaveformFilePath.CurrentValue, 1);

                sampleValues = Enumerable.Range(0, samplesForChannelOne.Length + samplesForChannelTwo.Length)
                    .Select(index => (index % 2) == 0 ? samplesForChannelOne[index / 2] : samplesForChannelTwo[index / 2]).ToArray();
            }

            return sampleValues;
        }

        /// <summary>
        /// Gain limits come from the device capabilities for the terminal configuration, the load
        /// and output impedances, and the current offset.
        /// </summary>
        private void UpdateGainRange(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, double loadImpedance, double outputImpedance, TerminalConfiguration terminalConfiguration)
        {
            var gainConstraints = deviceCapabilities
                               .ArbitraryWaveformModeCapabilities(sourceIdInfo)
                               .GainConstraints(terminalConfiguration, loadImpedance, outputImpedance, Offset.CurrentValue);

            Gain.UpdateRange(gainConstraints.Range.Minimum, gainConstraints.Range.Maximum, Constants.GainUnitsConstant);
        }

        /// <summary>
        /// When the device allows only one offset value (minimum equals maximum), the control is
        /// made read-only. Any other range restores read/write access, so the read-only state can
        /// be undone.
        /// </summary>
        private void UpdateOffsetRange(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, double loadImpedance, double outputImpedance, TerminalConfiguration terminalConfiguration)
        {
            var offsetRange = deviceCapabilities.ArbitraryWaveformModeCapabilities(sourceIdInfo)
                               .OffsetConstraints(terminalConfiguration, Gain.CurrentValue, loadImpedance, outputImpedance)
                               .Range;

            Offset.UpdateRange(offsetRange.Minimum, offsetRange.Maximum, Constants.OffsetUnitsConstant);

            if (Offset.Minimum == Offset.Maximum)
            {
                Offset.MarkReadOnly();
                return;
            }

            Offset.UpdateReadWriteAccess();
        }

        /// <summary>
        /// Idle is offered only if the device supports it, and Normal always. If the current value
        /// is not offered, the first key is used instead. For example, a current Idle on a device
        /// without idle support leaves Normal as the only key, so the value becomes Normal.
        /// </summary>
        private void UpdateOperationModeAttributeForStandaloneMode(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
        {
            var supportedEnumValues = new Dictionary<OperationMode, string>();
            if (Channel.SupportsIdleMode(sourceIdInfo, deviceCapabilities))
                supportedEnumValues.Add(Fgen.OperationMode.Idle, _uIStringForOperationMode[Fgen.OperationMode.Idle]);

            supportedEnumValues.Add(Fgen.OperationMode.Normal, _uIStringForOperationMode[Fgen.OperationMode.Normal]);

            var currentValue = OperationMode.CurrentValue;
            if (!supportedEnumValues.ContainsKey(OperationMode.CurrentValue))
                currentValue = supportedEnumValues.Keys.First();

            OperationMode.UpdateSupportedEnumValuePairsAndValue(supportedEnumValues, currentValue);
        }

        /// <summary>
        /// In monitor and control modes both Idle and Normal are offered, regardless of device
        /// support.
        /// </summary>
        private void UpdateOperationModeAttributeForDebugMode()
        {
            var supportedEnumValues = new Dictionary<OperationMode, string>()
            {
                { Fgen.OperationMode.Idle, _uIStringForOperationMode[Fgen.OperationMode.Idle] },
                { Fgen.OperationMode.Normal, _uIStringForOperationMode[Fgen.OperationMode.Normal] },
            };

            var currentValue = OperationMode.CurrentValue;
            if (!supportedEnumValues.ContainsKey(OperationMode.CurrentValue))
                currentValue = supportedEnumValues.Keys.First();

            OperationMode.UpdateSupportedEnumValuePairsAndValue(supportedEnumValues, currentValue);
        }

        /// <summary>
        /// Sample-rate limits come from the device capabilities and depend only on whether the
        /// digital filter is enabled.
        /// </summary>
        private void UpdateSampleRateRange(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, bool digitalFilterEnabled)
        {
            var sampleRateRange = deviceCapabilities
                               .ArbitraryWaveformModeCapabilities(sourceIdInfo)
                               .SampleRateConstraints(digitalFilterEnabled)
                               .Range;

            SampleRate.UpdateRange(sampleRateRange.Minimum, sampleRateRange.Maximum, Constants.FrequencyUnitsConstant);
        }

        /// <summary>
        /// Both panel builders use this table. Numeric controls commit on edit. The OperationMode
        /// entry uses the same update strategy as the tier-one header combo box. The file path,
        /// samples and file type have no entries here, so looking them up would throw.
        /// </summary>
        private IDictionary<IAttribute, AddViewModelAttributeDelegate> CreateTierOneViewModelAttributeDelegates()
        {
            return new Dictionary<IAttribute, AddViewModelAttributeDelegate>()
            {
                { Offset, (IViewModelAttributeBuilder builder) => { builder.AddItem(Offset.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Offset, NumericTextBoxInteractionModes.DefaultChangeOnEdit)); } },
                { Gain, (IViewModelAttributeBuilder builder) => { builder.AddItem(Gain.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Gain, NumericTextBoxInteractionModes.DefaultChangeOnEdit)); } },
                { SampleRate, (IViewModelAttributeBuilder builder) => { builder.AddItem(SampleRate.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.SampleRate, NumericTextBoxInteractionModes.DefaultChangeOnEdit)); } },
                { WaveformDataType, (IViewModelAttributeBuilder builder) => { builder.AddItem(WaveformDataType.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.DataType, EnumControlType.ComboBox)); } },
                { ByteOrder, (IViewModelAttributeBuilder builder) => { builder.AddItem(ByteOrder.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.ByteOrder, EnumControlType.ComboBox)); } },
                { OperationMode, (IViewModelAttributeBuilder builder) => { builder.AddItem(OperationMode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.OperationMode,
                    EnumControlType.ComboBox, new EnumViewModelAttributeStrategy<OperationMode>(OperationMode, CreateUpdateActionForOperationModeAttribute))); } },
            };
        }

        /// <summary>
        /// The copy is capped at MaximumSamplesInWaveformPreview and each sample is scaled as
        /// sample × gain + offset. For example, with gain 2 and offset 0.5, a sample of 1 becomes
        /// 2.5. Array.Copy takes the first numberOfSamples values, and the stored samples are not
        /// modified.
        /// </summary>
        private double[] GenerateWaveformPreviewForNormalMode(Channel channel)
        {
            var samples = GetSamplesForWaveformPreview(channel);
            var numberOfSamples = samples.Length > Constants.MaximumSamplesInWaveformPreview ? Constants.MaximumSamplesInWaveformPreview : samples.Length;
            var scaledSamples = new double[numberOfSamples];

            Array.Copy(samples, scaledSamples, numberOfSamples);

            for (int i = 0; i < numberOfSamples; i++)
            {
                scaledSamples[i] = scaledSamples[i] * Gain.CurrentValue + Offset.CurrentValue;
            }

            return scaledSamples;
        }

        /// <summary>
        /// Idle mode draws nothing, so an empty array is returned rather than null.
        /// </summary>
        private double[] GenerateWaveformPreviewForIdleMode(Channel channel)
        {
            return new double[] { };
        }

        /// <summary>
        /// In Dual engine mode the stored array interleaves both channels. This keeps the indexes
        /// whose parity equals the channel number taken from the source's channel name: 0 keeps
        /// even indexes (channel one's values) and 1 keeps odd indexes. In any other mode the whole
        /// array is returned.
        /// </summary>
        private double[] GetSamplesForWaveformPreview(Channel channel)
        {
            return channel.ArbEngineMode.CurrentValue != ArbEngineMode.Dual
                ? SamplesFromFile.CurrentValue
                : SamplesFromFile.CurrentValue.Where((value, index) => (index % 2) == Convert.ToInt32(channel.Source.CurrentValue.GetChannelNameFromChannelSource())).ToArray();
        }

        /// <summary>
        /// Choosing a non-idle mode while no file name is loaded yields SkipUpdate, so the value
        /// changes without a device update. Any other choice updates both offline and immediately.
        /// The attribute is assigned only when the returned action runs, not when this method is
        /// called.
        /// </summary>
        private IUpdateAction CreateUpdateActionForOperationModeAttribute(object newValueObject, Action completion)
        {
            var updateBehavior = UpdateBehavior.OfflineAndImmediate;

            var newValue = (OperationMode)newValueObject;
            if (!newValue.Equals(Fgen.OperationMode.Idle) && string.IsNullOrEmpty(WaveformFilePath.FileName))
            {
                updateBehavior = UpdateBehavior.SkipUpdate;
            }

            return new UpdateAction(() =>
            {
                OperationMode.CurrentValue = newValue;
            }, updateBehavior);
        }
        #endregion

        /// <summary>
        /// This cache is filled on first access to AttributesRequiringWaveformUpdate.
        /// </summary>
        private IEnumerable<IAttribute> _attributesRequiringWaveformUpdate;
        /// <summary>
        /// This cache is filled on first access to AttributesCausingSamplesRefresh.
        /// </summary>
        private IList<IAttribute> _attributeCausingSamplesRefresh;
        /// <summary>
        /// Keyed by this instance's attributes and rebuilt in each constructor; both panel builders
        /// index it directly.
        /// </summary>
        private readonly IDictionary<IAttribute, AddViewModelAttributeDelegate> _addViewModelAttributeDelegateForAttribute;
        /// <summary>
        /// Set when a configuration is imported and cleared by UpdateAttributes just before it
        /// reparses the file.
        /// </summary>
        private bool _firstCallToImportConfiguration = false;
        /// <summary>
        /// Holds one entry each for gain, offset and sample rate; its values are run in
        /// UpdateAttributesFromQueriedParameters.
        /// </summary>
        private readonly IDictionary<IAttribute, UpdateAttributeFromQueriedParametersDelegate> _updateAttributeDelegateForAttribute;
        /// <summary>
        /// Looked up by the current operation mode in GenerateWaveformPreview.
        /// </summary>
        private readonly IDictionary<OperationMode, Func<Channel, double[]>> _waveformPreviewForOperationMode;

        private static readonly IDictionary<ByteOrder, string> _uIStringForByteOrder = new Dictionary<ByteOrder, string>()
        {
            { Fgen.ByteOrder.BigEndian, Strings.BigEndian },
            { Fgen.ByteOrder.LittleEndian, Strings.LittleEndian },
        };

        private static readonly IDictionary<WaveformFileType, string> _uIStringForWaveformFileType = new Dictionary<WaveformFileType, string>()
        {
            { Fgen.WaveformFileType.CSV, Strings.CSVFormat },
            { Fgen.WaveformFileType.Binary, Strings.Binary },
        };

        private static readonly IDictionary<WaveformDataType, string> _uIStringForWaveformDataType = new Dictionary<WaveformDataType, string>()
        {
            { Fgen.WaveformDataType.Double, Strings.DoubleFormat },
            { Fgen.WaveformDataType.Short, Strings.ShortFormat }
        };

        /// <summary>
        /// Used both when the attribute is created and when the standalone and debug handlers
        /// rebuild the offered values, so a mode missing here would throw in those handlers.
        /// </summary>
        private static readonly IDictionary<OperationMode, string> _uIStringForOperationMode = new Dictionary<OperationMode, string>()
        {
            { Fgen.OperationMode.Idle, Strings.Idle },
            { Fgen.OperationMode.Normal, Strings.Normal },
        };

        /// <summary>
        /// Served through SupportedFileExtensions, mapping each file-type label to its dialog
        /// filter.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> _uIStringForFileExtensions = new Dictionary<string, string>()
        {
            { Strings.CSV, "*.csv;*.txt" },
            { Strings.Binary, "*.bin" }
        };
        #region Constants
        private const double DefaultGain = 1.00;
        private const double DefaultSampleRate = 1e6;
        /// <summary>
        /// This is the length of the zero-filled placeholder used wherever the samples are reset or
        /// a file gives fewer than two values.
        /// </summary>
        private const int DefaultNumberOfSamples = 32;
        #endregion Constants
    }
}
