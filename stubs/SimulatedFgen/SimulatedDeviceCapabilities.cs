// Stand-in for an NI-FGEN device and its driver: a simulated device, written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Fgen;
using IDeviceCapabilities = NationalInstruments.InstrumentFramework.Fgen.IDeviceCapabilities;

namespace SimulatedFgen
{
    /// <summary>
    /// What the simulated model can do. Ranges follow from the arguments: the output stage drives
    /// OpenCircuitFullScale volts peak-to-peak through the output impedance into the load.
    /// </summary>
    internal sealed class SimulatedDeviceCapabilities : IDeviceCapabilities
    {
        /// <summary>
        /// These limits are fixed figures of this simulation and are the same for any source passed
        /// in, whereas a real NI-FGEN device reports the limits of its own model.
        /// </summary>
        internal const double MaximumSampleRateValue = 100e6;
        internal const double OpenCircuitFullScale = 12.0;              // V peak-to-peak into an open load
        internal const double FullAmplitudeBandwidth = MaximumSampleRateValue / 10; // above it the output stage halves the swing
        internal const double MinimumPulseWidth = 2 / MaximumSampleRateValue;      // square wave high or low time, s
        internal const double MinimumUserDefinedSamples = 16;
        internal const double MaximumUserDefinedSamples = 65536;
        internal const double OutputImpedance = 50.0;
        internal const double OpenLoadImpedance = 1e6;

        private static readonly string[] TriggerSources = { "PFI0", "PFI1", "PXI_Trig0", "PXI_Trig1" };
        private static readonly string[] ExportTerminals = { "PXI_Trig0", "PXI_Trig1", "PXI_Trig2", "PXI_Trig3" };

        private readonly string[] _sources;
        private readonly bool _channelBasedSessions;
        private readonly SimulatedArbitraryWaveformCapabilities _arbitrary = new SimulatedArbitraryWaveformCapabilities();
        private readonly SimulatedFrequencyListCapabilities _frequencyList = new SimulatedFrequencyListCapabilities();

        public SimulatedDeviceCapabilities(string[] sources, bool channelBasedSessions)
        {
            _sources = sources;
            _channelBasedSessions = channelBasedSessions;
        }

        public IEnumerable<string> Sources => _sources;

        /// <summary>Peak-to-peak full scale at the load: the open-circuit swing through the divider the output and load impedances make.</summary>
        internal static double FullScale(TerminalConfiguration terminalConfiguration, double loadImpedance, double outputImpedance)
        {
            double divider = double.IsPositiveInfinity(loadImpedance) || loadImpedance + outputImpedance <= 0
                ? 1.0
                : Math.Max(0.0, loadImpedance) / (loadImpedance + outputImpedance);
            double terminals = terminalConfiguration == TerminalConfiguration.Differential ? 2.0 : 1.0;
            return OpenCircuitFullScale * divider * terminals;
        }

        internal static IAttributeValueConstraints Symmetric(double limit)
            => new AttributeValueConstraints(new Range<double>(-Math.Max(0.0, limit), Math.Max(0.0, limit)));

        internal static IAttributeValueConstraints Between(double minimum, double maximum)
            => new AttributeValueConstraints(new Range<double>(minimum, maximum));

        public IRange FrequencyRangeForFunction(Function function, SourceIdentificationInformation sourceIdInfo)
        {
            switch (function)
            {
                case Function.DCVoltage: return new Range<double>(0, 0);
                case Function.Sine:
                case Function.Noise: return new Range<double>(0, MaximumSampleRateValue * 0.4);
                case Function.Square: return new Range<double>(0, MaximumSampleRateValue / 4);
                case Function.UserDefined: return new Range<double>(0, MaximumSampleRateValue / MinimumUserDefinedSamples);
                default: return new Range<double>(0, MaximumSampleRateValue / 20); // Triangle, Sawtooth, InvertedSawtooth
            }
        }

        public IEnumerable<string> SourcesForFunction(Function function) => _sources;

        public IAttributeValueConstraints AmplitudeConstraints(SourceIdentificationInformation sourceIdInfo, Function function, TerminalConfiguration terminalConfiguration,
            double loadImpedance, double outputImpedance, double frequency, double offset)
        {
            if (function == Function.DCVoltage)
                return Between(0, 0);
            double fullScale = FullScale(terminalConfiguration, loadImpedance, outputImpedance);
            if (frequency > FullAmplitudeBandwidth)
                fullScale /= 2;
            return Between(0, Math.Max(0.0, fullScale - 2 * Math.Abs(offset)));
        }

        public IAttributeValueConstraints OffsetConstraints(SourceIdentificationInformation sourceIdInfo, Function function, TerminalConfiguration terminalConfiguration,
            double amplitude, double loadImpedance, double outputImpedance)
        {
            double halfScale = FullScale(terminalConfiguration, loadImpedance, outputImpedance) / 2;
            return Symmetric(function == Function.DCVoltage ? halfScale : halfScale - amplitude / 2);
        }

        public IAttributeValueConstraints DutyCycleConstraints(SourceIdentificationInformation sourceIdInfo, Function function, double frequency)
        {
            double minimum = Math.Min(50.0, Math.Max(0.1, 100 * frequency * MinimumPulseWidth));
            return Between(minimum, 100 - minimum);
        }

