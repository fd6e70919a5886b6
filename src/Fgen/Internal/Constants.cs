/*
 * Holds shared FGen values: a window identifier, a feature flag, unit definitions for numeric
 * inputs, an ordered list of hardware events with display labels, and several numeric and string
 * constants. The unit properties are expression-bodied. Each read therefore calls UnitsFactory
 * again and returns the Duplicate() of the result rather than one shared static instance.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Fgen.Resources;
using NationalInstruments.InstrumentFramework.Plugins;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal static class Constants
    {
        public const string ChannelSettingsTierTwoWindowIdentifier = "ChannelSettingsIdentifier";

        public const bool IsFGenEndOfSequenceEventExportSupported = true;

        /// <summary>
        /// Frequency inputs offer hertz with no prefix, kilo or mega, so a value can be shown as
        /// Hz, kHz or MHz.
        /// </summary>
        public static IUnits FrequencyUnitsConstant => UnitsFactory.CreateMetricUnits(Units.Hertz, new List<MetricPrefix>
                                                                                                   {
                                                                                                       MetricPrefix.None,
                                                                                                       MetricPrefix.Kilo,
                                                                                                       MetricPrefix.Mega
                                                                                                   }).Duplicate();

        /// <summary>
        /// Amplitude is in volts with milli or no prefix.
        /// </summary>
        public static IUnits AmplitudeUnitsConstant => UnitsFactory.CreateMetricUnits(Units.Volt, new List<MetricPrefix>
                                                                                                  {
                                                                                                      MetricPrefix.Milli,
                                                                                                      MetricPrefix.None
                                                                                                  }).Duplicate();

        /// <summary>
        /// Gain uses the same two prefixes as amplitude, milli and none.
        /// </summary>
        public static IUnits GainUnitsConstant => UnitsFactory.CreateMetricUnits(Units.Gain, new List<MetricPrefix>
                                                                                             {
                                                                                                 MetricPrefix.Milli,
                                                                                                 MetricPrefix.None
                                                                                             }).Duplicate();

        /// <summary>
        /// Offset allows micro, milli and no prefix, one step finer than amplitude.
        /// </summary>
        public static IUnits OffsetUnitsConstant => UnitsFactory.CreateMetricUnits(Units.Offset, new List<MetricPrefix>
                                                                                                 {
                                                                                                     MetricPrefix.Micro,
                                                                                                     MetricPrefix.Milli,
                                                                                                     MetricPrefix.None
                                                                                                 }).Duplicate();

        /// <summary>
        /// Durations range over nano, micro, milli and plain seconds.
        /// </summary>
        public static IUnits DurationUnitsConstant => UnitsFactory.CreateMetricUnits(Units.Seconds, new List<MetricPrefix>
                                                                                                    {
                                                                                                        MetricPrefix.Nano,
                                                                                                        MetricPrefix.Micro,
                                                                                                        MetricPrefix.Milli,
                                                                                                        MetricPrefix.None
                                                                                                    }).Duplicate();

        /// <summary>
        /// No prefix list is passed for phase, duty cycle or output buffer; the output buffer uses
        /// integer units of points instead of metric units.
        /// </summary>
        public static IUnits PhaseUnitsConstant => UnitsFactory.CreateMetricUnits(Units.Degree).Duplicate();

        public static IUnits DutyCycleUnitsConstant => UnitsFactory.CreateMetricUnits(Units.Percent).Duplicate();

        public static IUnits OutputBufferUnitsConstant => UnitsFactory.CreateIntegerUnits(Units.Point).Duplicate();

        /// <summary>
        /// The array order sets the order in which the four events are listed, each paired with its
        /// localized label. The field is readonly but exposed only as IEnumerable.
        /// </summary>
        public static readonly IEnumerable<KeyValuePair<Event, string>> OrderedHardwareEvents = new[]
                                                                                                {
                                                                                                    new KeyValuePair<Event, string>(Event.ReadyForStart, Strings.ReadyForStartEvent),
                                                                                                    new KeyValuePair<Event, string>(Event.Start, Strings.StartTrigger),
                                                                                                    new KeyValuePair<Event, string>(Event.Started, Strings.StartedEvent),
                                                                                                    new KeyValuePair<Event, string>(Event.Done, Strings.DoneEvent)
                                                                                                };

        public const int NumberOfDigitsForInputAttributes = 5;

        public const int StartingPlotColorOffset = 6;

        public const int MaximumSamplesInWaveformPreview = 50000;

        public const string FirstChannelNumberInDualModeDevices = "0";

        public const string TriggerSourceStringForNone = "none";
    }
}
