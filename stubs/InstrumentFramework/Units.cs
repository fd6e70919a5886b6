// Stand-in for NI InstrumentStudio's framework: units and number formatters, only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    using NationalInstruments.InstrumentFramework.Converters;

    public enum Units { None, Hertz, Volt, Volts, Gain, Offset, Seconds, Degree, Percent, Point, Ohms }

    public enum MetricPrefix { Nano = -9, Micro = -6, Milli = -3, None = 0, Kilo = 3, Mega = 6 }

    public enum MetricValueFormat { None, AlwaysShown, CiaPrefix, FourDigitNoGaps, OriginalUnits, SIPrefixName, ScaledUnits }

    public interface IUnits
    {
        Units Unit { get; }
        string Symbol { get; }
        IReadOnlyList<MetricPrefix> Prefixes { get; }
        bool IsInteger { get; }
        IUnits Duplicate();
    }

    public static class UnitsFactory
    {
        public static IUnits CreateMetricUnits(Units unit, IEnumerable<MetricPrefix> prefixes = null)
            => new UnitsInformation(unit, prefixes ?? new[] { MetricPrefix.None }, false);

        public static IUnits CreateIntegerUnits(Units unit) => new UnitsInformation(unit, new[] { MetricPrefix.None }, true);

        private sealed class UnitsInformation : IUnits
        {
            private static readonly IDictionary<Units, string> _symbols = new Dictionary<Units, string>
            {
                [Units.None] = string.Empty, [Units.Hertz] = "Hz", [Units.Volt] = "V", [Units.Volts] = "V", [Units.Gain] = string.Empty,
                [Units.Offset] = "V", [Units.Seconds] = "s", [Units.Degree] = "°", [Units.Percent] = "%", [Units.Point] = "S", [Units.Ohms] = "Ω"
            };

            public UnitsInformation(Units unit, IEnumerable<MetricPrefix> prefixes, bool isInteger)
            {
                Unit = unit;
                Prefixes = prefixes.ToList();
                IsInteger = isInteger;
            }

            public Units Unit { get; }
            public string Symbol => _symbols[Unit];
            public IReadOnlyList<MetricPrefix> Prefixes { get; }
            public bool IsInteger { get; }
            public IUnits Duplicate() => new UnitsInformation(Unit, Prefixes, IsInteger);
        }
    }

    /// <summary>Formats a number with significant digits, the largest metric prefix the units allow that keeps it at 1 or more, and the unit symbol.</summary>
    public class DoubleValueFormatter
    {
        /// <summary>
        /// The mode, suppressTrailingZeros, precision and metricValueFormat arguments are dropped
        /// in this stub. Every formatter therefore prints Digits significant digits with an
        /// automatically chosen prefix, unlike the framework's formatter, which applies these
        /// settings.
        /// </summary>
        public DoubleValueFormatter(DoubleFormattingMode mode, int digits, bool suppressTrailingZeros, IUnits units, int precision, MetricValueFormat metricValueFormat)
        {
            Digits = digits;
            Units = units;
        }

        public DoubleValueFormatter(IUnits units, int significantDigits = 5)
        {
            Digits = significantDigits;
            Units = units;
        }

        public int Digits { get; }

        public IUnits Units { get; }

        public string FormatValueWithUnit(double value, ValuePresenterArgs args)
        {
            var culture = args?.Culture ?? CultureInfo.CurrentCulture;
            var prefix = MetricPrefix.None;
            if (value != 0 && !double.IsInfinity(value) && !double.IsNaN(value) && Units != null)
            {
                foreach (var candidate in Units.Prefixes.OrderByDescending(p => (int)p))
                {
                    prefix = candidate;
                    if (Math.Abs(value) >= Math.Pow(10, (int)candidate))
                        break;
                }
            }

            var scaled = value / Math.Pow(10, (int)prefix);
            var text = scaled.ToString(Digits > 0 ? "G" + Digits : "G", culture);
            return UnitsFormat.Append(text, Units, prefix);
        }
    }

    public static class NumericValueFormatterFactory
    {
        /// <summary>
        /// The trailing-zero and metric-format arguments are ignored in this stub, unlike the
        /// framework, so both overloads build the same formatter from only the units and the digit
        /// count.
        /// </summary>
        public static DoubleValueFormatter CreateSignificantDigitsDoubleValueFormatter(IUnits units, int significantDigits = 5, bool suppressTrailingZerosForFixedPoint = true, MetricValueFormat metricValueFormat = MetricValueFormat.None)
            => new DoubleValueFormatter(units, significantDigits);

        public static DoubleValueFormatter CreateSignificantDigitsDoubleValueFormatter(IUnits units, int significantDigits, MetricValueFormat metricValueFormat)
            => new DoubleValueFormatter(units, significantDigits);
    }

    public static class UnitsFormat
    {
        private static readonly IDictionary<MetricPrefix, string> _prefixSymbols = new Dictionary<MetricPrefix, string>
        {
            [MetricPrefix.Nano] = "n", [MetricPrefix.Micro] = "µ", [MetricPrefix.Milli] = "m", [MetricPrefix.None] = string.Empty, [MetricPrefix.Kilo] = "k", [MetricPrefix.Mega] = "M"
        };

        public static string Append(string number, IUnits units, MetricPrefix prefix = MetricPrefix.None)
        {
            var symbol = _prefixSymbols[prefix] + (units?.Symbol ?? string.Empty);
            return symbol.Length == 0 ? number : number + " " + symbol;
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Converters
{
    using System.Globalization;

    public enum DoubleFormattingMode { Unspecified, MetricUnits }

    public sealed class ValuePresenterArgs
    {
        public ValuePresenterArgs(object context, CultureInfo culture)
        {
            Context = context;
            Culture = culture;
        }

        public object Context { get; }
        public CultureInfo Culture { get; }
    }
}
