// Stand-in for an NI-FGEN device and its driver: a simulated device, written from the plug-in's calls.
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Fgen;
using NationalInstruments.InstrumentFramework.TestStandIntegration;
using IDriverOperations = NationalInstruments.InstrumentFramework.Fgen.IDriverOperations;

namespace SimulatedFgen
{
    /// <summary>
    /// What one source of the simulated device holds: its session, its configuration and whether it runs.
    /// </summary>
    public sealed class SourceState
    {
        internal SourceState(string source)
        {
            Source = source;
        }

        public string Source { get; }
        public bool HasSession { get; internal set; }
        public bool IsRunning { get; internal set; }
        public bool TriggerReceived { get; internal set; }
        public OperationMode OperationMode { get; internal set; } = OperationMode.Normal;
        public StandardWaveformParameters StandardWaveform { get; internal set; } = new StandardWaveformParameters
        {
            Function = Function.Sine, Amplitude = 1.0, Frequency = 1e6, DutyCycle = 50.0, SupportsOffset = true,
            FileToLoad = string.Empty, SamplesFromFile = new double[0]
        };
        public FrequencyListParameters FrequencyList { get; internal set; } = new FrequencyListParameters { FrequencyValues = new double[0], DurationValues = new double[0] };
        public ArbitraryWaveformParameters ArbitraryWaveform { get; internal set; } = new ArbitraryWaveformParameters
        {
            Gain = 1.0, SampleRate = 1e6, SamplesFromFile = new double[0], FilePath = string.Empty
        };
        public TriggerMode TriggerMode { get; internal set; } = TriggerMode.Continuous;
        public TriggerType TriggerType { get; internal set; } = TriggerType.Immediate;
        public string TriggerSource { get; internal set; } = "PFI0";
        public long RepeatCount { get; internal set; } = 1;
        public bool OutputEnabled { get; internal set; }
        public double OutputImpedance { get; internal set; } = 50.0;
        public double LoadImpedance { get; internal set; } = 50.0;
        public bool AnalogFilterEnabled { get; internal set; }
        public bool DigitalFilterEnabled { get; internal set; }
        public TerminalConfiguration TerminalConfiguration { get; internal set; } = TerminalConfiguration.SingleEnded;

        /// <summary>As an FGEN reports it: off or stopped is not generating; a software or digital edge start trigger that has not come is waiting.</summary>
        public GenerationStatus GenerationStatus
            => !IsRunning || !OutputEnabled ? GenerationStatus.NotGenerating
                : TriggerType != TriggerType.Immediate && !TriggerReceived ? GenerationStatus.WaitingForTrigger
                : GenerationStatus.Generating;
    }

    /// <summary>
    /// The simulated NI-FGEN driver: sessions per source (or one per device), every configuration remembered, every query answered from it.
    /// </summary>
    public sealed class SimulatedDriverOperations : IDriverOperations, ITestStandDriverOperations
    {
        private readonly Dictionary<string, SourceState> _states;
        private readonly List<List<string>> _sessions = new List<List<string>>(); // the sources of each open session
        private readonly bool _channelBasedSessions;

        public SimulatedDriverOperations(IEnumerable<string> sources, bool channelBasedSessions)
        {
            _states = sources.ToDictionary(source => source, source => new SourceState(source));
            _channelBasedSessions = channelBasedSessions;
        }

        public SourceState GetState(string source) => _states[source];

        public IEnumerable<string> Sources => _states.Keys;

        public ITestStandDriverOperations TestStandDriverOperations => this;

        public IEnumerable<ActiveSessionInformation> CollectActiveSessionInformation()
            => _sessions.Select(session => new ActiveSessionInformation(
                session.Select(source => source.GetDeviceNameFromChannelSource()).Distinct(),
                session.Select(source => source.GetChannelNameFromChannelSource()))).ToList();

        public void CreateSessionForSource(SourceIdentificationInformation sourceIdInfo, SessionType preferredSessionType)
        {
            if (SessionOf(sourceIdInfo.Source) != null)
                return;
            var device = sourceIdInfo.Source.GetDeviceNameFromChannelSource();
            var session = _channelBasedSessions && preferredSessionType != SessionType.DeviceBased
                ? new List<string> { sourceIdInfo.Source }
                : _states.Keys.Where(source => source.GetDeviceNameFromChannelSource() == device && SessionOf(source) == null).ToList();
            _sessions.Add(session);
            foreach (var source in session)
                _states[source].HasSession = true;
        }

        public void CloseSession(SourceIdentificationInformation sourceIdInfo)
        {
            var session = SessionOf(sourceIdInfo.Source);
            if (session == null)
                return;
            _sessions.Remove(session);
            foreach (var source in session)
            {
                _states[source].HasSession = false;
                _states[source].IsRunning = false;
            }
        }

