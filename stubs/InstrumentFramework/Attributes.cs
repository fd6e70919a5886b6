// Stand-in for NI InstrumentStudio's framework: the attribute model, only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public enum AttributeAccessBehavior { AlwaysReadOnly, AlwaysReadWrite, MonitorModeReadOnly, MonitorModeOrInactiveInControllerModeReadOnly }

    public enum AttributeAccessModifier { IdleInControlMode }

    public enum AttributeAccess { ReadOnly, ReadWrite }

    public enum UpdateBehavior
    {
        Never, Immediate, Deferred, Offline, OfflineAndImmediate, Initialization, WaitForCommit, Writable, NonWritable,
        Internal, AlwaysProcess, DoNotCoerceNewValue, CoerceInitialValueOrNewValue, DeviceDiscovery,
        RequiresDeviceDisplayNameUpdate, UpdateHardwareIfTaskRunning, UpdateHardwareIfTaskNotReserved, Indefinitely, SkipUpdate
    }

    public interface IHelpSource
    {
        string Identifier { get; }
    }

    public sealed class HelpSource : IHelpSource
    {
        public HelpSource(string identifier) { Identifier = identifier; }

        public string Identifier { get; private set; }

        public void SetHelpSourceId(string identifier) { Identifier = identifier; }
    }

    public interface IRange
    {
        double Minimum { get; }
        double Maximum { get; }
    }

    public sealed class Range<T> : IRange
    {
        public Range(T minimum, T maximum) { Minimum = minimum; Maximum = maximum; }
        public T Minimum { get; }
        public T Maximum { get; }
        double IRange.Minimum => Convert.ToDouble(Minimum, CultureInfo.InvariantCulture);
        double IRange.Maximum => Convert.ToDouble(Maximum, CultureInfo.InvariantCulture);
    }

    public interface IEnumValueInformation
    {
        string ValueAsString { get; set; }
        bool Enabled { get; set; }
        object Icon { get; set; }
    }

    /// <summary>How an enum value is shown, and whether it is offered.</summary>
    public sealed class EnumValueInformation : IEnumValueInformation
    {
        public string ValueAsString { get; set; }
        public bool Enabled { get; set; } = true;
        public object Icon { get; set; }
    }

    public interface IAttribute
    {
        string Name { get; set; }
        string Label { get; set; }
        IHelpSource HelpSource { get; }
        AttributeAccessBehavior AccessBehavior { get; }
        UpdateBehavior UpdateBehavior { get; }
        AttributeAccess Access { get; }
        bool IsReadOnly { get; }
        bool Available { get; }
        bool Changed { get; }
        object Value { get; set; }
        string CurrentValueAsString { get; }
        void MarkAvailable();
        void MarkNotAvailable();
        void MarkReadOnly();
        void UpdateReadWriteAccess();
        void AddAccessModifier(AttributeAccessModifier modifier);
        void RemoveAccessModifier(AttributeAccessModifier modifier);
        void MarkDirty();
        void ModifyUpdateBehavior(UpdateBehavior updateBehavior);
    }

    /// <summary>What the configuration lexicon reads and writes of an attribute.</summary>
    public interface IAttributeExchange
    {
        Type ValueType { get; }
        object ExchangeValue { get; set; }
    }

    public interface IAttribute<T> : IAttribute
    {
        T CurrentValue { get; set; }
    }

    public interface IStringAttribute : IAttribute<string>
    {
        IStringAttribute Duplicate();
    }

    public interface IBooleanAttribute : IAttribute<bool>
    {
        IBooleanAttribute Duplicate();
    }

    public interface INumericAttribute<T> : IAttribute<T>
    {
        IRange Range { get; }
        T Minimum { get; }
        T Maximum { get; }
        IUnits Units { get; }
        string FormattedValueWithUnits { get; }
        void UpdateRange(T minimum, T maximum, IUnits units);
        void UpdateIntervalBasedOnCurrentValue();
    }

    public interface IDoubleAttribute : INumericAttribute<double>
    {
        IDoubleAttribute Duplicate();
    }

    public interface IIntegerAttribute : INumericAttribute<long>
    {
        IIntegerAttribute Duplicate();
    }

    public interface IEnumAttribute<T> : IAttribute<T>
    {
        IReadOnlyDictionary<T, IEnumValueInformation> SupportedEnumValueInformationPairs { get; }
        IEnumerable<T> Values { get; }
        void UpdateSupportedEnumValuePairsAndValue(IDictionary<T, string> valuePairs, T value);
        void UpdateSupportedEnumValueInformationPairs(IDictionary<T, IEnumValueInformation> valuePairs);
        IEnumAttribute<T> Duplicate();
    }

    public interface IArrayAttribute<T> : IAttribute<T[]>
    {
        IArrayAttribute<T> Duplicate();
    }

    public interface IDoubleArrayAttribute : IArrayAttribute<double>
    {
        IRange Range { get; }
        IUnits Units { get; }
        string DisplayName { get; }
        void UpdateRangeAndValue(double[] value, double minimum, double maximum, IUnits units);
        new IDoubleArrayAttribute Duplicate();
    }

    /// <summary>Creates the framework's attributes.</summary>
    public static class AttributeFactory
    {
        public static IStringAttribute CreateStringAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, string currentValue)
            => new StringAttribute(accessBehavior, updateBehavior, helpSource, currentValue);

        public static IBooleanAttribute CreateBooleanAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, bool currentValue, string trueString = null, string falseString = null)
            => new BooleanAttribute(accessBehavior, updateBehavior, helpSource, currentValue, trueString ?? Resources.Strings.On, falseString ?? Resources.Strings.Off);

        public static IDoubleAttribute CreateDoubleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double currentValue, DoubleValueFormatter formatter)
            => new DoubleAttribute(accessBehavior, updateBehavior, helpSource, minimum, maximum, currentValue, formatter, false);

        public static IDoubleAttribute CreateDoubleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IUnits units, double minimum, double maximum, double currentValue)
            => new DoubleAttribute(accessBehavior, updateBehavior, helpSource, minimum, maximum, currentValue, new DoubleValueFormatter(units), false);

        public static IDoubleAttribute CreateDoubleCoercibleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double currentValue, DoubleValueFormatter currentValueFormatter)
            => new DoubleAttribute(accessBehavior, updateBehavior, helpSource, minimum, maximum, currentValue, currentValueFormatter, true);

        public static IDoubleAttribute CreateDoubleCoercibleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double currentValue, double interval, DoubleValueFormatter currentValueFormatter)
            => new DoubleAttribute(accessBehavior, updateBehavior, helpSource, minimum, maximum, currentValue, currentValueFormatter, true);

        public static IIntegerAttribute CreateIntegerAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IUnits units, long minimum, long maximum, long currentValue)
            => new IntegerAttribute(accessBehavior, updateBehavior, helpSource, units, minimum, maximum, currentValue);

        public static IEnumAttribute<T> CreateEnumAttribute<T>(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IDictionary<T, string> uiStringForEnumValue, T currentValue)
            => new EnumAttribute<T>(accessBehavior, updateBehavior, helpSource, uiStringForEnumValue, currentValue, false);

        public static IEnumAttribute<T> CreateEnumCoercibleAttribute<T>(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IDictionary<T, string> uiStringForEnumValue, T currentValue)
            => new EnumAttribute<T>(accessBehavior, updateBehavior, helpSource, uiStringForEnumValue, currentValue, true);

        public static IArrayAttribute<T> CreateArrayAttribute<T>(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, T[] currentValue)
            => new ArrayAttribute<T>(accessBehavior, updateBehavior, helpSource, currentValue);

        public static IDoubleArrayAttribute CreateDoubleArrayAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double[] currentValue, DoubleValueFormatter formatter, string displayName)
            => new DoubleArrayAttribute(accessBehavior, updateBehavior, helpSource, minimum, maximum, currentValue, formatter, displayName);
    }

    /// <summary>An attribute holding a value of <typeparamref name="T"/>.</summary>
    public abstract class Attribute<T> : Internal.Attribute, IAttribute<T>, IAttributeExchange
    {
        private T _currentValue;

        protected Attribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, T value)
            : base(accessBehavior, updateBehavior, helpSource)
        {
            _currentValue = value;
        }

        protected Attribute(Attribute<T> other)
            : base(other.AccessBehavior, other.UpdateBehavior, other.HelpSource)
        {
            DeepCopyAttribute(other);
        }

        public T CurrentValue
        {
            get => _currentValue;
            set
            {
                var coerced = CoerceValue(value);
                Changed = !ValueEquals(_currentValue, coerced);
                _currentValue = coerced;
                ReformatFromValue(coerced);
            }
        }

        public override object Value
        {
            get => CurrentValue;
            set => CurrentValue = (T)value;
        }

        public override string CurrentValueAsString => FormatValue(CurrentValue);

        public Type ValueType => typeof(T);

        public virtual object ExchangeValue
        {
            get => CurrentValue;
            set => CurrentValue = (T)value;
        }

        protected virtual T CoerceValue(T value) => value;

        protected virtual bool ValueEquals(T a, T b) => EqualityComparer<T>.Default.Equals(a, b);

        protected virtual string FormatValue(T value) => Convert.ToString(value, CultureInfo.CurrentCulture);

        protected virtual void DeepCopyAttribute(Attribute<T> other)
        {
            CopyState(other);
            _currentValue = other._currentValue;
        }

        protected virtual void ReformatFromValue(T value)
        {
        }
    }

    public class StringAttribute : Attribute<string>, IStringAttribute, IStringViewModelAttributeFactory
    {
        public StringAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, string value)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
        }

        public StringAttribute(StringAttribute other) : base(other)
        {
        }

        public virtual IStringAttribute Duplicate() => new StringAttribute(this);
    }

    internal sealed class BooleanAttribute : Attribute<bool>, IBooleanAttribute, IEnumViewModelAttributeFactory
    {
        private readonly string _trueString;
        private readonly string _falseString;

        public BooleanAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, bool value, string trueString, string falseString)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
            _trueString = trueString;
            _falseString = falseString;
        }

        private BooleanAttribute(BooleanAttribute other) : base(other)
        {
            _trueString = other._trueString;
            _falseString = other._falseString;
        }

        public IBooleanAttribute Duplicate() => new BooleanAttribute(this);

        public IEnumerable<KeyValuePair<object, string>> ValuePairs
            => new[] { new KeyValuePair<object, string>(false, _falseString), new KeyValuePair<object, string>(true, _trueString) };

        protected override string FormatValue(bool value) => value ? _trueString : _falseString;
    }

    /// <summary>A number with a range; a coercible one is brought into its range when the range is updated.</summary>
    public abstract class NumericAttribute<T> : Attribute<T>, INumericAttribute<T> where T : IComparable<T>
    {
        protected NumericAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, T minimum, T maximum, T value, IUnits units, bool coercible)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
            Range = new Range<T>(minimum, maximum);
            Units = units;
            Coercible = coercible;
        }

        protected NumericAttribute(NumericAttribute<T> other) : base(other)
        {
        }

        public Range<T> Range { get; private set; }

        IRange INumericAttribute<T>.Range => Range;

        public T Minimum => Range.Minimum;

        public T Maximum => Range.Maximum;

        public IUnits Units { get; private set; }

        public bool Coercible { get; private set; }

        public string FormattedValueWithUnits => CurrentValueAsString;

        /// <summary>Sets the range; a coercible attribute brings its value into it.</summary>
        public void UpdateRange(T minimum, T maximum, IUnits units)
        {
            Range = new Range<T>(minimum, maximum);
            Units = units ?? Units;
            if (Coercible)
                CurrentValue = CurrentValue.CompareTo(minimum) < 0 ? minimum : CurrentValue.CompareTo(maximum) > 0 ? maximum : CurrentValue;
        }

        public void UpdateIntervalBasedOnCurrentValue()
        {
        }

        protected override void DeepCopyAttribute(Attribute<T> other)
        {
            base.DeepCopyAttribute(other);
            var numeric = (NumericAttribute<T>)other;
            Range = numeric.Range;
            Units = numeric.Units;
            Coercible = numeric.Coercible;
        }
    }

    public sealed class DoubleAttribute : NumericAttribute<double>, IDoubleAttribute
    {
        internal DoubleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double value, DoubleValueFormatter formatter, bool coercible)
            : base(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, formatter?.Units, coercible)
        {
            Formatter = formatter;
        }

        private DoubleAttribute(DoubleAttribute other) : base(other)
        {
            Formatter = other.Formatter;
        }

        public DoubleValueFormatter Formatter { get; }

        public IDoubleAttribute Duplicate() => new DoubleAttribute(this);

        /// <summary>The increment, in percent of the value, that the value's controls step by.</summary>
        public static double GetPercentageIntervalForValue(double value) => 1.0;

        protected override string FormatValue(double value)
            => Formatter?.FormatValueWithUnit(value, null) ?? value.ToString(CultureInfo.CurrentCulture);
    }

    internal sealed class IntegerAttribute : NumericAttribute<long>, IIntegerAttribute
    {
        public IntegerAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IUnits units, long minimum, long maximum, long value)
            : base(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, units, true)
        {
        }

        private IntegerAttribute(IntegerAttribute other) : base(other)
        {
        }

        public IIntegerAttribute Duplicate() => new IntegerAttribute(this);

        protected override string FormatValue(long value) => UnitsFormat.Append(value.ToString(CultureInfo.CurrentCulture), Units);
    }

    /// <summary>An attribute choosing one of a set of values, each with a display string.</summary>
    internal sealed class EnumAttribute<T> : Attribute<T>, IEnumAttribute<T>, IEnumViewModelAttributeFactory
    {
        private Dictionary<T, IEnumValueInformation> _pairs;
        private readonly bool _coercible;

        public EnumAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IDictionary<T, string> pairs, T value, bool coercible)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
            _pairs = pairs.ToDictionary(pair => pair.Key, pair => (IEnumValueInformation)new EnumValueInformation { ValueAsString = pair.Value });
            _coercible = coercible;
        }

        private EnumAttribute(EnumAttribute<T> other) : base(other)
        {
            _coercible = other._coercible;
        }

        public IReadOnlyDictionary<T, IEnumValueInformation> SupportedEnumValueInformationPairs => _pairs;

        public IEnumerable<T> Values => _pairs.Keys;

        public IEnumerable<KeyValuePair<object, string>> ValuePairs
            => _pairs.Where(pair => pair.Value.Enabled).Select(pair => new KeyValuePair<object, string>(pair.Key, pair.Value.ValueAsString));

        public void UpdateSupportedEnumValuePairsAndValue(IDictionary<T, string> valuePairs, T value)
        {
            _pairs = valuePairs.ToDictionary(pair => pair.Key, pair => (IEnumValueInformation)new EnumValueInformation { ValueAsString = pair.Value });
            CurrentValue = _pairs.ContainsKey(value) || !_pairs.Any() ? value : _pairs.Keys.First();
        }

        public void UpdateSupportedEnumValueInformationPairs(IDictionary<T, IEnumValueInformation> valuePairs)
        {
            _pairs = new Dictionary<T, IEnumValueInformation>(valuePairs);
            CurrentValue = CurrentValue;
        }

        public IEnumAttribute<T> Duplicate() => new EnumAttribute<T>(this);

        protected override T CoerceValue(T value)
            => !_coercible || _pairs == null || !_pairs.Any() || _pairs.ContainsKey(value) ? value : _pairs.Keys.First();

        protected override string FormatValue(T value)
            => _pairs != null && value != null && _pairs.TryGetValue(value, out var information) ? information.ValueAsString : base.FormatValue(value);

        protected override void DeepCopyAttribute(Attribute<T> other)
        {
            base.DeepCopyAttribute(other);
            _pairs = ((EnumAttribute<T>)other)._pairs.ToDictionary(pair => pair.Key, pair => (IEnumValueInformation)new EnumValueInformation { ValueAsString = pair.Value.ValueAsString, Enabled = pair.Value.Enabled, Icon = pair.Value.Icon });
        }
    }

    internal class ArrayAttribute<T> : Attribute<T[]>, IArrayAttribute<T>
    {
        public ArrayAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, T[] value)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
        }

        protected ArrayAttribute(ArrayAttribute<T> other) : base(other)
        {
        }

        public IArrayAttribute<T> Duplicate() => new ArrayAttribute<T>(this);

        protected override bool ValueEquals(T[] a, T[] b) => a == b || (a != null && b != null && a.SequenceEqual(b));

        protected override void DeepCopyAttribute(Attribute<T[]> other)
        {
            base.DeepCopyAttribute(other);
            CurrentValue = other.CurrentValue?.ToArray();
        }

        protected override string FormatValue(T[] value) => value == null ? string.Empty : string.Join(", ", value);
    }

    internal sealed class DoubleArrayAttribute : ArrayAttribute<double>, IDoubleArrayAttribute
    {
        public DoubleArrayAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double[] value, DoubleValueFormatter formatter, string displayName)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
            Range = new Range<double>(minimum, maximum);
            Units = formatter?.Units;
            DisplayName = displayName;
        }

        private DoubleArrayAttribute(DoubleArrayAttribute other) : base(other)
        {
            Range = other.Range;
            Units = other.Units;
            DisplayName = other.DisplayName;
        }

        public IRange Range { get; private set; }

        public IUnits Units { get; private set; }

        public string DisplayName { get; }

        public void UpdateRangeAndValue(double[] value, double minimum, double maximum, IUnits units)
        {
            Range = new Range<double>(minimum, maximum);
            Units = units ?? Units;
            CurrentValue = value?.Select(item => Math.Min(Math.Max(item, minimum), maximum)).ToArray();
        }

        public new IDoubleArrayAttribute Duplicate() => new DoubleArrayAttribute(this);

        IArrayAttribute<double> IArrayAttribute<double>.Duplicate() => Duplicate();
    }

    public static class AttributeExtensions
    {
        /// <summary>The attributes whose last change of value changed it.</summary>
        public static IEnumerable<IAttribute> GetChangedAttributes(this IEnumerable<IAttribute> attributes)
            => attributes.Where(attribute => attribute.Changed);
    }
}