        public IEnumerable<Function> SupportedFunctionsForSource(SourceIdentificationInformation sourceIdInfo) => Enum.GetValues(typeof(Function)).Cast<Function>();

        public IAttributeValueConstraints OutputBufferConstraints(SourceIdentificationInformation sourceIdInfo, Function function)
            => function == Function.UserDefined ? Between(MinimumUserDefinedSamples, MaximumUserDefinedSamples) : Between(0, 0);

        public IEnumerable<double> SupportedOutputImpedances(SourceIdentificationInformation sourceIdInfo) => new[] { OutputImpedance };

        public IEnumerable<LoadImpedanceMode> SupportedLoadImpedanceModes(SourceIdentificationInformation sourceIdInfo)
            => new[] { LoadImpedanceMode.SameAsOutput, LoadImpedanceMode.Open, LoadImpedanceMode.Custom };

        public IDictionary<LoadImpedanceMode, double> ValueForLoadImpedanceMode(SourceIdentificationInformation sourceIdInfo)
            => new Dictionary<LoadImpedanceMode, double> { [LoadImpedanceMode.SameAsOutput] = OutputImpedance, [LoadImpedanceMode.Open] = OpenLoadImpedance };

        public IEnumerable<TerminalConfiguration> SupportedTerminalConfigurations(SourceIdentificationInformation sourceIdInfo) => new[] { TerminalConfiguration.SingleEnded };

        public IEnumerable<Event> SupportedBackplaneEvents(SourceIdentificationInformation sourceIdInfo) => Enum.GetValues(typeof(Event)).Cast<Event>();

        public IEnumerable<string> SupportedEventExportDestinationTerminals(SourceIdentificationInformation sourceIdInfo) => ExportTerminals;

        public IEnumerable<string> SupportedTriggerSources(SourceIdentificationInformation sourceIdInfo) => TriggerSources;

        public bool SupportsChannelBasedSessions(SourceIdentificationInformation sourceIdInfo) => _channelBasedSessions;

        public bool SupportsAnalogFilter(SourceIdentificationInformation sourceIdInfo) => true;

        public bool SupportsDigitalFilter(SourceIdentificationInformation sourceIdInfo) => true;

        public double MaximumSampleRate(SourceIdentificationInformation sourceIdInfo) => MaximumSampleRateValue;

        public IFrequencyListModeCapabilities FrequencyListModeCapabilities(SourceIdentificationInformation sourceIdInfo) => _frequencyList;

        public IArbitraryWaveformModeCapabilities ArbitraryWaveformModeCapabilities(SourceIdentificationInformation sourceIdInfo) => _arbitrary;

        public int GetNumberOfChannelsFromStaticCapabilities(SourceIdentificationInformation sourceIdInfo)
            => _sources.Count(source => source.GetDeviceNameFromChannelSource() == sourceIdInfo.Source.GetDeviceNameFromChannelSource());
    }

    /// <summary>
    /// Arbitrary waveforms: samples in [-1, 1] are output as gain * sample + offset, within half the full scale.
    /// </summary>
    internal sealed class SimulatedArbitraryWaveformCapabilities : IArbitraryWaveformModeCapabilities
    {
        internal const double MinimumSampleRate = 1e3;

        public IAttributeValueConstraints GainConstraints(TerminalConfiguration terminalConfiguration, double loadImpedance, double outputImpedance, double offset)
            => SimulatedDeviceCapabilities.Symmetric(SimulatedDeviceCapabilities.FullScale(terminalConfiguration, loadImpedance, outputImpedance) / 2 - Math.Abs(offset));

        public IAttributeValueConstraints OffsetConstraints(TerminalConfiguration terminalConfiguration, double gain, double loadImpedance, double outputImpedance)
            => SimulatedDeviceCapabilities.Symmetric(SimulatedDeviceCapabilities.FullScale(terminalConfiguration, loadImpedance, outputImpedance) / 2 - Math.Abs(gain));

        /// <summary>The digital (interpolating) filter runs at twice the sample rate, so it halves the highest rate.</summary>
        public IAttributeValueConstraints SampleRateConstraints(bool digitalFilterEnabled)
            => SimulatedDeviceCapabilities.Between(MinimumSampleRate,
                digitalFilterEnabled ? SimulatedDeviceCapabilities.MaximumSampleRateValue / 2 : SimulatedDeviceCapabilities.MaximumSampleRateValue);
    }

    /// <summary>
    /// Frequency lists (sweep and list mode): up to 1000 steps, each at least 100 sample periods long.
    /// </summary>
    internal sealed class SimulatedFrequencyListCapabilities : IFrequencyListModeCapabilities
    {
        internal const double MaximumListLength = 1000;
        internal const double MaximumStepDuration = 20.0;

        public IAttributeValueConstraints ListLengthConstraints() => SimulatedDeviceCapabilities.Between(1, MaximumListLength);

        public IAttributeValueConstraints StepDurationConstraints()
            => SimulatedDeviceCapabilities.Between(100 / SimulatedDeviceCapabilities.MaximumSampleRateValue, MaximumStepDuration);
    }
}
