/*
 * Holds a function generator's trigger settings as five attributes (type, mode, source,
 * software-trigger flag and repeat count) and moves them between settings panels, a JSON
 * configuration container and the driver. The first constructor builds each attribute with its
 * defaults. The copy constructor takes duplicates from another instance and binds to a new
 * output-mode attribute. Both then build the map of panel-builder delegates, keyed by this
 * instance's attributes. Configure pushes values to the driver, and Query reads them back and
 * defers the writes through a batched setter. The shared output-mode attribute decides whether
 * repeat count is sent, queried, shown or exported: that happens only in arbitrary-waveform mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Fgen.Resources;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class TriggerConfiguration : ITriggerConfiguration, IConfigurationExchange
    {
        /// <summary>
        /// The delegate map is built last because its keys are the attribute properties. Building
        /// it earlier would use null keys, and Dictionary rejects those with ArgumentNullException.
        /// </summary>
        public TriggerConfiguration(
            SourceIdentificationInformation sourceIdInfo, 
            IEnumAttribute<FGenOutputMode> fgenOutputMode,
            IDeviceCapabilities deviceCapabilities)
        {
            _fgenOutputMode = fgenOutputMode;

            Type = CreateTriggerTypeAttribute();
            Mode = CreateTriggerModeAttribute();
            // The source choices come from the device capabilities for this particular source, so
            // two sources on one device can offer different lists.
            Source = CreateTriggerSourceAttribute(sourceIdInfo, deviceCapabilities);
            SendSoftwareTrigger = CreateSendSoftwareTriggerAttribute();
            RepeatCount = CreateRepeatCountAttribute();
            _addViewModelAttributeDelegateForAttribute = CreateViewModelAttributeDelegates();
        }

        /// <summary>
        /// The delegate map is rebuilt rather than copied so that lookups by this instance's
        /// properties find delegates that add this instance's attributes to a panel.
        /// </summary>
        public TriggerConfiguration(
            TriggerConfiguration clone,
            IEnumAttribute<FGenOutputMode> fgenOutputMode)
        {
            _fgenOutputMode = fgenOutputMode;

            Type = clone.Type.Duplicate();
            Mode = clone.Mode.Duplicate();
            Source = clone.Source.Duplicate();
            SendSoftwareTrigger = clone.SendSoftwareTrigger.Duplicate();
            RepeatCount = clone.RepeatCount.Duplicate();
            _addViewModelAttributeDelegateForAttribute = CreateViewModelAttributeDelegates();
        }

        public IEnumAttribute<TriggerType> Type { get; }
        public IEnumAttribute<TriggerMode> Mode { get; }
        public IEnumAttribute<string> Source { get; }
        public IBooleanAttribute SendSoftwareTrigger { get; }
        public IIntegerAttribute RepeatCount { get; }

        /// <summary>
        /// The duplicate follows the given output-mode attribute rather than this one's, so its
        /// repeat-count handling tracks the new owner's mode.
        /// </summary>
        public ITriggerConfiguration Duplicate(IEnumAttribute<FGenOutputMode> outputMode)
        {
            return new TriggerConfiguration(this, outputMode);
        }

        /// <summary>
        /// The lexicon must be the concrete ConfigurationLexicon; any other implementation makes
        /// the cast throw InvalidCastException. The export flag picks the direction for all four
        /// exchanged attributes. SendSoftwareTrigger is not exchanged, so it is never saved or
        /// restored.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, Newtonsoft.Json.Linq.JContainer container, bool export)
        {
            ConfigurationLexicon fGenLexicon = (ConfigurationLexicon)lexicon;

            fGenLexicon.ExchangeConfiguration(container, fGenLexicon.TriggerMode, Mode, export);
            fGenLexicon.ExchangeConfiguration(container, fGenLexicon.TriggerType, Type, export);
            fGenLexicon.ExchangeConfiguration(container, fGenLexicon.TriggerSource, Source, export);
            fGenLexicon.ExchangeConfiguration(container, fGenLexicon.RepeatCount, RepeatCount, export);
        }

        public void Configure(
            SourceIdentificationInformation sourceIdInfo,
            IDriverOperations driverOperations,
            IDeviceCapabilities deviceCapabilities,
            IEnumerable<TriggerMode> supportedTriggerModes)
        {
            // The mode choices are refreshed before Mode.CurrentValue is read, so the driver
            // receives the value left after that update.
            UpdateTriggerModeAttribute(supportedTriggerModes);

            driverOperations.ConfigureTriggers(sourceIdInfo, Mode.CurrentValue, Type.CurrentValue, Source.CurrentValue);
            
            // Repeat count is sent to the driver only in arbitrary-waveform mode. In standard mode
            // the attribute keeps its value, but the driver is not told.
            if (_fgenOutputMode.CurrentValue == FGenOutputMode.ArbitraryWaveform)
            {
                driverOperations.ConfigureRepeatCount(sourceIdInfo, RepeatCount.CurrentValue);
            }
        }
        
        /// <summary>
        /// The driver is queried right away, but the attributes are only assigned when the setter
        /// runs the queued action. The captured locals carry the results until then.
        /// </summary>
        public void Query(
            SourceIdentificationInformation sourceIdInfo,
            IDriverOperations driverOperations,
            BatchedAttributeSetter attributeSetter)
        {
            TriggerMode mode;
            TriggerType type;
            string source;
            driverOperations.QueryTriggers(sourceIdInfo, out mode, out type, out source);

            attributeSetter.AddAction(() =>
            {
                Mode.CurrentValue = mode;
                Type.CurrentValue = type;

                // The queried source is applied only for digital-edge triggers. For Immediate or
                // Software types, Source keeps its previous value whatever the driver reports.
                if (Type.CurrentValue == TriggerType.DigitalEdge)
                {
                    // A source equal to the "none" constant, compared case-insensitively, also
                    // leaves Source unchanged.
                    if (!(source.Equals(Constants.TriggerSourceStringForNone, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        var allowedSourcesDictionary = Source.SupportedEnumValueInformationPairs;
                        // An unknown source is added to a copy of the allowed list before it is
                        // assigned, so the assignment always targets a listed value. For example,
                        // if the allowed list is {A, B} and the driver reports C, the list becomes
                        // {A, B, C} and Source becomes C.
                        if (!(allowedSourcesDictionary.ContainsKey(source)))
                        {
                            Dictionary<string, IEnumValueInformation> updatedAllowedSources =
                                new Dictionary<string, IEnumValueInformation>(allowedSourcesDictionary);
                            updatedAllowedSources.Add(source, new EnumValueInformation() { Enabled = true, ValueAsString = source });
                            Source.UpdateSupportedEnumValueInformationPairs(updatedAllowedSources);
                        }
                        Source.CurrentValue = source;
                    }
                }
            }, true);


            // The repeat count is queried only in arbitrary-waveform mode, mirroring Configure.
            if (_fgenOutputMode.CurrentValue == FGenOutputMode.ArbitraryWaveform)
            {
                attributeSetter.QueryAndAddAction(
                    driverOperations.QueryRepeatCount,
                    sourceIdInfo,
                    RepeatCount);
            }
        }

        /// <summary>
        /// All five attributes are returned, including SendSoftwareTrigger, which is not exchanged
        /// with JSON.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return new IAttribute[] { Mode, Source, Type, SendSoftwareTrigger, RepeatCount };
        }

        /// <summary>
        /// The tier-one panel shows only the mode combo box; the sourceIdInfo argument is not used.
        /// </summary>
        public void BuildTierOneSettingsForSource(
            SourceIdentificationInformation sourceIdInfo,
            ISettingsPanelViewModelAttributeBuilder builder)
        {
            _addViewModelAttributeDelegateForAttribute[Mode](builder);
        }

        /// <summary>
        /// Items are added in a fixed order: mode, then repeat count, then type, then either the
        /// source combo box or the software-trigger button, never both.
        /// </summary>
        public void BuildTierTwoSettingsForSource(
            SourceIdentificationInformation sourceIdInfo,
            InstrumentViewModel instrumentViewModel,
            ITierTwoViewModelAttributeBuilder builder)
        {
            _addViewModelAttributeDelegateForAttribute[Mode](builder);

            // Repeat count is shown only for arbitrary waveforms in Stepped or Single mode.
            // Continuous or Burst mode hides it.
            if (_fgenOutputMode.CurrentValue == FGenOutputMode.ArbitraryWaveform)
            {
                if (Mode.CurrentValue == TriggerMode.Stepped ||
                    Mode.CurrentValue == TriggerMode.Single)
                {
                    _addViewModelAttributeDelegateForAttribute[RepeatCount](builder);
                }
            }

            _addViewModelAttributeDelegateForAttribute[Type](builder);

            // The button is wanted for the Software trigger type in either output mode. It is also
            // wanted for the Immediate type in standard-waveform mode with Stepped or Burst mode.
            // Example: standard waveform, Immediate, Burst gives true; the same settings with
            // Continuous mode give false.
            bool containsSendSoftwareTriggerButton = Type.CurrentValue == TriggerType.Software;
            if (_fgenOutputMode.CurrentValue == FGenOutputMode.StandardWaveform)
            {
                if (Type.CurrentValue == TriggerType.Immediate)
                {
                    containsSendSoftwareTriggerButton |= Mode.CurrentValue == TriggerMode.Stepped ||
                                                         Mode.CurrentValue == TriggerMode.Burst;
                }
            }

            var monitorMode = instrumentViewModel.InstrumentMemento.MonitorMode.CurrentValue;
            var debugStatus = instrumentViewModel.InstrumentMemento.DebugStatus.CurrentValue;
            // Monitor mode, as judged from the monitor-mode and debug-status values together,
            // always suppresses the button.
            if (MonitorModeExtensions.IsMonitorMode(monitorMode, debugStatus))
            {
                containsSendSoftwareTriggerButton = false;
            }

            // A digital-edge type shows the source selector. The else branch means a digital-edge
            // trigger never gets the button, even if the flag above is true.
            if (Type.CurrentValue == TriggerType.DigitalEdge)
            {
                _addViewModelAttributeDelegateForAttribute[Source](builder);
            }
            else if (containsSendSoftwareTriggerButton)
            {
                // The factory defers building the button until the visual is needed, and hands it
                // this configuration so the button can reach SendSoftwareTrigger.
                builder.AddCustomItem(new CustomVisualFactory(() => instrumentViewModel.CreateSendSoftwareTriggerButton(this)), GridLength.Auto);
            }
        }

        /// <summary>
        /// The export list mirrors the tier-two layout: mode, then repeat count under the same
        /// arbitrary/Stepped-or-Single rule, then type, then source only for digital edge. No
        /// software-trigger entry is exported.
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport()
        {
            List<IAttributeDisplayInformation> attributesForExport = new List<IAttributeDisplayInformation>() { AttributeDisplayInformationFactory.CreateAttributeDisplayInformation(Mode.CurrentValueAsString, Fgen.Resources.Strings.TriggerModeFullName) };

            if (_fgenOutputMode.CurrentValue == FGenOutputMode.ArbitraryWaveform)
            {
                if (Mode.CurrentValue == TriggerMode.Stepped ||
                    Mode.CurrentValue == TriggerMode.Single)
                {
                    attributesForExport.Add(AttributeDisplayInformationFactory.CreateAttributeDisplayInformation(RepeatCount.FormattedValueWithUnits, Fgen.Resources.Strings.RepeatCount));
                }
            }

            attributesForExport.Add(AttributeDisplayInformationFactory.CreateAttributeDisplayInformation(Type.CurrentValueAsString, Fgen.Resources.Strings.TriggerTypeFullName));

            if (Type.CurrentValue == TriggerType.DigitalEdge)
            {
                attributesForExport.Add(AttributeDisplayInformationFactory.CreateAttributeDisplayInformation(Source.CurrentValueAsString, Fgen.Resources.Strings.TriggerSourceFullName));
            }

            return attributesForExport;
        }
        
        /// <summary>
        /// The flag is marked unavailable for Continuous or Single mode, and for Burst only in
        /// arbitrary-waveform mode. Other combinations leave its availability as it was. In every
        /// case the value is reset to false.
        /// </summary>
        public void UpdateSendSoftwareTrigger()
        {
            if (Mode.CurrentValue == TriggerMode.Continuous || 
                Mode.CurrentValue == TriggerMode.Single ||
                (Mode.CurrentValue == TriggerMode.Burst && _fgenOutputMode.CurrentValue == FGenOutputMode.ArbitraryWaveform))
            {
                SendSoftwareTrigger.MarkNotAvailable();
            }
            SendSoftwareTrigger.CurrentValue = false;
        }

        /// <summary>
        /// The mode list is rebuilt from the supported modes, keeping the current value as the
        /// preferred one. A duplicate mode in the input makes Dictionary.Add throw
        /// ArgumentException, and a mode missing from _uIStringForTriggerMode throws
        /// KeyNotFoundException.
        /// </summary>
        public void UpdateTriggerModeAttribute(IEnumerable<TriggerMode> supportedTriggerModes)
        {
            TriggerMode originalMode = Mode.CurrentValue;

            Dictionary<TriggerMode, string> allowedTriggerModesDict = new Dictionary<TriggerMode, string>();
            foreach (var supportedTriggerMode in supportedTriggerModes)
            {
                allowedTriggerModesDict.Add(supportedTriggerMode, _uIStringForTriggerMode[supportedTriggerMode]);
            }

            Mode.UpdateSupportedEnumValuePairsAndValue(allowedTriggerModesDict, originalMode);
        }

        /// <summary>
        /// The type choices are the three labelled entries in _uIStringForTriggerType, and the
        /// initial value is Immediate.
        /// </summary>
        private IEnumAttribute<TriggerType> CreateTriggerTypeAttribute()
        {
            return AttributeFactory.CreateEnumCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Writable,
                new HelpSource("Fgen.TriggerConfiguration.Type"),
                _uIStringForTriggerType,
                TriggerType.Immediate);
        }

        /// <summary>
        /// The mode attribute initially offers every labelled mode, with Continuous as the initial
        /// value. UpdateTriggerModeAttribute later narrows the list to what the device supports.
        /// </summary>
        private IEnumAttribute<TriggerMode> CreateTriggerModeAttribute()
        {
            return AttributeFactory.CreateEnumCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Writable,
                new HelpSource("Fgen.TriggerConfiguration.Mode"),
                _uIStringForTriggerMode,
                DefaultTriggerMode);
        }

        /// <summary>
        /// Each source name serves as both key and display string. The first reported source
        /// becomes the initial value.
        /// </summary>
        private IEnumAttribute<string> CreateTriggerSourceAttribute(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
        {
            // An empty source list makes First() below throw InvalidOperationException, and
            // duplicate names make ToDictionary throw ArgumentException.
            Dictionary<string, string> supportedTriggerSources
                = deviceCapabilities.SupportedTriggerSources(sourceIdInfo)
                .ToDictionary(key => key, value => value);

            return AttributeFactory.CreateEnumCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Writable,
                new HelpSource("Fgen.TriggerConfiguration.Source"),
                supportedTriggerSources,
                supportedTriggerSources.First().Key);
        }

        /// <summary>
        /// The flag is non-writable, starts false and starts not available.
        /// UpdateSendSoftwareTrigger is the only other place that changes it here.
        /// </summary>
        private IBooleanAttribute CreateSendSoftwareTriggerAttribute()
        {
            var attribute = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.NonWritable,
                new HelpSource("Fgen.TriggerConfiguration.SendSoftwareTrigger"),
                false);
            attribute.MarkNotAvailable();
            return attribute;
        }

        private IIntegerAttribute CreateRepeatCountAttribute()
        {
            // As with the other factory calls here, the last argument is the initial value,
            // DefaultRepeatCount (1). Int32.MaxValue is passed alongside it.
            return AttributeFactory.CreateIntegerAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Writable,
                new HelpSource("Fgen.TriggerConfiguration.RepeatCount"),
                UnitsFactory.CreateIntegerUnits(Units.None),
                DefaultRepeatCount,
                Int32.MaxValue,
                DefaultRepeatCount);
        }

        /// <summary>
        /// The map has entries for Mode, Type, Source and RepeatCount only. SendSoftwareTrigger is
        /// shown as a custom button instead, and looking it up here would throw
        /// KeyNotFoundException. Each lambda reads its property when it is invoked, not when the
        /// map is built.
        /// </summary>
        private Dictionary<IAttribute, AddViewModelAttributeDelegate> CreateViewModelAttributeDelegates()
        {
            return new Dictionary<IAttribute, AddViewModelAttributeDelegate>()
            {
                {Mode, builder =>
                {
                    builder.AddItem(Mode
                        .CreateEnumViewModelAttribute(
                            builder.AttributeUpdater,
                            builder.Parent,
                            Strings.TriggerMode,
                            EnumControlType.ComboBox));
                }},
                {Type, builder =>
                {
                    builder.AddItem(Type
                        .CreateEnumViewModelAttribute(
                            builder.AttributeUpdater,
                            builder.Parent,
                            Strings.TriggerType,
                            EnumControlType.ComboBox));
                }},
                {Source, builder =>
                {
                    builder.AddItem(Source
                        .CreateEnumViewModelAttribute(
                            builder.AttributeUpdater,
                            builder.Parent,
                            Strings.TriggerSource,
                            EnumControlType.ComboBox));
                }},
                {RepeatCount, builder =>
                {
                    builder.AddItem(RepeatCount
                        .CreateIntegerViewModelAttribute(
                            builder.AttributeUpdater,
                            builder.Parent,
                            Strings.RepeatCount));
                }}
            };
        }

        private delegate void AddViewModelAttributeDelegate(IViewModelAttributeBuilder builder);

        /// <summary>
        /// This is the output-mode attribute given at construction. It is read at call time, so
        /// later mode changes are seen here.
        /// </summary>
        private readonly IEnumAttribute<FGenOutputMode> _fgenOutputMode;
        private const long DefaultRepeatCount = 1L;
        private const TriggerMode DefaultTriggerMode = TriggerMode.Continuous;
        private readonly IDictionary<IAttribute, AddViewModelAttributeDelegate> _addViewModelAttributeDelegateForAttribute;
        /// <summary>
        /// These labels feed the type combo box. A TriggerType without an entry here is not
        /// offered.
        /// </summary>
        private static readonly IDictionary<TriggerType, string> _uIStringForTriggerType = new Dictionary<TriggerType, string>()
        {
            { TriggerType.Immediate, Resources.Strings.Immediate },
            { TriggerType.Software, Resources.Strings.Software },
            { TriggerType.DigitalEdge, Resources.Strings.DigitalEdge },
        };

        /// <summary>
        /// These labels translate supported modes into combo-box text in
        /// UpdateTriggerModeAttribute, so every mode the device reports needs an entry here.
        /// </summary>
        private static readonly IDictionary<TriggerMode, string> _uIStringForTriggerMode = new Dictionary<TriggerMode, string>()
        {
            { TriggerMode.Continuous, Resources.Strings.Continuous },
            { TriggerMode.Single, Resources.Strings.Single },
            { TriggerMode.Stepped, Resources.Strings.Stepped },
            { TriggerMode.Burst, Resources.Strings.Burst },
        };
    }
}
