using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// What an NI-FGEN device and its sources can do.
	/// </summary>
	public interface IDeviceCapabilities : NationalInstruments.InstrumentFramework.IDeviceCapabilities
	{
		/// <summary>
		/// Gets the frequency range of a function on the source.
		/// </summary>
		IRange FrequencyRangeForFunction(Function function, SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets the sources that can generate a function.
		/// </summary>
		IEnumerable<string> SourcesForFunction(Function function);

		/// <summary>
		/// Gets the amplitude constraints of a function, in volts peak-to-peak.
		/// </summary>
		IAttributeValueConstraints AmplitudeConstraints(SourceIdentificationInformation sourceIdInfo, Function function, TerminalConfiguration terminalConfiguration,
			double loadImpedance, double outputImpedance, double frequency, double offset);

		/// <summary>
		/// Gets the offset constraints of a function, in volts.
		/// </summary>
		IAttributeValueConstraints OffsetConstraints(SourceIdentificationInformation sourceIdInfo, Function function, TerminalConfiguration terminalConfiguration,
			double amplitude, double loadImpedance, double outputImpedance);

		/// <summary>
		/// Gets the duty cycle constraints of a function at a frequency, in percent.
		/// </summary>
		IAttributeValueConstraints DutyCycleConstraints(SourceIdentificationInformation sourceIdInfo, Function function, double frequency);

		/// <summary>
		/// Gets the functions the source can generate.
		/// </summary>
		IEnumerable<Function> SupportedFunctionsForSource(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets the constraints on the number of samples of a function's waveform.
		/// </summary>
		IAttributeValueConstraints OutputBufferConstraints(SourceIdentificationInformation sourceIdInfo, Function function);

		/// <summary>
		/// Gets the output impedances of the source, in ohms.
		/// </summary>
		IEnumerable<double> SupportedOutputImpedances(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets the load impedance modes of the source.
		/// </summary>
		IEnumerable<LoadImpedanceMode> SupportedLoadImpedanceModes(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets the load impedance, in ohms, that each load impedance mode stands for.
		/// </summary>
		IDictionary<LoadImpedanceMode, double> ValueForLoadImpedanceMode(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets the terminal configurations of the source.
		/// </summary>
		IEnumerable<TerminalConfiguration> SupportedTerminalConfigurations(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets the hardware events the source can export.
		/// </summary>
		IEnumerable<Event> SupportedBackplaneEvents(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets the terminals events can be exported to.
		/// </summary>
		IEnumerable<string> SupportedEventExportDestinationTerminals(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets the digital edge trigger sources of the source.
		/// </summary>
		IEnumerable<string> SupportedTriggerSources(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets whether the source has an analog filter.
		/// </summary>
		bool SupportsAnalogFilter(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets whether the source has a digital filter.
		/// </summary>
		bool SupportsDigitalFilter(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets the maximum sample rate of the source, in samples per second.
		/// </summary>
		double MaximumSampleRate(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets the frequency list (sweep and list mode) capabilities of the source, or null if it has none.
		/// </summary>
		IFrequencyListModeCapabilities FrequencyListModeCapabilities(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets the arbitrary waveform capabilities of the source, or null if it has none.
		/// </summary>
		IArbitraryWaveformModeCapabilities ArbitraryWaveformModeCapabilities(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets the number of channels of the source's device.
		/// </summary>
		int GetNumberOfChannelsFromStaticCapabilities(SourceIdentificationInformation sourceIdInfo);
	}
}
