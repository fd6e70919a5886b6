/*
 * Holds the five settings of a frequency sweep as attributes: start frequency, stop frequency,
 * total duration, step count, and linear or logarithmic scale. It lays these out in the settings
 * panels and turns them into a frequency list for the driver. The constructors build the
 * attributes first and then a map from each attribute to a delegate that adds its view-model item,
 * which both panel builders look up. Configure narrows the step and duration ranges from device
 * capabilities before it reads current values to build frequency and per-step duration arrays from
 * the same step count. Query only queues an interval refresh on a batched setter.
 */
#nullable disable
using System.Collections.Generic;
using System.Linq;
using NumericTextBoxInteractionModes = NationalInstruments.Controls.NumericTextBoxInteractionModes;
using ScaleKind = NationalInstruments.InstrumentFramework.Axis.ScaleKind;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
	internal sealed class SweepOperationModeStrategy : IOperationModeStrategy
	{
		/// <summary>
		/// The attributes are created before the delegate map because the map's keys and lambdas
		/// capture these instances; building the map first would add null keys, which Dictionary
		/// rejects.
		/// </summary>
		public SweepOperationModeStrategy()
		{
			StartFrequency = CreateFrequencyAttribute("Fgen.SweepOperationModeStrategy.SweepStartFrequency", DefaultSweepStartFrequency);
			StopFrequency = CreateFrequencyAttribute("Fgen.SweepOperationModeStrategy.SweepStopFrequency", DefaultSweepStopFrequency);
			Duration = CreateDurationAttribute();
			Steps = CreateStepsAttribute();
			Scale = CreateScaleAttribute();

			_addViewModelAttributeDelegateForAttribute = CreateViewModelAttributeDelegateForAttribute();
		}

		/// <summary>
		/// Each attribute is copied through Duplicate, then a fresh delegate map is built so its
		/// keys and lambdas refer to this instance's attributes rather than those of the clone
		/// source.
		/// </summary>
		public SweepOperationModeStrategy(SweepOperationModeStrategy clone)
		{
			StartFrequency = clone.StartFrequency.Duplicate();
			StopFrequency = clone.StopFrequency.Duplicate();
			Duration = clone.Duration.Duplicate();
			Steps = clone.Steps.Duplicate();
			Scale = clone.Scale.Duplicate();

			_addViewModelAttributeDelegateForAttribute = CreateViewModelAttributeDelegateForAttribute();
		}

		/// <summary>
		/// Each read builds a new list holding the four supported trigger modes.
		/// </summary>
		public IEnumerable<TriggerMode> SupportedTriggeringModes =>
			new List<TriggerMode>
			{
				TriggerMode.Continuous,
				TriggerMode.Single,
				TriggerMode.Stepped,
				TriggerMode.Burst
			};

		/// <summary>
		/// Returns the larger endpoint whichever way the sweep runs: start 1000 and stop 1000000
		/// give 1000000, and a downward sweep from 1000000 to 1000 gives the same.
		/// </summary>
		public double ActiveFrequencyValue => System.Math.Max(StartFrequency.CurrentValue, StopFrequency.CurrentValue);

		public bool SupportsDynamicReconfiguration => false;

		#region IOperationModeStrategy Members
		public IDoubleAttribute StartFrequency { get; }
		public IDoubleAttribute StopFrequency { get; }
		// fGen sweep time
		public IDoubleAttribute Duration { get; }
		public IIntegerAttribute Steps { get; }
		public IEnumAttribute<ScaleKind> Scale { get; }
		#endregion

		/// <summary>
		/// The tier-one panel gets two rows: start and stop frequency, then steps and duration.
		/// Scale is shown only in tier two. Every attribute listed here needs an entry in the
		/// delegate map, or the indexer throws KeyNotFoundException.
		/// </summary>
		public void BuildTierOneSettingsForSource(
			SourceIdentificationInformation sourceIdInfo,
			ISettingsPanelViewModelAttributeBuilder builder,
			StandardWaveformConfiguration waveformConfiguration,
			ChannelViewModel channelViewModel)
		{
			IEnumerable<IEnumerable<IAttribute>> attributeRows = new List<List<IAttribute>>
			{
				new List<IAttribute> { StartFrequency, StopFrequency },
				new List<IAttribute> { Steps, Duration }
			};

			foreach (var attributeRow in attributeRows)
			{
				// Disposing the row scope closes the row before the next one opens, so the items
				// added inside land in that row.
				using (builder.AddRow())
				{
					foreach (var attribute in attributeRow)
					{
						_addViewModelAttributeDelegateForAttribute[attribute](builder);
					}
				}
			}
		}

		public void BuildTierTwoSettingsForSource(
			SourceIdentificationInformation sourceIdInfo,
			ITierTwoViewModelAttributeBuilder builder,
			StandardWaveformConfiguration waveformConfiguration,
			ChannelViewModel channelViewModel)
		{
			// Tier two shows all five attributes in one flat sequence, with Scale first.
			var attributesInOrder = new List<IAttribute> { Scale, StartFrequency, StopFrequency, Steps, Duration };

			foreach (var attribute in attributesInOrder)
			{
				_addViewModelAttributeDelegateForAttribute[attribute](builder);
			}
		}
		
		public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(StandardWaveformConfiguration waveformConfiguration, string channel)
		{
			// No per-channel attributes are offered for export; sweep channels are refused for
			// session export by CanExportSessionToTestStand in any case.
			return Enumerable.Empty<IAttributeDisplayInformation>();
		}

		public IEnumerable<IAttribute> CollectSynchronizedAttributes()
		{
			// All five sweep attributes are kept synchronized, including Scale.
			return new List<IAttribute> { StartFrequency, StopFrequency, Duration, Steps, Scale };
		}

		/// <summary>
		/// Order matters here. The step range is narrowed before the duration range, which is
		/// per-step limits times Steps.CurrentValue. Both ranges are updated before any current
		/// value is read to build the lists.
		/// </summary>
		public void Configure(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, IDeviceCapabilities deviceCapabilities, StandardWaveformConfiguration standardWaveformConfiguration)
		{
			standardWaveformConfiguration.UpdateFrequencyAttribute(sourceIdInfo, deviceCapabilities, StartFrequency);
			standardWaveformConfiguration.UpdateFrequencyAttribute(sourceIdInfo, deviceCapabilities, StopFrequency);
			UpdateStepsAttribute(sourceIdInfo, deviceCapabilities);
			UpdateDurationAttribute(sourceIdInfo, deviceCapabilities);

			// Linear scale calls GetLinearSequence; any other value calls GetLogarithmicSequence.
			// Both run from start to stop and ask for Steps entries.
			var frequencyValues = (Scale.CurrentValue == ScaleKind.Linear)
				? SequenceGenerator.GetLinearSequence(StartFrequency.CurrentValue, StopFrequency.CurrentValue, Steps.CurrentValue)
				: SequenceGenerator.GetLogarithmicSequence(StartFrequency.CurrentValue, StopFrequency.CurrentValue, Steps.CurrentValue);

			// The total duration is split evenly: 5 seconds over 512 steps gives 0.009765625 per
			// step. The long step count is promoted to double for the division.
			var durationPerStep = Duration.CurrentValue / Steps.CurrentValue;
			// Equal start and end values make the linear generator hand every step the same
			// durationPerStep.
			var durationValues = SequenceGenerator.GetLinearSequence(durationPerStep, durationPerStep, Steps.CurrentValue);

			var frequencyListParameters = new FrequencyListParameters { FrequencyValues = frequencyValues, DurationValues = durationValues };
			// The base waveform parameters and the sweep list go to the driver together in one
			// call.
			driverOperations.ConfigureFrequencyListMode(sourceIdInfo, standardWaveformConfiguration.CreateStandardWaveformModeParameters(sourceIdInfo, deviceCapabilities), frequencyListParameters);
		}

		public IOperationModeStrategy Duplicate()
		{
			return new SweepOperationModeStrategy(this);
		}

		/// <summary>
		/// The lexicon is cast to the Fgen ConfigurationLexicon to reach its sweep keys, so any
		/// other lexicon type throws InvalidCastException. The export flag decides whether each
		/// attribute is written out or read back.
		/// </summary>
		public void ExchangeConfiguration(IConfigurationLexicon lexicon, Newtonsoft.Json.Linq.JContainer container, bool export)
		{
			var fgenLexicon = (ConfigurationLexicon)lexicon;

			lexicon.ExchangeConfiguration(container, fgenLexicon.SweepDuration, Duration, export);
			lexicon.ExchangeConfiguration(container, fgenLexicon.SweepStartFrequency, StartFrequency, export);
			lexicon.ExchangeConfiguration(container, fgenLexicon.SweepStopFrequency, StopFrequency, export);
			lexicon.ExchangeConfiguration(container, fgenLexicon.SweepSteps, Steps, export);
			lexicon.ExchangeConfiguration(container, fgenLexicon.SweepScale, Scale, export);
		}

		public double[] GenerateWaveformPreview(StandardWaveformConfiguration waveformConfiguration, int numberOfPoints)
		{
			// The preview ignores the sweep and shows only the active function's waveform.
			return waveformConfiguration.ActiveFunctionStrategy.GenerateWaveformPreview(numberOfPoints, waveformConfiguration);
		}

		public void Query(SourceIdentificationInformation sourceIdInfo, IDriverOperations driverOperations, StandardWaveformParameters waveformParameters, BatchedAttributeSetter attributeSetter)
		{
			// UpdateAttributeIntervals is queued on the batched setter rather than called here.
			attributeSetter.AddAction(UpdateAttributeIntervals, true);
		}

		/// <summary>
		/// Refreshes the intervals of the four numeric attributes and leaves Scale untouched.
		/// </summary>
		public void UpdateAttributeIntervals()
		{
			StartFrequency.UpdateIntervalBasedOnCurrentValue();
			StopFrequency.UpdateIntervalBasedOnCurrentValue();
			Duration.UpdateIntervalBasedOnCurrentValue();
			Steps.UpdateIntervalBasedOnCurrentValue();
		}

		/// <summary>
		/// Frequency attributes start unbounded, from negative to positive infinity, until
		/// Configure passes them to UpdateFrequencyAttribute with device capabilities. They are
		/// read-only in monitor mode.
		/// </summary>
		private IDoubleAttribute CreateFrequencyAttribute(string helpIdentifier, double defaultValue)
		{
			var freqValueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(Constants.FrequencyUnitsConstant, Constants.NumberOfDigitsForInputAttributes, MetricValueFormat.SIPrefixName);
			return AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Initialization, new HelpSource(helpIdentifier), double.NegativeInfinity, double.PositiveInfinity, defaultValue, freqValueFormatter);
		}

		private IDoubleAttribute CreateDurationAttribute()
		{
			// Duration starts unbounded until UpdateDurationAttribute derives limits from the
			// device's per-step constraints.
			var durationFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(Constants.DurationUnitsConstant, Constants.NumberOfDigitsForInputAttributes, MetricValueFormat.SIPrefixName);
			return AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Initialization, new HelpSource("Fgen.SweepOperationModeStrategy.SweepDuration"), double.NegativeInfinity, double.PositiveInfinity, DefaultSweepDurationInSeconds, durationFormatter);
		}

		private IIntegerAttribute CreateStepsAttribute()
		{
			var scaleUnits = UnitsFactory.CreateMetricUnits(Units.None);
			// Steps allows 2 up to long.MaxValue, with a default of 512, until
			// UpdateStepsAttribute caps it at the device's list length.
			return AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Initialization, new HelpSource("Fgen.SweepOperationModeStrategy.SweepSteps"), scaleUnits, MinimumNumberOfSteps, MaximumNumberOfSteps, DefaultNumberOfSteps);
		}

		private IEnumAttribute<ScaleKind> CreateScaleAttribute()
		{
			// Scale defaults to Linear, and the dictionary supplies the display text for each of
			// its two values.
			return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Initialization, new HelpSource("Fgen.SweepOperationModeStrategy.Scale"), _uIStringForSweepScale, ScaleKind.Linear);
		}

		private delegate void AddViewModelAttributeDelegate(IViewModelAttributeBuilder builder);

		/// <summary>
		/// Keyed by attribute instance. Both panel builders use it, so each attribute is rendered
		/// the same way in both tiers.
		/// </summary>
		private readonly IReadOnlyDictionary<IAttribute, AddViewModelAttributeDelegate> _addViewModelAttributeDelegateForAttribute;

		private const double DefaultSweepStartFrequency = 1000.0;
		private const double DefaultSweepStopFrequency = 1000000.0;
		private const double DefaultSweepDurationInSeconds = 5.0;
		private const long DefaultNumberOfSteps = 512;
		private const long MinimumNumberOfSteps = 2;
		private const long MaximumNumberOfSteps = long.MaxValue;

		/// <summary>
		/// Display strings for the Scale drop-down, one for each ScaleKind value used here.
		/// </summary>
		private static readonly IDictionary<ScaleKind, string> _uIStringForSweepScale = new Dictionary<ScaleKind, string>
		{
			{ScaleKind.Linear, NationalInstruments.InstrumentFramework.Resources.Strings.Linear},
			{ScaleKind.Logarithmic, NationalInstruments.InstrumentFramework.Resources.Strings.Logarithmic}
		};

		private IReadOnlyDictionary<IAttribute, AddViewModelAttributeDelegate> CreateViewModelAttributeDelegateForAttribute()
		{
			// The three double items accept text edit, lost-focus and keypad input. Steps uses its
			// integer view model without these modes.
			var interactionModes = NumericTextBoxInteractionModes.EditText | NumericTextBoxInteractionModes.LostFocus | NumericTextBoxInteractionModes.Keypad;

			return new Dictionary<IAttribute, AddViewModelAttributeDelegate>
			{
				{StartFrequency, builder => { builder.AddItem(StartFrequency.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.StartFrequency, interactionModes)); }},
				{StopFrequency, builder => { builder.AddItem(StopFrequency.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.StopFrequency, interactionModes)); }},
				{Duration, builder => { builder.AddItem(Duration.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.Duration, interactionModes)); }},
				{Steps, builder => { builder.AddItem(Steps.CreateIntegerViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.Steps)); }},
				{Scale, builder => { builder.AddItem(Scale.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.Scale, EnumControlType.DropDown)); }}
			};
		}

		private void UpdateStepsAttribute(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
		{
			// The step limit comes from the device's frequency-list length constraint for this
			// source.
			var stepsConstraints = deviceCapabilities.FrequencyListModeCapabilities(sourceIdInfo).ListLengthConstraints();

			var stepsRange = stepsConstraints.Range;
			// The minimum stays at 2 whatever the device reports. Only the maximum follows the
			// device, and the cast to long drops any fraction.
			Steps.UpdateRange(MinimumNumberOfSteps, (long)stepsRange.Maximum, Steps.Units);
		}

		private void UpdateDurationAttribute(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
		{
			var frequencyListCapabilities = deviceCapabilities.FrequencyListModeCapabilities(sourceIdInfo);
			var stepDurationConstraints = frequencyListCapabilities.StepDurationConstraints();
			var stepDurationRange = stepDurationConstraints.Range;
			// Duration limits scale with the step count. For example, per-step limits of 0.001 and
			// 10 with 512 steps give a total range of 0.512 to 5120.
			var newRangeMinimum = stepDurationRange.Minimum * Steps.CurrentValue;
			var newRangeMaximum = stepDurationRange.Maximum * Steps.CurrentValue;

			Duration.UpdateRange(newRangeMinimum, newRangeMaximum, Constants.DurationUnitsConstant);
		}
	}
}