        public bool HasActiveSessions(IEnumerable<string> sources) => sources.Any(source => SessionOf(source) != null);

        public bool ShouldStartAfterMonitorModeChange(IEnumerable<string> sources)
            => sources.Any(source => _states.TryGetValue(source, out var state) && state.HasSession && state.IsRunning);

        /// <summary>
        /// No hardware is touched: starting generation only marks each source that has a session as
        /// running and clears any received trigger, whereas the driver starts output on the device.
        /// </summary>
        public void Initiate()
        {
            foreach (var state in _states.Values.Where(state => state.HasSession))
            {
                state.IsRunning = true;
                state.TriggerReceived = false;
            }
        }

        public void Abort()
        {
            foreach (var state in _states.Values)
                state.IsRunning = false;
        }

        /// <summary>
        /// Configured values are stored exactly as given, with no range check or coercion, whereas
        /// NI-FGEN checks values against the device and reports an error for ones it cannot accept.
        /// </summary>
        public void ConfigureStandardFunctionMode(SourceIdentificationInformation sourceIdInfo, StandardWaveformParameters standardWaveformParameters)
        {
            var state = State(sourceIdInfo);
            state.StandardWaveform = Copy(standardWaveformParameters);
            state.OperationMode = OperationMode.Normal;
        }

        public StandardWaveformParameters QueryStandardFunctionMode(SourceIdentificationInformation sourceIdInfo, bool supportsUserDefinedWaveform)
            => Copy(State(sourceIdInfo).StandardWaveform);

        /// <summary>The driver has one frequency list mode: sweeps and lists both read back as List.</summary>
        public void ConfigureFrequencyListMode(SourceIdentificationInformation sourceIdInfo, StandardWaveformParameters standardWaveformParameters, FrequencyListParameters frequencyListParameters)
        {
            var state = State(sourceIdInfo);
            state.StandardWaveform = Copy(standardWaveformParameters);
            state.FrequencyList = new FrequencyListParameters
            {
                FrequencyValues = frequencyListParameters.FrequencyValues?.ToArray(),
                DurationValues = frequencyListParameters.DurationValues?.ToArray()
            };
            state.OperationMode = OperationMode.List;
        }

        public void ConfigureArbitraryWaveformMode(SourceIdentificationInformation sourceIdInfo, ArbitraryWaveformParameters arbitraryWaveformParameters)
        {
            var state = State(sourceIdInfo);
            state.ArbitraryWaveform = Copy(arbitraryWaveformParameters);
            state.OperationMode = OperationMode.Arbitrary;
        }

        public ArbitraryWaveformParameters QueryArbitraryWaveformMode(SourceIdentificationInformation sourceIdInfo) => Copy(State(sourceIdInfo).ArbitraryWaveform);

        public void UpdateImmediateAttributes(SourceIdentificationInformation sourceIdInfo, StandardWaveformParameters standardWaveformParameters, double frequency)
        {
            var parameters = Copy(standardWaveformParameters);
            parameters.Frequency = frequency;
            State(sourceIdInfo).StandardWaveform = parameters;
        }

        public void UpdateImmediateAttributes(SourceIdentificationInformation sourceIdInfo, ArbitraryWaveformParameters arbitraryWaveformParameters)
            => State(sourceIdInfo).ArbitraryWaveform = Copy(arbitraryWaveformParameters);

        public void ResetOffset(SourceIdentificationInformation sourceIdInfo, FGenOutputMode fgenOutputMode, OperationMode operationMode)
        {
            var state = State(sourceIdInfo);
            if (fgenOutputMode == FGenOutputMode.ArbitraryWaveform)
                state.ArbitraryWaveform.Offset = 0.0;
            else
                state.StandardWaveform.Offset = 0.0;
        }

        public OperationMode QueryOperationMode(SourceIdentificationInformation sourceIdInfo) => State(sourceIdInfo).OperationMode;

        public bool QueryChannelEnabled(SourceIdentificationInformation sourceIdInfo) => State(sourceIdInfo).HasSession;

        public void ConfigureTriggers(SourceIdentificationInformation sourceIdInfo, TriggerMode triggerMode, TriggerType triggerType, string triggerSource)
        {
            var state = State(sourceIdInfo);
            state.TriggerMode = triggerMode;
            state.TriggerType = triggerType;
            state.TriggerSource = triggerSource;
        }

        public void QueryTriggers(SourceIdentificationInformation sourceIdInfo, out TriggerMode triggerMode, out TriggerType triggerType, out string triggerSource)
        {
            var state = State(sourceIdInfo);
            triggerMode = state.TriggerMode;
            triggerType = state.TriggerType;
            triggerSource = state.TriggerSource;
        }

        public void ConfigureRepeatCount(SourceIdentificationInformation sourceIdInfo, long repeatCount) => State(sourceIdInfo).RepeatCount = repeatCount;

