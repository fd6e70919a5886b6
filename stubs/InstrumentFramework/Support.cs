// Stand-in for NI InstrumentStudio's framework: events export, sequences, long paths and resource helpers, only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>The destination terminal each supported hardware event is exported to; empty for none.</summary>
    public sealed class EventsConfiguration<TEvent, TDriverOperations> : IConfigurationExchange
    {
        private readonly Dictionary<TEvent, IEnumAttribute<string>> _destinations;

        public EventsConfiguration(IEnumerable<TEvent> supportedEvents, IEnumerable<string> destinationTerminals)
        {
            var terminals = new[] { string.Empty }.Concat(destinationTerminals).ToDictionary(terminal => terminal, terminal => terminal.Length == 0 ? "None" : terminal);
            _destinations = supportedEvents.ToDictionary(item => item, item => AttributeFactory.CreateEnumCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Deferred, new HelpSource("Events." + item), terminals, string.Empty));
        }

        private EventsConfiguration(EventsConfiguration<TEvent, TDriverOperations> other)
        {
            _destinations = other._destinations.ToDictionary(pair => pair.Key, pair => pair.Value.Duplicate());
        }

        public EventsConfiguration<TEvent, TDriverOperations> Duplicate() => new EventsConfiguration<TEvent, TDriverOperations>(this);

        public IEnumAttribute<string> DestinationTerminal(TEvent hardwareEvent) => _destinations[hardwareEvent];

        public void Query(SourceIdentificationInformation sourceIdInfo, TDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
        {
        }

        public void Configure(SourceIdentificationInformation sourceIdInfo, TDriverOperations driverOperations, IUpdateInformation updateInformation)
        {
        }

        public IEnumerable<IAttribute> CollectSynchronizedEventDestinationTerminalAttributes() => _destinations.Values;

        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(IEnumerable<KeyValuePair<TEvent, string>> orderedEvents, string source)
            => orderedEvents.Where(pair => _destinations.ContainsKey(pair.Key) && _destinations[pair.Key].CurrentValue.Length > 0)
                .Select(pair => AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(_destinations[pair.Key].CurrentValue, pair.Value, source));

        public void AddEventsDestinationTerminalViewModelAttributesForTierTwo(IViewModelAttributeBuilder builder, IEnumerable<KeyValuePair<TEvent, string>> orderedEvents)
        {
            foreach (var pair in orderedEvents.Where(pair => _destinations.ContainsKey(pair.Key)))
                builder.AddItem(_destinations[pair.Key].CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, pair.Value, EnumControlType.ComboBoxList));
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            foreach (var pair in _destinations)
                lexicon.ExchangeConfiguration(container, pair.Key.ToString(), pair.Value, export);
        }
    }

    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }

    public static class SequenceGenerator
    {
        /// <summary><paramref name="count"/> values from start to stop, evenly spaced.</summary>
        public static double[] GetLinearSequence(double start, double stop, long count)
            => Enumerable.Range(0, (int)count).Select(index => count == 1 ? start : start + (stop - start) * index / (count - 1)).ToArray();

        /// <summary><paramref name="count"/> values from start to stop, with an even ratio between neighbours.</summary>
        public static double[] GetLogarithmicSequence(double start, double stop, long count)
            => GetLinearSequence(Math.Log10(start), Math.Log10(stop), count).Select(exponent => Math.Pow(10, exponent)).ToArray();
    }
}

namespace NationalInstruments.Core.IO
{
    public static class LongPath
    {
        public static string EnsureLongPathCompatible(string path) => path;
        public static string GetFileName(string path) => Path.GetFileName(path);
        public static string GetDirectoryName(string path) => Path.GetDirectoryName(path);
    }

    public static class LongPathFile
    {
        public static bool Exists(string path) => File.Exists(path);
        public static string ReadAllText(string path) => File.ReadAllText(path);
        public static byte[] ReadAllBytes(string path) => File.ReadAllBytes(path);
        public static long GetFileSize(string path) => new FileInfo(path).Length;
    }
}

namespace NationalInstruments.Core
{
    public static class EqualityUtility
    {
        public static bool EqualWithinTolerance(double a, double b) => Math.Abs(a - b) <= 1e-12 * Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));
    }

    /// <summary>A nine-grid image description loaded from a resource.</summary>
    public sealed class NineGridData
    {
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Uri Source { get; private set; }

        public static NineGridData FromUri(Uri uri) => new NineGridData { Source = uri };
    }
}

namespace NationalInstruments
{
    public static class ResourceHelpers
    {
        /// <summary>The pack URI of a resource in the assembly that holds <paramref name="type"/>.</summary>
        public static Uri MakeResourceUri(Type type, string name)
            => new Uri($"pack://application:,,,/{type.Assembly.GetName().Name};component/{name}", UriKind.Absolute);
    }
}
