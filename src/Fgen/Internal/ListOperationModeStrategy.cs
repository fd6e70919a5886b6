/*
 * Implements frequency list mode as two double-array attributes: a list of frequencies and a
 * matching list of step durations. Users edit the lists through list mode controls from the
 * channel view model, or load them from a CSV or text file or from tab-separated clipboard text.
 * Configure first narrows each list's allowed range to the device's capabilities. It then passes
 * both lists, along with the standard waveform parameters, to the driver's
 * ConfigureFrequencyListMode. The preview is delegated entirely to the active function strategy,
 * so the list contents never affect it. Query reads nothing back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NationalInstruments.Application;
using NationalInstruments.Core.IO;
using NationalInstruments.InstrumentFramework.Constants;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.Fgen.Resources;
using NationalInstruments.SourceModel;
using Newtonsoft.Json.Linq;
using NationalInstruments.Semiconductor.Specifications;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class ListOperationModeStrategy : IOperationModeStrategy
    {
        /// <summary>
        /// Defaults give two steps: frequencies 1e6 and 2e6, each lasting 0.2.
        /// </summary>
        private const int DefaultStepCount = 2;
        private const double DefaultListFrequency = 1e6;
        private const double DefaultListDuration = 0.2;
        /// <summary>
        /// The same pattern string serves as the dialog's filter and its default extension.
        /// </summary>
        private const string DefaultExtension = "*.csv;*.txt";
        private const string DefaultDirectoryPath = null;
        private const string TabDelimiter = "\t";

        public ListOperationModeStrategy()
        {
            FrequencyList = CreateFrequencyListAttribute();
            DurationList = CreateDurationListAttribute();
        }

        /// <summary>
        /// Builds the new attributes from each source attribute's Duplicate result instead of
        /// sharing the source's attribute references.
        /// </summary>
        public ListOperationModeStrategy(ListOperationModeStrategy clone)
        {
            FrequencyList = (IDoubleArrayAttribute)clone.FrequencyList.Duplicate();
            DurationList = (IDoubleArrayAttribute)clone.DurationList.Duplicate();
        }

        #region Properties

        /// <summary>
        /// The highest frequency in the list; Max throws InvalidOperationException if the list is
        /// empty.
        /// </summary>
        public double ActiveFrequencyValue => FrequencyList.CurrentValue.Max();

        public bool SupportsDynamicReconfiguration => false;

        /// <summary>
        /// Returns a new list on every access: continuous, single, stepped and burst.
        /// </summary>
        public IEnumerable<TriggerMode> SupportedTriggeringModes => new List<TriggerMode> { TriggerMode.Continuous, TriggerMode.Single, TriggerMode.Stepped, TriggerMode.Burst};

        #endregion

        #region Attributes

        public IDoubleArrayAttribute FrequencyList { get; }

        public IDoubleArrayAttribute DurationList { get; }
        #endregion

        #region Core Methods

        public void BuildTierOneSettingsForSource(SourceIdentificationInformation sourceIdInfo, ISettingsPanelViewModelAttributeBuilder builder, StandardWaveformConfiguration waveformConfiguration, ChannelViewModel channelViewModel)
        {
            using (builder.AddRow())
            {
                // The control is built from the channel view model only when the row's visual is
                // requested.
                builder.AddCustomItem(new CustomVisualFactory(() => channelViewModel.CreateListModeControlForTierOne(this)));
            }
        }

        public void BuildTierTwoSettingsForSource(SourceIdentificationInformation sourceIdInfo, ITierTwoViewModelAttributeBuilder builder, StandardWaveformConfiguration waveformConfiguration, ChannelViewModel channelViewModel)
        {
            builder.AddCustomItem(new CustomVisualFactory(() => channelViewModel.CreateListModeControlForTierTwo(this)), GridLength.Auto);
        }

        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(StandardWaveformConfiguration waveformConfiguration, string channel)
        {
            return Enumerable.Empty<IAttributeDisplayInformation>();
        }

        /// <summary>
        /// Both lists are reported together as synchronized attributes.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return new List<IAttribute>
            {
                FrequencyList,
                DurationList

            };
        }

        public void Configure(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, IDeviceCapabilities deviceCapabilities, StandardWaveformConfiguration standardWaveformConfiguration)
        {
            // Ranges are narrowed before the lists are read, so the driver receives the values as
            // they stand after that update.
            UpdateAttributes(sourceIdInfo, deviceCapabilities, standardWaveformConfiguration);
            var frequencyListParameters = new FrequencyListParameters
            {
                FrequencyValues = FrequencyList.CurrentValue,
                DurationValues = DurationList.CurrentValue
            };
            driverOperations.ConfigureFrequencyListMode(sourceIdInfo, standardWaveformConfiguration.CreateStandardWaveformModeParameters(sourceIdInfo, deviceCapabilities), 
                frequencyListParameters);
        }

        public IOperationModeStrategy Duplicate()
        {
            return new ListOperationModeStrategy(this);
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The lexicon must be this module's ConfigurationLexicon; the same call both imports
            // and exports, depending on export.
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, configurationLexicon.FrequencyList, FrequencyList, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.DurationList, DurationList, export);
        }

        public double[] GenerateWaveformPreview(StandardWaveformConfiguration waveformConfiguration, int numberOfPoints)
        {
            // Takes its arguments in the opposite order from the function strategy's call.
            return waveformConfiguration.ActiveFunctionStrategy.GenerateWaveformPreview(numberOfPoints, waveformConfiguration);
        }

        public void Query(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, StandardWaveformParameters waveformParameters, BatchedAttributeSetter attributeSetter)
        {
        }
        #endregion

        #region Control Methods
        public IList<ListModeControlColumnParameters> GetListModeControlColumnParameters()
        {
            // Each column pairs a list attribute with the default values the control can use for
            // it.
            return new List<ListModeControlColumnParameters>
            {
                new ListModeControlColumnParameters(FrequencyList, GetDefaultValuesForFrequencyList()),
                new ListModeControlColumnParameters(DurationList, GetDefaultValuesForDurationList()),
            };
        }

        public void ImportDataFromFile(int maximumListLength)
        {
            var dialogTitle = Strings.ChooseFile;
            Dictionary<string, string> extensions = new Dictionary<string, string>
            {
                {Fgen.Resources.Strings.CSV, DefaultExtension}
            };
            var filePath = DialogUtilities.BrowseForFile(dialogTitle, DefaultDirectoryPath, extensions, DefaultExtension);
            var fileName = LongPath.GetFileName(filePath);
            // A cancelled dialog yields an empty path and leaves both lists unchanged.
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            double[] sourceFrequencyArray, sourceDurationArray;
            FileParsingHelper.GetValuesFromFileForListMode(fileName, filePath, out sourceFrequencyArray, out sourceDurationArray);
            // Only the frequency count is checked against the limit. For example, 150 rows with a
            // limit of 100 throws an error reporting 150 and 100 before either list is assigned.
            if (sourceFrequencyArray.Length > maximumListLength)
            {
                throw new InstrumentFrameworkException(string.Format(Strings.ListLengthError, sourceFrequencyArray.Length, maximumListLength));
            }
            FrequencyList.CurrentValue = sourceFrequencyArray;
            DurationList.CurrentValue = sourceDurationArray;
        }

        public void PasteFromClipBoard(int maximumListLength)
        {
            try
            {
                // Clipboard text is read as tab-separated columns: column 0 holds frequencies and
                // column 1 holds durations.
                var content = Clipboard.GetText();
                if (string.IsNullOrEmpty(content))
                {
                    return;
                }
                var sourceFrequencyArray = FileParsingHelper.GetWaveformSamples(string.Empty, content, 0, new[] { TabDelimiter }, false);
                var sourceDurationArray = FileParsingHelper.GetWaveformSamples(string.Empty, content, 1, new[] { TabDelimiter }, false);
                // Lists of different lengths are rejected before any attribute is changed.
                if (sourceFrequencyArray.Length != sourceDurationArray.Length)
                {
                    throw new InvalidWaveformFileException(Strings.PasteFromClipBoardErrorDescription, FileErrorType.InvalidContents);
                }
                // The length error is a plain InstrumentFrameworkException, so it is not caught
                // below and propagates unchanged.
                if (sourceFrequencyArray.Length > maximumListLength)
                {
                    throw new InstrumentFrameworkException(string.Format(Strings.ListLengthError, sourceFrequencyArray.Length, maximumListLength));
                }
                FrequencyList.CurrentValue = sourceFrequencyArray;
                DurationList.CurrentValue = sourceDurationArray;
            }
            catch (InvalidWaveformFileException)
            {
                // Any InvalidWaveformFileException from parsing or from the length check is
                // replaced by one uniform paste error with InvalidContents.
                throw new InvalidWaveformFileException(Strings.PasteFromClipBoardErrorDescription, FileErrorType.InvalidContents);
            }
        }

        /// <summary>
        /// List mode has no attribute intervals to update, so this is a no-op.
        /// </summary>
        public void UpdateAttributeIntervals()
        {
            
        }

        #endregion

        #region Private Methods

        private static double[] GetDefaultValuesForFrequencyList()
        {
            var buffer = new double[DefaultStepCount];

            for (var i = 0; i < buffer.Length; ++i)
            {
                // Each step's frequency is DefaultListFrequency times its 1-based position: index
                // 0 gives 1e6 and index 1 gives 2e6.
                buffer[i] = DefaultListFrequency * (i + 1);
            }

            return buffer;
        }

        private static double[] GetDefaultValuesForDurationList()
        {
            return Enumerable.Repeat(DefaultListDuration, DefaultStepCount).ToArray();
        }

        #endregion

        #region Attribute Creation
        private static IDoubleArrayAttribute CreateFrequencyListAttribute()
        {
            var doubleValueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(Constants.FrequencyUnitsConstant, Constants.NumberOfDigitsForInputAttributes, MetricValueFormat.CiaPrefix);

            // Starts with the full double range; Configure narrows it later to the device's
            // frequency range for the current function.
            return AttributeFactory.CreateDoubleArrayAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Never, new HelpSource("Fgen.ListOperationModeStrategy.FrequencyList"),
                                                                                 double.MinValue, double.MaxValue, GetDefaultValuesForFrequencyList(), doubleValueFormatter, Fgen.Resources.Strings.Frequency);
        }

        private static IDoubleArrayAttribute CreateDurationListAttribute()
        {

            var doubleValueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(Constants.DurationUnitsConstant, Constants.NumberOfDigitsForInputAttributes, false, MetricValueFormat.CiaPrefix);

            // Like the frequency list, its range starts unbounded and is narrowed during
            // Configure.
            return AttributeFactory.CreateDoubleArrayAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Never, new HelpSource("Fgen.ListOperationModeStrategy.DurationList"),
                                                                                double.MinValue, double.MaxValue, GetDefaultValuesForDurationList(), doubleValueFormatter, Fgen.Resources.Strings.Duration);
        }

        #endregion

        #region Configuration
        private void UpdateAttributes(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, StandardWaveformConfiguration standardWaveformConfiguration)
        {
             // The frequency range depends on the selected function, so it is recomputed on every
             // Configure.
             UpdateFrequencyListAttribute(sourceIdInfo, deviceCapabilities, standardWaveformConfiguration.Function.CurrentValue);
             UpdateDurationListAttribute(sourceIdInfo, deviceCapabilities);
        }

        private void UpdateFrequencyListAttribute(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, Function function)
        {
            var range = deviceCapabilities.FrequencyRangeForFunction(function, sourceIdInfo);
            // Passes the current values back unchanged, so only the range and units are reapplied.
            FrequencyList.UpdateRangeAndValue(FrequencyList.CurrentValue, range.Minimum, range.Maximum, FrequencyList.Units);
        }

        private void UpdateDurationListAttribute(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
        {
            // The duration bounds come from the device's step-duration constraints for frequency
            // list mode.
            var range = deviceCapabilities.FrequencyListModeCapabilities(sourceIdInfo).StepDurationConstraints().Range;
            DurationList.UpdateRangeAndValue(DurationList.CurrentValue, range.Minimum, range.Maximum, DurationList.Units);

        }
        #endregion
    }
}
