/*
 * Drives the instrument plug-in the way a host does, against a simulated device. Load builds the
 * device and instrument and imports a document, then each test inspects both sides: the memento's
 * channels through Ch and Arb, and the driver's per-source state through Dev. Those helpers read
 * _instrument and _device, so Load, or a direct Create, has to come first. StartInstrument pushes
 * the memento to the device, and Poll copies status and configuration back into it, so asserts on
 * memento status follow a Poll. Waveform files are written into a temporary directory for each
 * test instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NationalInstruments.InstrumentFramework.Fgen.Internal;
using NationalInstruments.InstrumentFramework.Fgen.Resources;
using SimulatedFgen;
using Xunit;
using FrameworkStrings = NationalInstruments.InstrumentFramework.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Fgen.Tests
{
    // The host's flow as example/Program.cs plays it: InstrumentFactory on the simulated device, import, run, poll, stop.
    // Arbitrary-waveform mode throughout: standard-waveform Configure/Query reach the WPF function icons (WaveformTests covers them).
    public sealed class InstrumentTests : IDisposable
    {
        /// <summary>
        /// This directory is deleted in Dispose, along with every waveform file a test wrote.
        /// </summary>
        private readonly string _directory = Directory.CreateTempSubdirectory("fgen-instrument-tests-").FullName;
        /// <summary>
        /// Set by Load, or directly by tests that skip the import. Dev reads whichever device is
        /// stored here at the time.
        /// </summary>
        private SimulatedFgenDevice _device;
        private IInstrument _instrument;

        public void Dispose() => Directory.Delete(_directory, true);

        /// <summary>
        /// The cast holds because the factory produces an InstrumentMemento, as the first test
        /// asserts.
        /// </summary>
        private InstrumentMemento Memento => (InstrumentMemento)_instrument.Memento;

        /// <summary>
        /// Channel order follows the device sources, so index 0 is "Dev1/0" and index 1 is
        /// "Dev1/1".
        /// </summary>
        private Channel Ch(int index) => (Channel)_instrument.Memento.Channels.ElementAt(index);

        /// <summary>
        /// Only valid while the channel's active configuration is arbitrary-waveform; in any other
        /// mode the cast throws.
        /// </summary>
        private ArbitraryWaveformConfiguration Arb(int index) => (ArbitraryWaveformConfiguration)Ch(index).ActiveConfiguration;

        /// <summary>
        /// Source names are "Dev1/" plus the channel index, matching the sources the first test
        /// lists.
        /// </summary>
        private SourceState Dev(int index) => _device.Driver.GetState($"Dev1/{index}");

        /// <summary>
        /// Constructs the plug-in as a host does, from the simulated device's manager and driver
        /// factory.
        /// </summary>
        private static IInstrument Create(SimulatedFgenDevice device)
            => new InstrumentFactory().CreateInstrument(new InstrumentConstructorParameters(device.DeviceManager, device.DriverFactory));

        /// <summary>Writes a CSV file, one row per line, columns split by the culture's list separator as FileParsingHelper reads them.</summary>
        private string Csv(string name, params double[][] rows)
        {
            var path = Path.Combine(_directory, name);
            // Joining with the current culture's list separator makes the parser split the columns
            // the same way, whatever separator the culture uses.
            File.WriteAllText(path, string.Join(Environment.NewLine, rows.Select(row => string.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator, row))));
            return path;
        }

        /// <summary>
        /// Five one-column rows: 0, 0.5, 1, -0.5, -1. Every call rewrites the same wave.csv, so
        /// channels that both use Wave() share one file.
        /// </summary>
        private string Wave() => Csv("wave.csv", new[] { 0.0 }, new[] { 0.5 }, new[] { 1.0 }, new[] { -0.5 }, new[] { -1.0 });

        /// <summary>A channel of the document: output on, the waveform file, and any more arbitrary-waveform and channel settings.</summary>
        private static string Channel(string file, string arbitrary = "", string channel = "")
            => $"{{'Output Enabled': true, 'Arbitrary Waveform Configuration': {{'Filename Path': '{file}'{arbitrary}}}{channel}}}";

        /// <summary>Creates the instrument on a new simulated device and imports an arbitrary-waveform document of the two channels.</summary>
        private IInstrument Load(string channel0, string channel1, bool channelBasedSessions = true)
        {
            // With channelBasedSessions false, the device has one session per device; the
            // dual-engine tests depend on that.
            _device = new SimulatedFgenDevice(channelBasedSessions);
            _instrument = Create(_device);
            // Doubled braces are literal braces in the interpolated string, and the document uses
            // single quotes.
            _instrument.ImportConfiguration($"{{'Fgen Output Mode': 'ArbitraryWaveform', 'Channels': [{channel0}, {channel1}]}}");
            return _instrument;
        }

        private IInstrument LoadWave() => Load(Channel(Wave()), Channel(Wave()));

        /// <summary>
        /// Monitor mode is set before debug status. The monitor test runs this inside an update
        /// action, while the other tests call it directly.
        /// </summary>
        private void SetDebugState(IInstrumentMemento memento, MonitorMode monitorMode, DebugStatus debugStatus)
        {
            memento.MonitorMode.CurrentValue = monitorMode;
            memento.DebugStatus.CurrentValue = debugStatus;
        }

        [Fact]
        public void HostLoadsThePlugInWithOneChannelPerDeviceSource()
        {
            // No import here: the memento comes from the device alone.
            var instrument = Create(new SimulatedFgenDevice());

            Assert.IsType<InstrumentMemento>(instrument.Memento);
            Assert.All(instrument.Memento.Channels, channel => Assert.IsType<Channel>(channel));
            Assert.Equal(new[] { "Dev1/0", "Dev1/1" }, instrument.Memento.Channels.Select(channel => channel.Source.CurrentValue));
            Assert.IsType<TestStandIntegrationOperations>(instrument.TestStandIntegrationOperations);
        }

        [Fact]
        public void CsvWaveformRunGivesTheDeviceSamplesGainOffsetAndSampleRate()
        {
            // Gain, offset and sample rate sit inside the arbitrary configuration of channel 0;
            // channel 1 keeps its defaults.
            Load(Channel(Wave(), ", 'Gain': 2.0, 'Offset': 0.25, 'Sample Rate': 2000000.0"), Channel(Wave())).StartInstrument();

            var arbitrary = Dev(0).ArbitraryWaveform;
            Assert.Equal(OperationMode.Arbitrary, Dev(0).OperationMode);
            // The device receives the file's values unchanged, and the gain of 2.0 arrives as a
            // separate setting.
            Assert.Equal(new[] { 0.0, 0.5, 1.0, -0.5, -1.0 }, arbitrary.SamplesFromFile);
            Assert.Equal((2.0, 0.25, 2e6), (arbitrary.Gain, arbitrary.Offset, arbitrary.SampleRate));
            Assert.True(Dev(0).OutputEnabled);
            Assert.True(Dev(0).IsRunning);
        }

        // Binary file of little-endian shorts, scaled by 2^15 (WaveformPreviewHelper.GenerateWaveformFromBytes).
        [Fact]
        public void BinaryShortLittleEndianFileGivesTheDeviceScaledSamples()
        {
            var path = Path.Combine(_directory, "wave.bin");
            // The expected samples follow the 2^15 scaling: 16384 gives 0.5, -32768 gives -1.0,
            // and 8192 gives 0.25.
            File.WriteAllBytes(path, new short[] { 16384, -32768, 8192 }.SelectMany(BitConverter.GetBytes).ToArray());
            // The binary file goes on the second channel, so its results appear on Dev(1).
            Load(Channel(Wave()), Channel(path, ", 'Waveform File Type': 'Binary', 'Waveform Data Type': 'Short', 'Byte Order': 'LittleEndian'")).StartInstrument();

            Assert.Equal(new[] { 0.5, -1.0, 0.25 }, Dev(1).ArbitraryWaveform.SamplesFromFile);
            Assert.Equal((WaveformFileType.Binary, WaveformDataType.Short, ByteOrder.LittleEndian),
                (Dev(1).ArbitraryWaveform.WaveformFileType, Dev(1).ArbitraryWaveform.WaveformDataType, Dev(1).ArbitraryWaveform.ByteOrder));
        }

        // One shared engine. Both sources get the file's two columns interleaved (column 0 at even indices, as
        // GetSamplesForWaveformPreview splits them) and the first channel's file and sample rate; gain stays per channel.
        [Fact]
        public void DualEngineGivesBothSourcesTheInterleavedColumnsAndTheFirstChannelsSampleRate()
        {
            // Three rows of two columns, read row by row, interleave to 0, 1, 0.5, -1, 1, 0.25.
            var file = Csv("dual.csv", new[] { 0.0, 1.0 }, new[] { 0.5, -1.0 }, new[] { 1.0, 0.25 });
            // The second channel's own file and sample rate do not reach the device, as the
            // asserts below show.
            Load(Channel(file, ", 'Sample Rate': 2000000.0"), Channel(Wave(), ", 'Gain': 0.5, 'Sample Rate': 1000000.0"), channelBasedSessions: false).StartInstrument();

            Assert.Equal(new[] { ArbEngineMode.Dual, ArbEngineMode.Dual }, new[] { Ch(0), Ch(1) }.Select(channel => channel.ArbEngineMode.CurrentValue));
            var interleaved = new[] { 0.0, 1.0, 0.5, -1.0, 1.0, 0.25 };
            Assert.Equal(interleaved, Dev(0).ArbitraryWaveform.SamplesFromFile);
            Assert.Equal(interleaved, Dev(1).ArbitraryWaveform.SamplesFromFile);
            // Dev(1) is given the first channel's file path, not the wave.csv its channel names.
            Assert.Equal(file, Dev(1).ArbitraryWaveform.FilePath);
            Assert.Equal(2e6, Dev(1).ArbitraryWaveform.SampleRate);
            Assert.Equal((1.0, 0.5), (Dev(0).ArbitraryWaveform.Gain, Dev(1).ArbitraryWaveform.Gain));
            // The second channel's OtherChannelAlias names the first channel, which ties the pair
            // together.
            Assert.Equal(Ch(0).Alias.CurrentValue, Ch(1).OtherChannelAlias.CurrentValue);
        }

        [Fact]
        public void TriggersReachTheDeviceAndASoftwareTriggerStartsTheWaitingChannel()
        {
            // The trigger settings sit at channel level, outside the arbitrary configuration.
            Load(Channel(Wave(), channel: ", 'Trigger Configuration': {'Trigger Mode': 'Stepped', 'Trigger Type': 'Software', 'Trigger Source': 'PFI1', 'Repeat Count': 3}"),
                Channel(Wave())).StartInstrument();
            // Poll copies the device's generation status into the memento; until a software
            // trigger arrives, the source waits.
            _instrument.Poll();

            Assert.Equal((TriggerMode.Stepped, TriggerType.Software, "PFI1", 3L), (Dev(0).TriggerMode, Dev(0).TriggerType, Dev(0).TriggerSource, Dev(0).RepeatCount));
            Assert.Equal(GenerationStatus.WaitingForTrigger, Ch(0).GenerationStatus.CurrentValue);

            // CreateUpdateAction(true) stands for pressing the button. The device changes status
            // at once, but the memento only catches up on the next Poll.
            _instrument.UpdateHardwareWithAction(Ch(0).TriggerConfiguration.SendSoftwareTrigger.CreateUpdateAction(true));
            Assert.Equal(GenerationStatus.Generating, Dev(0).GenerationStatus);
            _instrument.Poll();
            Assert.Equal(GenerationStatus.Generating, Ch(0).GenerationStatus.CurrentValue);
        }

        // TriggerConfiguration.UpdateSendSoftwareTrigger: after a trigger the button goes in Burst (one burst per run) and stays in Stepped.
        [Theory]
        [InlineData("Burst", false)]
        [InlineData("Stepped", true)]
        public void SoftwareTriggerStaysAvailableOnlyWhereAnotherTriggerCanStep(string mode, bool availableAfterTrigger)
        {
            Load(Channel(Wave(), channel: $", 'Trigger Configuration': {{'Trigger Mode': '{mode}', 'Trigger Type': 'Software'}}"), Channel(Wave())).StartInstrument();
            var sendSoftwareTrigger = Ch(0).TriggerConfiguration.SendSoftwareTrigger;
            Assert.True(sendSoftwareTrigger.Available);

            _instrument.UpdateHardwareWithAction(sendSoftwareTrigger.CreateUpdateAction(true));

            Assert.Equal(availableAfterTrigger, sendSoftwareTrigger.Available);
            // The value returns to false after the trigger, so the button behaves as a momentary
            // press.
            Assert.False(sendSoftwareTrigger.CurrentValue);
            _instrument.StopInstrument();
            // Stopping removes the button in both trigger modes.
            Assert.False(sendSoftwareTrigger.Available);
        }

        // InstrumentOperations.Start/UpdateImmediateAttributes with a dual engine: only the first channel offers the trigger,
        // and its trigger starts both sources of the shared session.
        [Fact]
        public void DualEngineSoftwareTriggerIsTheFirstChannelsAndStartsBothSources()
        {
            var trigger = ", 'Trigger Configuration': {'Trigger Mode': 'Stepped', 'Trigger Type': 'Software'}";
            var file = Csv("dual.csv", new[] { 0.0, 1.0 }, new[] { 0.5, -1.0 });
            // Both channels ask for a software trigger, yet only channel 0 offers the button.
            Load(Channel(file, channel: trigger), Channel(file, channel: trigger), channelBasedSessions: false).StartInstrument();
            Assert.Equal((true, false), (Ch(0).TriggerConfiguration.SendSoftwareTrigger.Available, Ch(1).TriggerConfiguration.SendSoftwareTrigger.Available));

            _instrument.UpdateHardwareWithAction(Ch(0).TriggerConfiguration.SendSoftwareTrigger.CreateUpdateAction(true));
            // The Poll is needed before the memento shows the new status of both sources.
            _instrument.Poll();

            Assert.Equal(new[] { GenerationStatus.Generating, GenerationStatus.Generating }, new[] { Ch(0), Ch(1) }.Select(channel => channel.GenerationStatus.CurrentValue));
        }

        [Fact]
        public void OutputImpedanceCustomLoadAndFiltersReachTheDevice()
        {
            // These settings apply only to channel 0; channel 1 keeps its defaults.
            Load(Channel(Wave(), channel: ", 'Output Impedance': 50.0, 'Load Impedance Mode': 'Custom', 'Load Impedance': 600.0, 'Analog Filter Enabled': true, 'Digital Filter Enabled': true"),
                Channel(Wave())).StartInstrument();

            Assert.Equal((50.0, 600.0, true, true), (Dev(0).OutputImpedance, Dev(0).LoadImpedance, Dev(0).AnalogFilterEnabled, Dev(0).DigitalFilterEnabled));
            // Channel 1's default load equals its output impedance of 50, and both filters stay
            // off.
            Assert.Equal((50.0, false, false), (Dev(1).LoadImpedance, Dev(1).AnalogFilterEnabled, Dev(1).DigitalFilterEnabled));
        }

        // Channel.LoadImpedance for the non-custom modes comes from the device; the gain is held to the swing that load allows
        // (12 V open circuit through 50 ohm: +-3 V into 50 ohm, nearly +-6 V open).
        [Theory]
        [InlineData("SameAsOutput", 50.0, 3.0)]
        [InlineData("Open", 1e6, 5.0)]
        public void LoadImpedanceModeSetsTheLoadAndHoldsTheGainToItsRange(string mode, double load, double gain)
        {
            // The requested gain is 5.0. Into 50 ohm it is held to 3.0, and with an open load it
            // passes unchanged.
            Load(Channel(Wave(), ", 'Gain': 5.0", $", 'Load Impedance Mode': '{mode}'"), Channel(Wave())).StartInstrument();

            Assert.Equal(load, Dev(0).LoadImpedance);
            // Compared to 9 decimal places, because a held gain is a computed value.
            Assert.Equal(gain, Dev(0).ArbitraryWaveform.Gain, 9);
        }

        [Fact]
        public void RunAndStopSetRunStopContentAndGenerationStatus()
        {
            LoadWave();
            // Before any run, the button offers Run.
            Assert.Equal(RunStopContent.Run, Memento.RunStopContent.CurrentValue);

            _instrument.StartInstrument();
            // The generation status needs a Poll before it shows in the memento.
            _instrument.Poll();
            Assert.True(_instrument.IsRunning);
            Assert.Equal(RunStopContent.Stop, Memento.RunStopContent.CurrentValue);
            Assert.Equal(GenerationStatus.Generating, Ch(1).GenerationStatus.CurrentValue);
            Assert.True(Dev(1).IsRunning);

            _instrument.StopInstrument();
            Assert.False(_instrument.IsRunning);
            Assert.Equal(RunStopContent.Run, Memento.RunStopContent.CurrentValue);
            Assert.Equal(GenerationStatus.NotGenerating, Ch(1).GenerationStatus.CurrentValue);
            Assert.False(Dev(1).IsRunning);
        }

        // Instrument.StopAllOutputs, which leaves a device that is monitored actively alone.
        [Theory]
        [InlineData(MonitorMode.Passive, false)]
        [InlineData(MonitorMode.Active, true)]
        public void StopAllOutputsTurnsTheOutputsOffUnlessMonitoringIsActive(MonitorMode monitorMode, bool outputsStayOn)
        {
            LoadWave().StartInstrument();
            // Set after the start, so starting the run does not depend on the monitor mode.
            Memento.MonitorMode.CurrentValue = monitorMode;

            _instrument.StopAllOutputs();

            Assert.Equal((outputsStayOn, outputsStayOn), (Dev(0).OutputEnabled, Dev(1).OutputEnabled));
            // The memento's output flag follows the device's in both cases.
            Assert.Equal(outputsStayOn, Ch(0).OutputEnabled.CurrentValue);
        }

        // QueryConfiguration reads the configuration back from the device.
        [Fact]
        public void PollRestoresTheAttributesFromTheDevice()
        {
            Load(Channel(Wave(), ", 'Gain': 2.0, 'Sample Rate': 2000000.0", ", 'Trigger Configuration': {'Trigger Mode': 'Burst', 'Repeat Count': 3}"), Channel(Wave())).StartInstrument();
            // These edits change only the memento; the device keeps the values it received at
            // start.
            Arb(0).Gain.CurrentValue = 1.5;
            Arb(0).SampleRate.CurrentValue = 5e6;
            Ch(0).TriggerConfiguration.Mode.CurrentValue = TriggerMode.Continuous;
            ((TriggerConfiguration)Ch(0).TriggerConfiguration).RepeatCount.CurrentValue = 7;
            Ch(0).OutputEnabled.CurrentValue = false;
            Ch(0).LoadImpedanceMode.CurrentValue = LoadImpedanceMode.Open;

            // Poll overwrites the memento with the device's values, so all six edits are lost.
            _instrument.Poll();

            Assert.Equal((2.0, 2e6), (Arb(0).Gain.CurrentValue, Arb(0).SampleRate.CurrentValue));
            Assert.Equal((TriggerMode.Burst, 3L), (Ch(0).TriggerConfiguration.Mode.CurrentValue, ((TriggerConfiguration)Ch(0).TriggerConfiguration).RepeatCount.CurrentValue));
            Assert.True(Ch(0).OutputEnabled.CurrentValue);
            Assert.Equal(LoadImpedanceMode.SameAsOutput, Ch(0).LoadImpedanceMode.CurrentValue);
        }

        // Monitor mode. A second panel on the device a program runs, switched to monitoring, shows that program's configuration.
        [Fact]
        public void MonitorModeShowsWhatTheProgramOnTheDeviceConfigured()
        {
            Load(Channel(Wave(), ", 'Gain': 2.0, 'Sample Rate': 2000000.0"), Channel(Wave())).StartInstrument();
            // A second instrument on the same device, with nothing imported, so it begins in
            // standard-waveform mode.
            var monitor = Create(_device);
            var memento = (InstrumentMemento)monitor.Memento;
            Assert.Equal(FGenOutputMode.StandardWaveform, memento.FGenOutputMode.CurrentValue);

            // Enabled together with Monitoring puts this panel in monitoring, and the Poll after
            // it pulls the running device's configuration into the memento.
            monitor.UpdateHardwareWithAction(new UpdateAction(() => SetDebugState(memento, MonitorMode.Enabled, DebugStatus.Monitoring), UpdateBehavior.Internal));
            monitor.Poll();

            var channel = (Channel)memento.Channels.First();
            var arbitrary = (ArbitraryWaveformConfiguration)channel.ActiveConfiguration;
            Assert.Equal(FGenOutputMode.ArbitraryWaveform, memento.FGenOutputMode.CurrentValue);
            Assert.Equal((2.0, 2e6), (arbitrary.Gain.CurrentValue, arbitrary.SampleRate.CurrentValue));
            // The path field holds the ExternalWaveformConfiguration text, not the file the first
            // panel loaded.
            Assert.Equal(Strings.ExternalWaveformConfiguration, arbitrary.WaveformFilePath.CurrentValue);
            Assert.Equal(OperationMode.Normal, arbitrary.OperationMode.CurrentValue);
            Assert.Equal(GenerationStatus.Generating, channel.GenerationStatus.CurrentValue);
        }

        [Fact]
        public void ExportedConfigurationImportsIntoANewInstrumentUnchanged()
        {
            var binary = Path.Combine(_directory, "wave.bin");
            // Two shorts, 16384 and -16384, which read back as 0.5 and -0.5.
            File.WriteAllBytes(binary, new short[] { 16384, -16384 }.SelectMany(BitConverter.GetBytes).ToArray());
            Load(Channel(Wave(), ", 'Gain': 2.0, 'Offset': 0.25, 'Sample Rate': 2000000.0",
                    ", 'Load Impedance Mode': 'Custom', 'Load Impedance': 600.0, 'Analog Filter Enabled': true, 'Trigger Configuration': {'Trigger Mode': 'Burst', 'Trigger Type': 'Software', 'Repeat Count': 3}"),
                Channel(binary, ", 'Waveform Data Type': 'Short', 'Byte Order': 'LittleEndian'")).StartInstrument();
            var exported = _instrument.ExportConfiguration();
            // The first device is kept so its samples can be compared once _device points to the
            // new one.
            var firstDevice = _device;

            // After this reassignment, Dev reads the new device.
            _device = new SimulatedFgenDevice();
            var restored = Create(_device);
            restored.ImportConfiguration(exported);

            // The round trip must give back exactly the same exported text.
            Assert.Equal(exported, restored.ExportConfiguration());
            restored.StartInstrument();
            // Equal samples show that the restored binary file settings read the file the same
            // way.
            Assert.Equal(firstDevice.Driver.GetState("Dev1/1").ArbitraryWaveform.SamplesFromFile, Dev(1).ArbitraryWaveform.SamplesFromFile);
            Assert.Equal((600.0, TriggerMode.Burst), (Dev(0).LoadImpedance, Dev(0).TriggerMode));
        }

        // A session per channel where the device has channel-based sessions, else one per device.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TestStandSessionsArePerChannelOrPerDevice(bool channelBasedSessions)
        {
            var file = Csv("dual.csv", new[] { 0.0, 1.0 }, new[] { 0.5, -1.0 });
            Load(Channel(file), Channel(file), channelBasedSessions).StartInstrument();

            // true means the host allows the export, so no message is needed.
            var sessions = _instrument.TestStandIntegrationOperations.CollectTestStandSessionExportInformation(true, null).ToList();

            // With channel-based sessions there is one session per source, named by index.
            // Otherwise there is one session holding both sources, with an empty channel name.
            var expected = channelBasedSessions
                ? new[] { (new[] { "Dev1/0" }, "0"), (new[] { "Dev1/1" }, "1") }
                : new[] { (new[] { "Dev1/0", "Dev1/1" }, string.Empty) };
            Assert.Equal(expected, sessions.Select(session => (session.Sources.ToArray(), session.ChannelName)));
            Assert.All(sessions, session => Assert.Equal((true, "NI-FGEN", "Dev1"), (session.CanExport, session.DriverName, session.Devices.Single().Name)));
        }

        // The output mode, then each channel's attributes.
        [Fact]
        public void TestStandAttributesListTheOutputModeThenEachChannel()
        {
            var file = Wave();
            Load(Channel(file, ", 'Gain': 2.0"), Channel(file)).StartInstrument();

            var attributes = _instrument.TestStandIntegrationOperations.CollectAttributesForTestStandExport().ToList();

            Assert.Equal((Strings.OutputMode, Strings.ArbitraryWaveform), (attributes[0].Name, attributes[0].Value));
            // One Name attribute per channel, in source order.
            Assert.Equal(new[] { "Dev1/0", "Dev1/1" }, attributes.Where(attribute => attribute.Name == FrameworkStrings.Name).Select(attribute => attribute.Source));
            Assert.Contains(attributes, attribute => (attribute.Name, attribute.Value, attribute.Source) == (FrameworkStrings.FileName, file, "Dev1/1"));
            // StartsWith leaves open how the gain of 2.0 is formatted.
            Assert.Contains(attributes, attribute => attribute.Name == Strings.Gain && attribute.Source == "Dev1/0" && attribute.Value.StartsWith("2"));
            // 50 ohm is the default output impedance, shown with its unit.
            Assert.Contains(attributes, attribute => (attribute.Name, attribute.Value, attribute.Source) == (Strings.OutputImpedance, "50 Ω", "Dev1/0"));
        }

        // TestStandIntegrationOperations.CanExportSessionToTestStand: the host's refusal, debug control, list and idle channels.
        [Theory]
        [InlineData("host")]
        [InlineData("control")]
        [InlineData("list")]
        [InlineData("idle")]
        public void TestStandExportIsRefusedWithItsReason(string reason)
        {
            LoadWave();
            string message = null;
            // Per-channel reasons refuse only the channel that was changed, Dev1/1. The host and
            // debug-control reasons refuse both sources.
            var refusedSources = new[] { "Dev1/1" };
            switch (reason)
            {
                case "host":
                    message = "Not now.";
                    refusedSources = new[] { "Dev1/0", "Dev1/1" };
                    break;
                case "control":
                    SetDebugState(Memento, MonitorMode.Enabled, DebugStatus.Controlling);
                    refusedSources = new[] { "Dev1/0", "Dev1/1" };
                    break;
                case "list":
                    // List operation is set on the standard-waveform configuration, so the output
                    // mode changes first.
                    Memento.FGenOutputMode.CurrentValue = FGenOutputMode.StandardWaveform;
                    Ch(1).ActiveConfiguration.OperationMode.CurrentValue = OperationMode.List;
                    break;
                case "idle":
                    // Arb still works here because the instrument stays in arbitrary-waveform
                    // mode.
                    Arb(1).OperationMode.CurrentValue = OperationMode.Idle;
                    break;
            }

            // The host grants permission in every case except "host", where it refuses with its
            // message.
            var sessions = _instrument.TestStandIntegrationOperations.CollectTestStandSessionExportInformation(reason != "host", message).ToList();

            var expectedMessage = reason == "host" ? message
                : reason == "control" ? FrameworkStrings.TestStandExportErrorForDebugControlMode
                : reason == "list" ? Strings.TestStandExportErrorForListMode
                : Strings.TestStandExportErrorForIdleChannels;
            // Single works because each session on this device holds one source.
            Assert.Equal(refusedSources, sessions.Where(session => !session.CanExport).Select(session => session.Sources.Single()));
            Assert.All(sessions.Where(session => !session.CanExport), session => Assert.Equal(expectedMessage, session.ErrorMessage));
        }

        // InstrumentOperations.DebugControlSupported, reached when a debugged program controls the device and the panel runs.
        // A program leaves one channel in arbitrary-waveform generation and one in a standard waveform (standard output mode).
        [Theory]
        [InlineData(OperationMode.Arbitrary, OperationMode.Normal, true)]
        [InlineData(OperationMode.Arbitrary, OperationMode.List, true)]
        [InlineData(OperationMode.Sequence, OperationMode.Sequence, false)]
        public void DebugControlRefusesMixedAndUnsupportedModes(OperationMode first, OperationMode second, bool composite)
        {
            // No import: the device starts from its default state, and the operation modes are set
            // directly.
            _device = new SimulatedFgenDevice();
            _instrument = Create(_device);
            // Controlling is the debug state under which StartInstrument checks whether debug
            // control supports these modes.
            SetDebugState(_instrument.Memento, MonitorMode.Enabled, DebugStatus.Controlling);
            Ch(0).ActiveConfiguration.OperationMode.CurrentValue = first;
            Ch(1).ActiveConfiguration.OperationMode.CurrentValue = second;

            var exception = Assert.Throws<InstrumentFrameworkException>(() => _instrument.StartInstrument());

            Assert.Equal(composite ? Strings.DebugControlModeNotSupportedForCompositeSessionsExceptionMessage : Strings.DebugControlModeNotSupportedExceptionMessage,
                exception.Message);
            // The refusal comes before any session is opened on either source.
            Assert.False(Dev(0).HasSession || Dev(1).HasSession);
        }

        [Theory]
        [InlineData(MonitorMode.Passive, true)]
        [InlineData(MonitorMode.Active, false)]
        public void DataCaptureCollectsTheConfigurationUnlessMonitoringIsActive(MonitorMode monitorMode, bool collected)
        {
            LoadWave();
            Memento.MonitorMode.CurrentValue = monitorMode;
            var dataItems = new List<IDataItem>();

            _instrument.CollectDataForDataCapture(dataItems);

            // Passive monitoring collects one item, the exported configuration text; active
            // monitoring collects nothing.
            Assert.Equal(collected ? new[] { _instrument.ExportConfiguration() } : new string[0], dataItems.Select(item => item.Value));
        }

        // ArbitraryWaveformConfiguration.ParseWaveformFile: a file that is not there stops the run with the plug-in's message.
        [Fact]
        public void MissingWaveformFileRefusesTheRunWithTheFileMessage()
        {
            // The import accepts the missing path; the error only comes when the run starts.
            Load(Channel(Wave()), Channel(Path.Combine(_directory, "missing.csv")));

            var exception = Assert.Throws<InvalidWaveformFileException>(() => _instrument.StartInstrument());

            // The message is built from the file name, not the full path, followed by the
            // NonExistentFile text.
            Assert.Equal(string.Format(Strings.LoadWaveformErrorDescription, "missing.csv") + Strings.NonExistentFile, exception.Message);
            Assert.Equal(FileErrorType.InvalidPath, exception.FileErrorType);
            // The channel's path attribute is also marked invalid.
            Assert.False(Arb(1).WaveformFilePath.IsPathValid);
            Assert.False(_instrument.IsRunning);
        }

        // InstrumentMemento.UpdateIsInstrumentConfigurationCompleteAttribute -> Instrument.OnInstrumentConfigurationIncomplete:
        // in arbitrary-waveform mode a channel without a file lets the run start, and the first poll stops it.
        [Fact]
        public void ChannelWithoutAWaveformFileStopsTheInstrumentOnPoll()
        {
            // The second channel has output on but names no waveform file.
            Load(Channel(Wave()), "{'Output Enabled': true}").StartInstrument();
            Assert.True(_instrument.IsRunning);

            // The Poll finds the configuration incomplete and stops the run.
            _instrument.Poll();

            Assert.False(Memento.IsInstrumentConfigurationComplete.CurrentValue);
            Assert.False(_instrument.IsRunning);
            // After the stop, the button offers Run again.
            Assert.Equal(RunStopContent.Run, Memento.RunStopContent.CurrentValue);
            Assert.False(Dev(0).IsRunning);
        }
    }
}
