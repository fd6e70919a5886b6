// The host's part, as InstrumentStudio plays it: create the Waveform Generator instrument on the simulated device,
// import the document given as the argument, run it as the Run button does, poll once, print, stop, export.
using System;
using System.IO;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Fgen;
using SimulatedFgen;

// Exactly one argument, the document path, is accepted; anything else exits with code 2, kept
// apart from the code 1 used for failures below.
if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- document.json");
    return 2;
}

// The simulated device supplies the instrument's device manager and driver factory, and its Driver
// is read back below to show what the instrument configured.
var device = new SimulatedFgenDevice();
var instrument = new InstrumentFactory().CreateInstrument(new InstrumentConstructorParameters(device.DeviceManager, device.DriverFactory));
try
{
    // An unreadable file raises IOException and a rejected document or start raises
    // InstrumentFrameworkException; both print the message and exit 1, while other exceptions
    // propagate.
    instrument.ImportConfiguration(File.ReadAllText(args[0]));
    instrument.StartInstrument();
    instrument.Poll();
}
catch (Exception e) when (e is InstrumentFrameworkException || e is IOException)
{
    Console.Error.WriteLine($"error: {e.Message}");
    return 1;
}

foreach (var channel in instrument.Memento.Channels)
{
    // State is looked up by the channel's current source, so these lines show what the driver
    // received.
    var state = device.Driver.GetState(channel.Source.CurrentValue);
    // Single throws unless exactly one channel attribute is a GenerationStatus enum attribute.
    var generationStatus = channel.CollectAttributes().Single(attribute => attribute is IEnumAttribute<GenerationStatus>);
    Console.WriteLine($"{channel.Alias.CurrentValue} ({state.Source}): {generationStatus.CurrentValueAsString}");
    Console.WriteLine($"  device: mode {state.OperationMode}, output {(state.OutputEnabled ? "on" : "off")}, trigger {state.TriggerMode}/{state.TriggerType}/{state.TriggerSource}, repeat {state.RepeatCount}");
    if (state.OperationMode == OperationMode.Arbitrary)
    {
        var arbitrary = state.ArbitraryWaveform;
        // A null sample list prints as empty brackets.
        Console.WriteLine($"  arbitrary: gain {arbitrary.Gain}, offset {arbitrary.Offset}, sample rate {arbitrary.SampleRate} S/s, samples [{string.Join(", ", arbitrary.SamplesFromFile ?? new double[0])}]");
    }
    else
    {
        var standard = state.StandardWaveform;
        Console.WriteLine($"  standard: {standard.Function}, amplitude {standard.Amplitude}, offset {standard.Offset}, frequency {standard.Frequency} Hz");
    }
}

instrument.StopInstrument();
Console.WriteLine(instrument.ExportConfiguration());
return 0;
