/*
 * Maps each function generator configuration setting to the fixed text key it is stored under, and
 * exposes each key as a read-only property. It also reads the selected function from a JSON
 * container, falling back to the base lexicon when that key is absent. Callers look up JSON
 * through these properties instead of literals, so a key's text and the property that returns it
 * must stay paired.
 */
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Fgen
{
	public sealed class ConfigurationLexicon : BaseConfigurationLexicon
	{
		/// <summary>
		/// Each constant is the exact JSON property name. Changing its text changes which property
		/// any lookup through the matching public property finds, so stored data that uses the old
		/// name no longer matches.
		/// </summary>
		private const string AmplitudeKey = "Amplitude";

		private const string AnalogFilterEnabledKey = "Analog Filter Enabled";

		private const string ArbEngineModeKey = "Arb Engine Mode";

		private const string ArbitraryWaveformConfigurationKey = "Arbitrary Waveform Configuration";

		private const string ByteOrderKey = "Byte Order";

		private const string DigitalFilterEnabledKey = "Digital Filter Enabled";

		private const string DiscreteAmplitudeKey = "Discrete Amplitude";

		private const string DurationListKey = "Duration List";

		private const string DutyCycleKey = "Duty Cycle";

		private const string FgenOutputModeKey = "Fgen Output Mode";

		private const string FileNameKey = "Filename";

		private const string FileNamePathKey = "Filename Path";

		private const string FrequencyKey = "Frequency";

		private const string FrequencyListKey = "Frequency List";

		private const string FunctionConfigurationKey = "Function Configuration";

		private const string FunctionKey = "Function";

		private const string GainKey = "Gain";

		/// <summary>
		/// Returned by the overridden InstrumentCategory, not by a property named after this key,
		/// and its text differs from the constant's name.
		/// </summary>
		private const string InstrumentCategoryKey = "Function Generation";

		private const string LoadImpedanceKey = "Load Impedance";

		private const string LoadImpedanceModeKey = "Load Impedance Mode";

		private const string OffsetKey = "Offset";

		private const string OperatingModeKey = "Operating Mode";

		private const string OtherChannelAliasKey = "Other Channel Alias";

		private const string OutputEnabledKey = "Output Enabled";

		private const string OutputImpedanceKey = "Output Impedance";

		private const string PhaseKey = "Phase";

		private const string RepeatCountKey = "Repeat Count";

		private const string SweepScaleKey = "Sweep Scale";

		private const string SweepDurationKey = "Sweep Duration";

		private const string SweepStartFrequencyKey = "Sweep Start Frequency";

		private const string SweepStepsKey = "Sweep Steps";

		private const string SweepStopFrequencyKey = "Sweep Stop Frequency";

		private const string TerminalConfigurationKey = "Terminal Configuration";

		private const string TriggerConfigurationKey = "Trigger Configuration";

		private const string TriggerModeKey = "Trigger Mode";

		private const string TriggerSourceKey = "Trigger Source";

		private const string TriggerTypeKey = "Trigger Type";

		private const string VoltageKey = "Voltage";

		private const string WaveformDataTypeKey = "Waveform Data Type";

		private const string WaveformFileTypeKey = "Waveform File Type";

		/// <summary>
		/// The properties return the constants, so call sites read lexicon.Amplitude instead of
		/// repeating the literal text.
		/// </summary>
		public string Amplitude => AmplitudeKey;

		public string AnalogFilterEnabled => AnalogFilterEnabledKey;

		public string ArbEngineMode => ArbEngineModeKey;

		public string ArbitraryWaveformConfiguration => ArbitraryWaveformConfigurationKey;

		public string ByteOrder => ByteOrderKey;

		public string DigitalFilterEnabled => DigitalFilterEnabledKey;

		public string DiscreteAmplitude => DiscreteAmplitudeKey;

		public string DurationList => DurationListKey;

		/// <summary>
		/// Uses an inline literal instead of a constant, as SampleRate does. Both behave the same
		/// as the constant-backed properties.
		/// </summary>
		public string EventsConfiguration => "Events Configuration";

		public string DutyCycle => DutyCycleKey;

		public string FgenOutputMode => FgenOutputModeKey;

		/// <summary>
		/// The property's casing (Filename) differs from its constant's (FileNameKey), but both
		/// resolve to the same text.
		/// </summary>
		public string Filename => FileNameKey;

		public string FilenamePath => FileNamePathKey;

		public string Frequency => FrequencyKey;

		public string FrequencyList => FrequencyListKey;

		public string Function => FunctionKey;

		public string FunctionConfiguration => FunctionConfigurationKey;

		public string Gain => GainKey;

		public override string InstrumentCategory => InstrumentCategoryKey;

		public string LoadImpedance => LoadImpedanceKey;

		public string LoadImpedanceMode => LoadImpedanceModeKey;

		public string Offset => OffsetKey;

		public string OperatingMode => OperatingModeKey;

		public string OtherChannelAlias => OtherChannelAliasKey;

		public string OutputEnabled => OutputEnabledKey;

		public string OutputImpedance => OutputImpedanceKey;

		public string Phase => PhaseKey;

		public string RepeatCount => RepeatCountKey;

		public string SampleRate => "Sample Rate";

		public string SweepScale => SweepScaleKey;

		public string SweepDuration => SweepDurationKey;

		public string SweepStartFrequency => SweepStartFrequencyKey;

		public string SweepSteps => SweepStepsKey;

		public string SweepStopFrequency => SweepStopFrequencyKey;

		public string TerminalConfiguration => TerminalConfigurationKey;

		public string TriggerConfiguration => TriggerConfigurationKey;

		public string TriggerMode => TriggerModeKey;

		public string TriggerSource => TriggerSourceKey;

		public string TriggerType => TriggerTypeKey;

		public string Voltage => VoltageKey;

		public string WaveformDataType => WaveformDataTypeKey;

		public string WaveformFileType => WaveformFileTypeKey;

		/// <summary>
		/// Reads the function name stored under the Function key. Only a missing key yields a C#
		/// null token and defers to the base implementation. An explicit JSON null is still a
		/// token, so it does not reach the base. For a string value such as "Sine", the result is
		/// the text without quotes. For a nested object or array, it is that token's JSON text.
		/// </summary>
		public override string GetFunction(JContainer container)
		{
			JToken jToken = container[Function];
			if (jToken == null)
			{
				return base.GetFunction(container);
			}
			return jToken.ToString();
		}
	}
}