        public long QueryRepeatCount(SourceIdentificationInformation sourceIdInfo) => State(sourceIdInfo).RepeatCount;

        /// <summary>Triggers every running source of the session: one channel, or both when they share the device session.</summary>
        public void SendSoftwareTrigger(SourceIdentificationInformation sourceIdInfo)
        {
            foreach (var source in SessionOf(sourceIdInfo.Source) ?? new List<string>())
            {
                var state = _states[source];
                if (state.IsRunning && state.TriggerType == TriggerType.Software)
                    state.TriggerReceived = true;
            }
        }

        public void ConfigureOutputEnabled(SourceIdentificationInformation sourceIdInfo, bool outputEnabled) => State(sourceIdInfo).OutputEnabled = outputEnabled;

        public bool QueryOutputEnabled(SourceIdentificationInformation sourceIdInfo) => State(sourceIdInfo).OutputEnabled;

        public void ConfigureOutputImpedance(SourceIdentificationInformation sourceIdInfo, double outputImpedance) => State(sourceIdInfo).OutputImpedance = outputImpedance;

        public double QueryOutputImpedance(SourceIdentificationInformation sourceIdInfo) => State(sourceIdInfo).OutputImpedance;

        public void ConfigureLoadImpedance(SourceIdentificationInformation sourceIdInfo, double loadImpedance) => State(sourceIdInfo).LoadImpedance = loadImpedance;

        public double QueryLoadImpedance(SourceIdentificationInformation sourceIdInfo) => State(sourceIdInfo).LoadImpedance;

        public void ConfigureAnalogFilterEnabled(SourceIdentificationInformation sourceIdInfo, bool analogFilterEnabled) => State(sourceIdInfo).AnalogFilterEnabled = analogFilterEnabled;

        public bool QueryAnalogFilterEnabled(SourceIdentificationInformation sourceIdInfo) => State(sourceIdInfo).AnalogFilterEnabled;

        public void ConfigureDigitalFilterEnabled(SourceIdentificationInformation sourceIdInfo, bool digitalFilterEnabled) => State(sourceIdInfo).DigitalFilterEnabled = digitalFilterEnabled;

        public bool QueryDigitalFilterEnabled(SourceIdentificationInformation sourceIdInfo) => State(sourceIdInfo).DigitalFilterEnabled;

        public void ConfigureTerminalConfiguration(SourceIdentificationInformation sourceIdInfo, TerminalConfiguration terminalConfiguration)
            => State(sourceIdInfo).TerminalConfiguration = terminalConfiguration;

        public TerminalConfiguration QueryTerminalConfiguration(SourceIdentificationInformation sourceIdInfo) => State(sourceIdInfo).TerminalConfiguration;

        public GenerationStatus QueryGenerationStatus(SourceIdentificationInformation sourceIdInfo) => State(sourceIdInfo).GenerationStatus;

        public bool QueryGenerationCompleted(SourceIdentificationInformation sourceIdInfo) => State(sourceIdInfo).GenerationStatus == GenerationStatus.NotGenerating;

        public ArbEngineMode QueryArbEngineMode(SourceIdentificationInformation sourceIdInfo) => _channelBasedSessions ? ArbEngineMode.Independent : ArbEngineMode.Dual;

        private SourceState State(SourceIdentificationInformation sourceIdInfo) => _states[sourceIdInfo.Source];

        private List<string> SessionOf(string source) => _sessions.FirstOrDefault(session => session.Contains(source));

        private static StandardWaveformParameters Copy(StandardWaveformParameters parameters) => new StandardWaveformParameters
        {
            Function = parameters.Function,
            Amplitude = parameters.Amplitude,
            Offset = parameters.Offset,
            Frequency = parameters.Frequency,
            SupportsOffset = parameters.SupportsOffset,
            Phase = parameters.Phase,
            DutyCycle = parameters.DutyCycle,
            OutputBufferSize = parameters.OutputBufferSize,
            FileToLoad = parameters.FileToLoad,
            SamplesFromFile = parameters.SamplesFromFile?.ToArray(),
            SupportsVariableLengthUserDefinedWaveform = parameters.SupportsVariableLengthUserDefinedWaveform,
            IsExternalWaveform = parameters.IsExternalWaveform
        };

        private static ArbitraryWaveformParameters Copy(ArbitraryWaveformParameters parameters) => new ArbitraryWaveformParameters
        {
            Gain = parameters.Gain,
            Offset = parameters.Offset,
            SampleRate = parameters.SampleRate,
            SamplesFromFile = parameters.SamplesFromFile?.ToArray(),
            ByteOrder = parameters.ByteOrder,
            WaveformDataType = parameters.WaveformDataType,
            WaveformFileType = parameters.WaveformFileType,
            FilePath = parameters.FilePath,
            IsExternalWaveform = parameters.IsExternalWaveform
        };
    }
}
