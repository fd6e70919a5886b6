using Newtonsoft.Json.Linq;
using System;

namespace NationalInstruments.InstrumentFramework.Fgen
{
	public sealed class ConfigurationLexicon : BaseConfigurationLexicon
	{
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

		public string Amplitude => "Amplitude";

		public string AnalogFilterEnabled => "Analog Filter Enabled";

		public string ArbEngineMode => "Arb Engine Mode";

		public string ArbitraryWaveformConfiguration => "Arbitrary Waveform Configuration";

		public string ByteOrder => "Byte Order";

		public string DigitalFilterEnabled => "Digital Filter Enabled";

		public string DiscreteAmplitude => "Discrete Amplitude";

		public string DurationList => "Duration List";

		public string EventsConfiguration => "Events Configuration";

		public string DutyCycle => "Duty Cycle";

		public string FgenOutputMode => "Fgen Output Mode";

		public string Filename => "Filename";

		public string FilenamePath => "Filename Path";

		public string Frequency => "Frequency";

		public string FrequencyList => "Frequency List";

		public string Function => "Function";

		public string FunctionConfiguration => "Function Configuration";

		public string Gain => "Gain";

		public override string InstrumentCategory => "Function Generation";

		public string LoadImpedance => "Load Impedance";

		public string LoadImpedanceMode => "Load Impedance Mode";

		public string Offset => "Offset";

		public string OperatingMode => "Operating Mode";

		public string OtherChannelAlias => "Other Channel Alias";

		public string OutputEnabled => "Output Enabled";

		public string OutputImpedance => "Output Impedance";

		public string Phase => "Phase";

		public string RepeatCount => "Repeat Count";

		public string SampleRate => "Sample Rate";

		public string SweepScale => "Sweep Scale";

		public string SweepDuration => "Sweep Duration";

		public string SweepStartFrequency => "Sweep Start Frequency";

		public string SweepSteps => "Sweep Steps";

		public string SweepStopFrequency => "Sweep Stop Frequency";

		public string TerminalConfiguration => "Terminal Configuration";

		public string TriggerConfiguration => "Trigger Configuration";

		public string TriggerMode => "Trigger Mode";

		public string TriggerSource => "Trigger Source";

		public string TriggerType => "Trigger Type";

		public string Voltage => "Voltage";

		public string WaveformDataType => "Waveform Data Type";

		public string WaveformFileType => "Waveform File Type";

		public override string GetFunction(JContainer container)
		{
			JToken jToken = ((JToken)container)[(object)Function];
			if ((object)jToken == null)
			{
				return base.GetFunction(container);
			}
			return ((object)jToken).ToString();
		}
	}
}