namespace NationalInstruments.InstrumentFramework.Internal
{
    /// <summary>The state every attribute holds beside its value.</summary>
    public abstract class Attribute : IAttribute
    {
        private readonly HashSet<AttributeAccessModifier> _accessModifiers = new HashSet<AttributeAccessModifier>();
        private bool _markedReadOnly;

        protected Attribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource)
        {
            AccessBehavior = accessBehavior;
            UpdateBehavior = updateBehavior;
            HelpSource = helpSource;
            _markedReadOnly = accessBehavior == AttributeAccessBehavior.AlwaysReadOnly;
        }

        public string Name { get; set; }

        public string Label { get; set; }

        public IHelpSource HelpSource { get; private set; }

        public AttributeAccessBehavior AccessBehavior { get; private set; }

        public UpdateBehavior UpdateBehavior { get; private set; }

        public bool IsReadOnly => _markedReadOnly || _accessModifiers.Any();

        public AttributeAccess Access => IsReadOnly ? AttributeAccess.ReadOnly : AttributeAccess.ReadWrite;

        public bool Available { get; private set; } = true;

        public bool Changed { get; protected set; }

        public abstract object Value { get; set; }

        public abstract string CurrentValueAsString { get; }

        public void MarkAvailable() => Available = true;

        public void MarkNotAvailable() => Available = false;

        public void MarkReadOnly() => _markedReadOnly = true;

        public void UpdateReadWriteAccess() => _markedReadOnly = AccessBehavior == AttributeAccessBehavior.AlwaysReadOnly;

        public void AddAccessModifier(AttributeAccessModifier modifier) => _accessModifiers.Add(modifier);

        public void RemoveAccessModifier(AttributeAccessModifier modifier) => _accessModifiers.Remove(modifier);

        public void MarkDirty() => Changed = true;

        public void ModifyUpdateBehavior(UpdateBehavior updateBehavior) => UpdateBehavior = updateBehavior;

        protected void CopyState(Attribute other)
        {
            Name = other.Name;
            Label = other.Label;
            HelpSource = other.HelpSource;
            AccessBehavior = other.AccessBehavior;
            UpdateBehavior = other.UpdateBehavior;
            Available = other.Available;
            _markedReadOnly = other._markedReadOnly;
            _accessModifiers.Clear();
            _accessModifiers.UnionWith(other._accessModifiers);
        }
    }
}
