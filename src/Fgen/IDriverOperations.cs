using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Fgen
{
	/// <summary>
	/// The operations the Waveform Generator plug-in performs on an NI-FGEN driver.
	/// </summary>
	public interface IDriverOperations : NationalInstruments.InstrumentFramework.IDriverOperations
	{
		/// <summary>
		/// Opens a session for the source, or reuses the one that is open.
		/// </summary>
		void CreateSessionForSource(SourceIdentificationInformation sourceIdInfo, SessionType preferredSessionType);

		/// <summary>
		/// Closes the session of the source.
		/// </summary>
		void CloseSession(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Gets whether any of the sources has an open session.
		/// </summary>
		bool HasActiveSessions(IEnumerable<string> sources);

		/// <summary>
		/// Gets whether the instrument should start after leaving monitor mode, from the sessions of the sources.
		/// </summary>
		bool ShouldStartAfterMonitorModeChange(IEnumerable<string> sources);

		/// <summary>
		/// Configures a standard waveform at a single frequency.
		/// </summary>
		void ConfigureStandardFunctionMode(SourceIdentificationInformation sourceIdInfo, StandardWaveformParameters standardWaveformParameters);

		/// <summary>
		/// Reads the standard waveform configured on the source.
		/// </summary>
		StandardWaveformParameters QueryStandardFunctionMode(SourceIdentificationInformation sourceIdInfo, bool supportsUserDefinedWaveform);

		/// <summary>
		/// Configures a standard waveform stepped through a list of frequencies and durations.
		/// </summary>
		void ConfigureFrequencyListMode(SourceIdentificationInformation sourceIdInfo, StandardWaveformParameters standardWaveformParameters, FrequencyListParameters frequencyListParameters);

		/// <summary>
		/// Configures an arbitrary waveform.
		/// </summary>
		void ConfigureArbitraryWaveformMode(SourceIdentificationInformation sourceIdInfo, ArbitraryWaveformParameters arbitraryWaveformParameters);

		/// <summary>
		/// Reads the arbitrary waveform configured on the source.
		/// </summary>
		ArbitraryWaveformParameters QueryArbitraryWaveformMode(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Updates, while generating, the standard waveform attributes that can change without restarting.
		/// </summary>
		void UpdateImmediateAttributes(SourceIdentificationInformation sourceIdInfo, StandardWaveformParameters standardWaveformParameters, double frequency);

		/// <summary>
		/// Updates, while generating, the arbitrary waveform attributes that can change without restarting.
		/// </summary>
		void UpdateImmediateAttributes(SourceIdentificationInformation sourceIdInfo, ArbitraryWaveformParameters arbitraryWaveformParameters);

		/// <summary>
		/// Resets the offset of the source before it is configured for the output and operation mode.
		/// </summary>
		void ResetOffset(SourceIdentificationInformation sourceIdInfo, FGenOutputMode fgenOutputMode, OperationMode operationMode);

		/// <summary>
		/// Reads the operation mode configured on the source.
		/// </summary>
		OperationMode QueryOperationMode(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Reads whether the source's channel is enabled.
		/// </summary>
		bool QueryChannelEnabled(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Configures the start trigger.
		/// </summary>
		void ConfigureTriggers(SourceIdentificationInformation sourceIdInfo, TriggerMode triggerMode, TriggerType triggerType, string triggerSource);

		/// <summary>
		/// Reads the start trigger configured on the source.
		/// </summary>
		void QueryTriggers(SourceIdentificationInformation sourceIdInfo, out TriggerMode triggerMode, out TriggerType triggerType, out string triggerSource);

		/// <summary>
		/// Configures how many times an arbitrary waveform repeats.
		/// </summary>
		void ConfigureRepeatCount(SourceIdentificationInformation sourceIdInfo, long repeatCount);

		/// <summary>
		/// Reads how many times an arbitrary waveform repeats.
		/// </summary>
		long QueryRepeatCount(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Sends a software trigger.
		/// </summary>
		void SendSoftwareTrigger(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Turns the output on or off.
		/// </summary>
		void ConfigureOutputEnabled(SourceIdentificationInformation sourceIdInfo, bool outputEnabled);

		/// <summary>
		/// Reads whether the output is on.
		/// </summary>
		bool QueryOutputEnabled(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Configures the output impedance, in ohms.
		/// </summary>
		void ConfigureOutputImpedance(SourceIdentificationInformation sourceIdInfo, double outputImpedance);

		double QueryOutputImpedance(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Configures the load impedance, in ohms.
		/// </summary>
		void ConfigureLoadImpedance(SourceIdentificationInformation sourceIdInfo, double loadImpedance);

		double QueryLoadImpedance(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Turns the analog filter on or off.
		/// </summary>
		void ConfigureAnalogFilterEnabled(SourceIdentificationInformation sourceIdInfo, bool analogFilterEnabled);

		bool QueryAnalogFilterEnabled(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Turns the digital filter on or off.
		/// </summary>
		void ConfigureDigitalFilterEnabled(SourceIdentificationInformation sourceIdInfo, bool digitalFilterEnabled);

		bool QueryDigitalFilterEnabled(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Configures the terminal configuration.
		/// </summary>
		void ConfigureTerminalConfiguration(SourceIdentificationInformation sourceIdInfo, TerminalConfiguration terminalConfiguration);

		TerminalConfiguration QueryTerminalConfiguration(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Reads the generation status of the source.
		/// </summary>
		GenerationStatus QueryGenerationStatus(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Reads whether generation on the source has completed.
		/// </summary>
		bool QueryGenerationCompleted(SourceIdentificationInformation sourceIdInfo);

		/// <summary>
		/// Reads whether the source's arbitrary waveform engine is independent or shared.
		/// </summary>
		ArbEngineMode QueryArbEngineMode(SourceIdentificationInformation sourceIdInfo);
	}
}
