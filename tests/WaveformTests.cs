/*
 * Drives the function generator's operation mode strategies against a SimulatedFgenDevice and
 * checks what reaches the simulated driver's state for one source. It also checks the waveform
 * previews, which are computed from the configuration alone or from a channel. xUnit constructs
 * the class once per test, so every test gets a fresh device, configuration and temporary
 * directory. Dispose deletes that directory together with the CSV files written into it. Most
 * tests set the shared StandardWaveformConfiguration, run a strategy's Configure with the source,
 * driver and capabilities, and then read the result back through State.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.InstrumentFramework.Fgen.Internal;
using SimulatedFgen;
using Xunit;
using ScaleKind = NationalInstruments.InstrumentFramework.Axis.ScaleKind;

namespace NationalInstruments.InstrumentFramework.Fgen.Tests
{
    /// <summary>Standard, user-defined, sweep and list waveforms, and the waveform preview.</summary>
    public sealed class WaveformTests : IDisposable
    {
        /// <summary>
        /// Preview length requested from the standard previews. Quarter positions such as Points /
        /// 4 = 250 locate the sine and triangle peaks and the square's duty-cycle edge.
        /// </summary>
        private const int Points = 1000;
        /// <summary>
        /// Channel-based sessions give each channel its own engine. The arbitrary preview test
        /// contrasts this with a device built with false, which shares one engine.
        /// </summary>
        private readonly SimulatedFgenDevice _device = new SimulatedFgenDevice(channelBasedSessions: true);
        /// <summary>
        /// The source name must match the one State passes to GetState, or the assertions would
        /// read a different source's state.
        /// </summary>
        private readonly SourceIdentificationInformation _source = new SourceIdentificationInformation("Dev1/0");
        private readonly StandardWaveformConfiguration _configuration = new StandardWaveformConfiguration();
        private readonly string _directory = Directory.CreateTempSubdirectory("fgen-waveform-tests").FullName;

        public void Dispose() => Directory.Delete(_directory, true);

        /// <summary>
        /// GetState is called on every access, so reading State after Configure shows what the
        /// strategy sent.
        /// </summary>
        private SourceState State => _device.Driver.GetState("Dev1/0");

        /// <summary>
        /// Writes all five properties on every call, so default arguments overwrite anything a
        /// previous call left. Tests that compare two functions change only Function in between.
        /// </summary>
        private void SetFunction(Function function, double amplitude = 2.0, double offset = 0.0, double phase = 0.0, double dutyCycle = 50.0)
        {
            _configuration.Function.CurrentValue = function;
            _configuration.Amplitude.CurrentValue = amplitude;
            _configuration.Offset.CurrentValue = offset;
            _configuration.Phase.CurrentValue = phase;
            _configuration.DutyCycle.CurrentValue = dutyCycle;
        }

        /// <summary>
        /// Uses a new strategy each time. Only Frequency is set on it; everything else comes from
        /// the shared configuration.
        /// </summary>
        private void ConfigureNormal(double frequency)
        {
            var normal = new NormalOperationModeStrategy();
            normal.Frequency.CurrentValue = frequency;
            normal.Configure(_source, _device.Driver, _device.Capabilities, _configuration);
        }

        // Enters at NormalOperationModeStrategy.Configure: StandardWaveformConfiguration.Configure stops at the WPF function icons here.
        [Fact]
        public void SquareWaveReachesTheDevice()
        {
            SetFunction(Function.Square, amplitude: 2.0, offset: 0.5, phase: 90.0, dutyCycle: 25.0);

            ConfigureNormal(1e6);

            var sent = State.StandardWaveform;
            Assert.Equal(OperationMode.Normal, State.OperationMode);
            // Comparing tuples checks all six fields at once. The frequency comes from the
            // strategy, and the other five come from the configuration.
            Assert.Equal((Function.Square, 2.0, 0.5, 1e6, 90.0, 25.0), (sent.Function, sent.Amplitude, sent.Offset, sent.Frequency, sent.Phase, sent.DutyCycle));
        }

        // Enters at NormalOperationModeStrategy.Configure (WPF-bound above it).
        [Theory]
        [InlineData(Function.Sine, 100e6, 5.0, 40e6, 5.0)]     // sine up to 0.4 x sample rate; duty cycle untouched
        [InlineData(Function.Square, 100e6, 5.0, 25e6, 50.0)]  // square up to sample rate / 4; at 25 MHz only 50 % fits
        [InlineData(Function.Square, 10e6, 5.0, 10e6, 20.0)]   // 2 sample minimum pulse width at 10 MHz: 20..80 %
        public void FrequencyAndDutyCycleAreHeldToTheDeviceRange(Function function, double frequency, double dutyCycle, double sentFrequency, double sentDutyCycle)
        {
            // Only the function and duty cycle vary, so amplitude stays 2.0 and offset and phase
            // stay 0.
            SetFunction(function, dutyCycle: dutyCycle);

            ConfigureNormal(frequency);

            Assert.Equal(sentFrequency, State.StandardWaveform.Frequency, 6);
            Assert.Equal(sentDutyCycle, State.StandardWaveform.DutyCycle, 6);
        }

        // The file is read as StandardWaveformConfiguration.UpdateAttributes reads it (FileParsingHelper with the device's
        // output buffer range), then enters at NormalOperationModeStrategy.Configure (Configure itself is WPF-bound here).
        [Fact]
        public void UserDefinedSamplesFromCsvReachTheDevice()
        {
            // Builds 32 samples of one sine cycle, rounded to four decimals so the text written
            // out can parse back to exactly these doubles.
            var samples = Enumerable.Range(0, 32).Select(i => Math.Round(Math.Sin(2 * Math.PI * i / 32), 4)).ToArray();
            var path = Path.Combine(_directory, "wave.csv");
            // The first line is a header. The assertion at the end expects the parser to skip it
            // and return only the 32 numbers.
            File.WriteAllLines(path, new[] { "Samples" }.Concat(samples.Select(s => s.ToString(System.Globalization.CultureInfo.CurrentCulture))));
            // Uses the device's sample-count limits for user-defined waveforms, the same range the
            // parser is given. The next test shows that a file outside this range is rejected.
            var bufferRange = _device.Capabilities.OutputBufferConstraints(_source, Function.UserDefined).Range;
            SetFunction(Function.UserDefined, amplitude: 2.0);
            _configuration.WaveformFilePath.CurrentValue = path;
            _configuration.SamplesFromFileAttribute.CurrentValue = FileParsingHelper.GetValuesFromFileForUserDefinedFunction("wave.csv", path, bufferRange);

            // The requested 10 MHz doesn't reach the device. The assertion below expects 100e6 /
            // 32 = 3.125 MHz, set by the sample count.
            ConfigureNormal(10e6);

            var sent = State.StandardWaveform;
            Assert.Equal(Function.UserDefined, sent.Function);
            Assert.Equal(samples, sent.SamplesFromFile);
            Assert.Equal("wave.csv", sent.FileToLoad);
            Assert.True(sent.SupportsVariableLengthUserDefinedWaveform); // the device takes 16..65536 samples
            Assert.Equal(100e6 / 32, sent.Frequency, 6);                 // one sample per clock: max sample rate / sample count
        }

        [Fact]
        public void UserDefinedFileOutsideTheDeviceSampleCountIsRejected()
        {
            var path = Path.Combine(_directory, "short.csv");
            File.WriteAllLines(path, Enumerable.Repeat("0.5", 8)); // the device needs at least 16 samples
            var bufferRange = _device.Capabilities.OutputBufferConstraints(_source, Function.UserDefined).Range;

            // The error comes from parsing itself, before any configuration. Eight headerless
            // values fall below the 16-sample minimum.
            var error = Assert.Throws<InvalidWaveformFileException>(() => FileParsingHelper.GetValuesFromFileForUserDefinedFunction("short.csv", path, bufferRange));
            Assert.Equal(FileErrorType.InvalidContents, error.FileErrorType);
        }

        // Enters at SweepOperationModeStrategy.Configure (WPF-bound above it).
        [Theory]
        [InlineData(ScaleKind.Linear, new[] { 1e3, 334e3, 667e3, 1e6 })]
        [InlineData(ScaleKind.Logarithmic, new[] { 1e3, 1e4, 1e5, 1e6 })]
        public void SweepReachesTheDeviceAsAFrequencyList(ScaleKind scale, double[] frequencies)
        {
            // Linear steps of (1e6 − 1e3) / 3 = 333 kHz give 1, 334, 667 and 1000 kHz, and
            // logarithmic steps multiply by (1e6 / 1e3)^(1/3) = 10. The 2 s duration is split
            // evenly, giving 2 / 4 = 0.5 s per step.
            var sweep = new SweepOperationModeStrategy();
            sweep.Scale.CurrentValue = scale;
            sweep.StartFrequency.CurrentValue = 1e3;
            sweep.StopFrequency.CurrentValue = 1e6;
            sweep.Steps.CurrentValue = 4;
            sweep.Duration.CurrentValue = 2.0;

            sweep.Configure(_source, _device.Driver, _device.Capabilities, _configuration);

            // A sweep is sent to the device as a frequency list in List mode.
            Assert.Equal(OperationMode.List, State.OperationMode);
            // Uses a relative tolerance of one part in a million, because the computed steps
            // aren't exact decimals.
            Assert.Equal(frequencies, State.FrequencyList.FrequencyValues, (a, b) => Math.Abs(a - b) < 1e-6 * b);
            Assert.Equal(new[] { 0.5, 0.5, 0.5, 0.5 }, State.FrequencyList.DurationValues);
        }

        // Enters at SweepOperationModeStrategy.Configure (WPF-bound above it).
        [Fact]
        public void SweepIsHeldToTheDeviceListLengthStepDurationAndFrequencyRange()
        {
            // Every value exceeds a device limit. 5000 steps are cut to 1000, the 1 GHz stop is
            // cut to 40 MHz, and any per-step share of 1e6 s is cut to 20 s.
            var sweep = new SweepOperationModeStrategy();
            sweep.StopFrequency.CurrentValue = 1e9;
            sweep.Steps.CurrentValue = 5000;
            sweep.Duration.CurrentValue = 1e6;

            sweep.Configure(_source, _device.Driver, _device.Capabilities, _configuration);

            var list = State.FrequencyList;
            Assert.Equal(1000, list.FrequencyValues.Length);   // the device's longest list
            Assert.Equal(40e6, list.FrequencyValues.Last(), 3);    // sine's highest frequency
            Assert.All(list.DurationValues, duration => Assert.Equal(20.0, duration, 9)); // the longest step
        }

        // The lists come from the file the dialog answers (the dialog itself is UI), then enter at
        // ListOperationModeStrategy.Configure (WPF-bound above it).
        [Fact]
        public void ListFromAFileReachesTheDevice()
        {
            var path = Path.Combine(_directory, "list.csv");
            // Writes a header row plus three frequency and duration rows.
            File.WriteAllLines(path, new[] { "Frequency,Duration", "1000,0.1", "2000,0.2", "5000,0.3" });
            var list = new ListOperationModeStrategy();
            // The handler is static, so the finally block resets it to null and later tests don't
            // receive this path from the dialog.
            DialogUtilities.BrowseForFileHandler = (title, directory, filters, extension) => path;
            try
            {
                // Three rows exceed a maximum of 2, so the import throws, and the message is
                // ListLengthError formatted with the actual length and the maximum.
                Assert.Equal(string.Format(Resources.Strings.ListLengthError, 3, 2),
                    Assert.Throws<InstrumentFrameworkException>(() => list.ImportDataFromFile(maximumListLength: 2)).Message);
                // The same file imports once the maximum allows its three rows. Configure below
                // then sends those values.
                list.ImportDataFromFile(maximumListLength: 1000);
            }
            finally
            {
                DialogUtilities.BrowseForFileHandler = null;
            }

            list.Configure(_source, _device.Driver, _device.Capabilities, _configuration);

            Assert.Equal(OperationMode.List, State.OperationMode);
            Assert.Equal(new[] { 1e3, 2e3, 5e3 }, State.FrequencyList.FrequencyValues);
            Assert.Equal(new[] { 0.1, 0.2, 0.3 }, State.FrequencyList.DurationValues);
        }

        // Enters at ListOperationModeStrategy.Configure (WPF-bound above it).
        [Fact]
        public void ListValuesAreHeldToTheDeviceRanges()
        {
            var list = new ListOperationModeStrategy();
            // Each pair mixes one value beyond a limit with one inside or below it. 1 GHz is cut
            // to sine's 40 MHz, 100 s is cut to 20 s, 1e3 Hz passes unchanged, and 1e-9 s is
            // raised to 1e-6 s, which is 100 periods at 100 MHz.
            list.FrequencyList.CurrentValue = new[] { 1e9, 1e3 };
            list.DurationList.CurrentValue = new[] { 100.0, 1e-9 };

            list.Configure(_source, _device.Driver, _device.Capabilities, _configuration);

            Assert.Equal(new[] { 40e6, 1e3 }, State.FrequencyList.FrequencyValues);  // sine range
            Assert.Equal(new[] { 20.0, 1e-6 }, State.FrequencyList.DurationValues);  // 100 sample periods .. 20 s
        }

        // StandardWaveformConfiguration.GenerateWaveformPreview -> operation mode strategy -> function strategy.
        [Fact]
        public void SinePreviewPeaksAtAmplitudeAroundOffset()
        {
            SetFunction(Function.Sine, amplitude: 2.0, offset: 0.5);

            // No channel is passed, because the standard previews need only the configuration. An
            // amplitude of 2.0 around a 0.5 offset gives 0.5 ± 1.0, so amplitude is taken peak to
            // peak.
            var preview = _configuration.GenerateWaveformPreview(null, Points);

            Assert.Equal(Points, preview.Length);
            // With phase 0 the sine starts at the offset.
            Assert.Equal(0.5, preview[0], 9);
            Assert.Equal(1.5, preview.Max(), 4);
            Assert.Equal(-0.5, preview.Min(), 4);
            Assert.Equal(preview.Max(), preview[Points / 4], 4); // one cycle: the peak is a quarter in
        }

        [Fact]
        public void SquarePreviewIsHighForItsDutyCycle()
        {
            SetFunction(Function.Square, amplitude: 2.0, offset: 0.5, dutyCycle: 25.0);

            var preview = _configuration.GenerateWaveformPreview(null, Points);

            // With a 25 % duty cycle, the first 250 of 1000 points sit at 0.5 + 1.0 = 1.5 and the
            // other 750 sit at 0.5 − 1.0 = −0.5.
            Assert.All(preview.Take(Points / 4), value => Assert.Equal(1.5, value, 9));
            Assert.All(preview.Skip(Points / 4), value => Assert.Equal(-0.5, value, 9));
        }

        [Fact]
        public void TrianglePreviewRisesToItsPeakAQuarterIn()
        {
            SetFunction(Function.Triangle, amplitude: 2.0, offset: 1.0);

            var preview = _configuration.GenerateWaveformPreview(null, Points);

            // Offset 1.0 with amplitude 2.0 bounds the triangle to 0.0..2.0, starting at the
            // offset. The ±2-index windows below allow for the peak falling between sample points.
            Assert.Equal(1.0, preview[0], 9);
            Assert.Equal(2.0, preview.Max(), 2);
            Assert.Equal(0.0, preview.Min(), 2);
            Assert.InRange(Array.IndexOf(preview, preview.Max()), Points / 4 - 2, Points / 4 + 2);
            Assert.InRange(Array.IndexOf(preview, preview.Min()), 3 * Points / 4 - 2, 3 * Points / 4 + 2);
        }

        [Fact]
        public void InvertedSawtoothFallsWhereSawtoothRises()
        {
            SetFunction(Function.Sawtooth, amplitude: 2.0, offset: 0.5);
            var sawtooth = _configuration.GenerateWaveformPreview(null, Points);
            _configuration.Function.CurrentValue = Function.InvertedSawtooth;
            var inverted = _configuration.GenerateWaveformPreview(null, Points);

            // The sawtooth starts at its low of −0.5 and reaches 1.5 at the second-to-last point.
            Assert.Equal(-0.5, sawtooth[0], 9);
            Assert.Equal(1.5, sawtooth[Points - 2], 9);
            var cycle = sawtooth.Take(Points - 1).ToArray();                // the last point repeats the first
            Assert.True(cycle.Zip(cycle.Skip(1)).All(pair => pair.Second > pair.First)); // rises over the cycle
            Assert.Equal(sawtooth[0], sawtooth[Points - 1]);
            // Mirroring about the 0.5 offset maps each value v to 2 × 0.5 − v = 1.0 − v. For
            // example, −0.5 becomes 1.5.
            Assert.Equal(sawtooth.Select(value => 1.0 - value), inverted, (a, b) => Math.Abs(a - b) < 1e-9); // mirrored about the 0.5 V offset
        }

        [Fact]
        public void NoiseStaysWithinItsAmplitudeAndDcIsFlat()
        {
            SetFunction(Function.Noise, amplitude: 2.0, offset: 0.5);
            var noise = _configuration.GenerateWaveformPreview(null, Points);
            _configuration.Function.CurrentValue = Function.DCVoltage;
            var dc = _configuration.GenerateWaveformPreview(null, Points);

            // Noise must stay within offset ± amplitude / 2 = −0.5..1.5. Requiring more than 500
            // distinct values shows it isn't constant.
            Assert.All(noise, value => Assert.InRange(value, -0.5, 1.5));
            Assert.True(noise.Distinct().Count() > Points / 2);
            // DC ignores the amplitude and repeats the offset at every point.
            Assert.Equal(Enumerable.Repeat(0.5, Points), dc);
        }

        [Fact]
        public void UserDefinedPreviewScalesTheFileSamples()
        {
            SetFunction(Function.UserDefined, amplitude: 4.0, offset: 1.0);
            _configuration.SamplesFromFileAttribute.CurrentValue = new[] { 0.0, 1.0, -1.0, 0.5 };

            // The user-defined preview has one point per file sample, so it returns 4 values, not
            // Points.
            var preview = _configuration.GenerateWaveformPreview(null, Points);

            // The 4.0 amplitude gives a 2.0 peak, so 1.0 becomes 1.0 + 2.0 = 3.0, −1.0 becomes
            // −1.0, and 0.5 becomes 2.0.
            Assert.Equal(new[] { 1.0, 3.0, -1.0, 2.0 }, preview);                               // sample x peak amplitude + offset
            Assert.Equal(new[] { 0.0, 1.0, -1.0, 0.5 }, _configuration.SamplesFromFileAttribute.CurrentValue); // the samples themselves unscaled
        }

        /// <summary>
        /// Creates an instrument on the given simulated device through InstrumentFactory and
        /// returns the channels of its memento. The test below uses indices 0 and 1.
        /// </summary>
        private static Channel[] ChannelsOf(SimulatedFgenDevice device)
            => new InstrumentFactory().CreateInstrument(new InstrumentConstructorParameters(device.DeviceManager, device.DriverFactory))
                .Memento.Channels.Cast<Channel>().ToArray();

        // ArbitraryWaveformConfiguration.GenerateWaveformPreview with the channels of instruments on simulated devices.
        [Fact]
        public void ArbitraryPreviewAppliesGainAndOffsetPerEngine()
        {
            // Each sample becomes sample × gain + offset. For example, 1.0 becomes 2.5 and −0.5
            // becomes −0.5.
            var independent = ChannelsOf(_device);
            var dual = ChannelsOf(new SimulatedFgenDevice(channelBasedSessions: false)); // one session, one shared engine
            var arbitrary = new ArbitraryWaveformConfiguration();
            arbitrary.SamplesFromFile.CurrentValue = new[] { 0.0, 0.5, -0.5, 1.0, -1.0, 0.25 };
            arbitrary.Gain.CurrentValue = 2.0;
            arbitrary.Offset.CurrentValue = 0.5;

            Assert.Equal(new[] { 0.5, 1.5, -0.5, 2.5, -1.5, 1.0 }, arbitrary.GenerateWaveformPreview(independent[0], Points));
            // With a shared engine the samples are interleaved, so channel 0 takes samples 0, 2
            // and 4 and channel 1 takes samples 1, 3 and 5.
            Assert.Equal(new[] { 0.5, -0.5, -1.5 }, arbitrary.GenerateWaveformPreview(dual[0], Points)); // interleaved: even samples
            Assert.Equal(new[] { 1.5, 2.5, 1.0 }, arbitrary.GenerateWaveformPreview(dual[1], Points));   // odd samples

            // 60000 samples are more than the preview returns. The length stays at 50000, whatever
            // Points asks for.
            arbitrary.SamplesFromFile.CurrentValue = new double[60000];
            Assert.Equal(50000, arbitrary.GenerateWaveformPreview(independent[0], Points).Length); // preview capped

            // In Idle mode there is no preview at all, even though samples are loaded.
            arbitrary.OperationMode.CurrentValue = OperationMode.Idle;
            Assert.Empty(arbitrary.GenerateWaveformPreview(independent[0], Points));
        }
    }
}
