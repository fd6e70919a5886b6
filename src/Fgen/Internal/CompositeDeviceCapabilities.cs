/*
 * Presents the capabilities of the FGen devices known to the device manager as a single
 * IDeviceCapabilities. Each query that takes a source looks up the capabilities of the device
 * serving that source and forwards the call with its arguments unchanged. SourcesForFunction takes
 * no source, so it merges the answers of the Fgen devices the manager visits instead. Callers can
 * therefore ask about any source without knowing which device owns it.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
	internal sealed class CompositeDeviceCapabilities : BaseCompositeDeviceCapabilities<IDeviceCapabilities>, IDeviceCapabilities
	{		
		public CompositeDeviceCapabilities(IDeviceManager deviceManager) : base(deviceManager)
		{
		}

		/// <summary>
		/// The same pattern repeats in every per-source method: find the device capabilities for
		/// sourceIdInfo, then return that device's answer as is.
		/// </summary>
		public IRange FrequencyRangeForFunction(Function function, SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).FrequencyRangeForFunction(function, sourceIdInfo);
		}

		/// <summary>
		/// Union drops duplicates and keeps first-seen order. For example, device A returning
		/// {"0","1"} and device B returning {"1","2"} gives {"0","1","2"}. If no Fgen device is
		/// visited, the result is an empty list.
		/// </summary>
		public IEnumerable<string> SourcesForFunction(Function function)
		{
			var sources = new List<string>();
			DeviceManager.ForEach(di =>
			{
				// Every device visited for DeviceType.Fgen must expose capabilities that implement
				// this FGen IDeviceCapabilities, or the cast throws InvalidCastException.
				var deviceCapabilities = (IDeviceCapabilities)di.DeviceCapabilities;
				sources = sources.Union(deviceCapabilities.SourcesForFunction(function)).ToList();
			}, DeviceType.Fgen);
			return sources;
		}

		public IAttributeValueConstraints AmplitudeConstraints(SourceIdentificationInformation sourceIdInfo, Function function, TerminalConfiguration terminalConfiguration,
			double loadImpedance, double outputImpedance, double frequency, double offset)
		{
			// Amplitude limits depend on the function, terminal configuration, impedances,
			// frequency and offset, all passed through in the same order.
			return DeviceCapabilitiesForSource(sourceIdInfo).AmplitudeConstraints(sourceIdInfo, function, terminalConfiguration, loadImpedance, outputImpedance, frequency, offset);
		}

		public IEnumerable<double> SupportedOutputImpedances(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).SupportedOutputImpedances(sourceIdInfo);
		}

		public IEnumerable<Event> SupportedBackplaneEvents(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).SupportedBackplaneEvents(sourceIdInfo);
		}

		public IEnumerable<string> SupportedEventExportDestinationTerminals(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).SupportedEventExportDestinationTerminals(sourceIdInfo);
		}

		public IEnumerable<string> SupportedTriggerSources(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).SupportedTriggerSources(sourceIdInfo);
		}

		public IAttributeValueConstraints OffsetConstraints(SourceIdentificationInformation sourceIdInfo, Function function, TerminalConfiguration terminalConfiguration,
			double amplitude, double loadImpedance, double outputImpedance)
		{
			// Offset limits depend on the amplitude, the mirror image of AmplitudeConstraints
			// depending on offset.
			return DeviceCapabilitiesForSource(sourceIdInfo).OffsetConstraints(sourceIdInfo, function, terminalConfiguration, amplitude, loadImpedance, outputImpedance);
		}

		public IAttributeValueConstraints DutyCycleConstraints(SourceIdentificationInformation sourceIdInfo, Function function, double frequency)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).DutyCycleConstraints(sourceIdInfo, function, frequency);
		}

		public IEnumerable<Function> SupportedFunctionsForSource(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).SupportedFunctionsForSource(sourceIdInfo);
		}

		public IAttributeValueConstraints OutputBufferConstraints(SourceIdentificationInformation sourceIdInfo, Function function)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).OutputBufferConstraints(sourceIdInfo, function);
		}

		public IDictionary<LoadImpedanceMode, double> ValueForLoadImpedanceMode(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).ValueForLoadImpedanceMode(sourceIdInfo);
		}

		public IEnumerable<TerminalConfiguration> SupportedTerminalConfigurations(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).SupportedTerminalConfigurations(sourceIdInfo);
		}

		public bool SupportsChannelBasedSessions(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).SupportsChannelBasedSessions(sourceIdInfo);
		}

		public IEnumerable<LoadImpedanceMode> SupportedLoadImpedanceModes(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).SupportedLoadImpedanceModes(sourceIdInfo);
		}

		public bool SupportsAnalogFilter(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).SupportsAnalogFilter(sourceIdInfo);
		}

		public bool SupportsDigitalFilter(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).SupportsDigitalFilter(sourceIdInfo);
		}

		public double MaximumSampleRate(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).MaximumSampleRate(sourceIdInfo);
		}

		public IFrequencyListModeCapabilities FrequencyListModeCapabilities(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).FrequencyListModeCapabilities(sourceIdInfo);
		}

		public IArbitraryWaveformModeCapabilities ArbitraryWaveformModeCapabilities(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).ArbitraryWaveformModeCapabilities(sourceIdInfo);
		}

		public int GetNumberOfChannelsFromStaticCapabilities(SourceIdentificationInformation sourceIdInfo)
		{
			return DeviceCapabilitiesForSource(sourceIdInfo).GetNumberOfChannelsFromStaticCapabilities(sourceIdInfo);
		}

		/// <summary>
		/// The result is cast to the FGen interface, so the device found for the source must be an
		/// FGen device.
		/// </summary>
		private IDeviceCapabilities DeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdInfo)
		{
			return (IDeviceCapabilities)DeviceManager.GetDeviceCapabilitiesForSource(sourceIdInfo);
		}
	}
}
