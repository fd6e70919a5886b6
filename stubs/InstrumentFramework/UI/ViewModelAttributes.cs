// Stand-in for NI InstrumentStudio's framework (UI side): only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Controls;

namespace NationalInstruments.InstrumentFramework
{
    public enum EnumControlType { ComboBox, ComboBoxList, DropDown, HorizontalRadioButtons }

    // What a settings panel or tier two shows: an attribute's control, a custom visual, or a group of them.
    public interface IViewModelAttribute : INotifyPropertyChanged
    {
        string Label { get; }
        IEnumerable<IViewModelAttributeActionList> CreateViewModelAttributeActionLists();
    }

    public interface IEnumViewModelAttribute : IViewModelAttribute
    {
        EnumControlType ControlType { get; }
        object CurrentValue { get; set; }

        // The values the control offers, each with the string it shows.
        IEnumerable<KeyValuePair<object, string>> Values { get; }
    }

    public interface IBooleanViewModelAttribute : IViewModelAttribute
    {
        bool CurrentValue { get; }
    }

    public interface IStringViewModelAttribute : IViewModelAttribute
    {
        string CurrentValue { get; set; }
    }

    // Implemented by the enum and boolean attributes: the values their view model attributes offer.
    public interface IEnumViewModelAttributeFactory
    {
        IEnumerable<KeyValuePair<object, string>> ValuePairs { get; }
    }

    // Implemented by the string attributes the plug-in casts to make their view model attributes.
    public interface IStringViewModelAttributeFactory { }

    // Makes the update action for a value chosen in an enum control.
    public sealed class EnumViewModelAttributeStrategy<T>
    {
        private readonly Func<object, Action, IUpdateAction> _createUpdateAction;

        public EnumViewModelAttributeStrategy(IEnumAttribute<T> attribute, Func<object, Action, IUpdateAction> createUpdateAction)
        {
            Attribute = attribute;
            _createUpdateAction = createUpdateAction;
        }

        public IEnumAttribute<T> Attribute { get; }

        public IUpdateAction CreateUpdateAction(object newValue, Action completion) => _createUpdateAction(newValue, completion);
    }

    // An attribute's control: reads the attribute, and writes it through the instrument as an update action.
    public abstract class ViewModelAttribute : BaseViewModel, IViewModelAttribute
    {
        private readonly bool _readOnly;

        protected ViewModelAttribute(IAttribute attribute, IInstrument attributeUpdater, object parent, string label, bool readOnly)
        {
            Attribute = attribute;
            AttributeUpdater = attributeUpdater;
            Parent = parent;
            Label = label;
            _readOnly = readOnly;
        }

        public IAttribute Attribute { get; }

        public IInstrument AttributeUpdater { get; }

        public object Parent { get; }

        public string Label { get; }

        public bool IsReadOnly => _readOnly || Attribute.IsReadOnly;

        public IEnumerable<IViewModelAttributeActionList> CreateViewModelAttributeActionLists()
        {
            var attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            attributeActionList.AddMany(Attribute, "CurrentValue", nameof(IsReadOnly), "Values");
            return new[] { attributeActionList };
        }

        protected virtual IUpdateAction CreateUpdateAction(object value)
            => new UpdateAction(() => Attribute.Value = value, Attribute.UpdateBehavior);

        protected void SetValue(object value)
        {
            var updateAction = CreateUpdateAction(value);
            if (AttributeUpdater != null)
                AttributeUpdater.UpdateHardwareWithAction(updateAction);
            else
                updateAction.Execute();
            NotifyPropertyChanged("CurrentValue");
        }
    }

    public sealed class EnumViewModelAttribute : ViewModelAttribute, IEnumViewModelAttribute
    {
        private readonly Func<object, Action, IUpdateAction> _createUpdateAction;

        public EnumViewModelAttribute(IAttribute attribute, IInstrument attributeUpdater, object parent, string label, EnumControlType controlType, bool readOnly, Func<object, Action, IUpdateAction> createUpdateAction)
            : base(attribute, attributeUpdater, parent, label, readOnly)
        {
            ControlType = controlType;
            _createUpdateAction = createUpdateAction;
        }

        public EnumControlType ControlType { get; }

        public object CurrentValue
        {
            get => Attribute.Value;
            set => SetValue(value);
        }

        public IEnumerable<KeyValuePair<object, string>> Values => ((IEnumViewModelAttributeFactory)Attribute).ValuePairs;

        protected override IUpdateAction CreateUpdateAction(object value)
            => _createUpdateAction?.Invoke(value, null) ?? base.CreateUpdateAction(value);
    }

    public sealed class BooleanViewModelAttribute : ViewModelAttribute, IBooleanViewModelAttribute
    {
        public BooleanViewModelAttribute(IBooleanAttribute attribute, IInstrument attributeUpdater, object parent, string label, BooleanControlType controlType)
            : base(attribute, attributeUpdater, parent, label, false)
        {
            ControlType = controlType;
        }

        public BooleanControlType ControlType { get; }

        public bool CurrentValue
        {
            get => (bool)Attribute.Value;
            set => SetValue(value);
        }
    }

    public sealed class StringViewModelAttribute : ViewModelAttribute, IStringViewModelAttribute
    {
        public StringViewModelAttribute(IStringAttribute attribute, IInstrument attributeUpdater, object parent, string label, bool readOnly)
            : base(attribute, attributeUpdater, parent, label, readOnly)
        {
        }

        public string CurrentValue
        {
            get => (string)Attribute.Value;
            set => SetValue(value);
        }
    }

    public sealed class NumericViewModelAttribute<T> : ViewModelAttribute
    {
        public NumericViewModelAttribute(INumericAttribute<T> attribute, IInstrument attributeUpdater, object parent, string label, NumericTextBoxInteractionModes interactionModes, bool readOnly)
            : base(attribute, attributeUpdater, parent, label, readOnly)
        {
            InteractionModes = interactionModes;
        }

        public NumericTextBoxInteractionModes InteractionModes { get; }

        public T CurrentValue
        {
            get => (T)Attribute.Value;
            set => SetValue(value);
        }
    }

    // Makes the view model attributes of the framework's attributes.
    public static class ViewModelAttributeExtensions
    {
        private const NumericTextBoxInteractionModes IntegerInteractionModes = NumericTextBoxInteractionModes.DefaultChangeOnEdit;

        public static IEnumViewModelAttribute CreateEnumViewModelAttribute<T>(this IEnumAttribute<T> attribute, IInstrument attributeUpdater)
            => new EnumViewModelAttribute(attribute, attributeUpdater, null, attribute.Label, EnumControlType.ComboBox, false, null);

        public static IEnumViewModelAttribute CreateEnumViewModelAttribute<T>(this IEnumAttribute<T> attribute, IInstrument attributeUpdater, object parent, string label, EnumControlType controlType, EnumViewModelAttributeStrategy<T> strategy = null)
            => new EnumViewModelAttribute(attribute, attributeUpdater, parent, label, controlType, false, strategy == null ? null : new Func<object, Action, IUpdateAction>(strategy.CreateUpdateAction));

        public static IEnumViewModelAttribute CreateEnumViewModelAttribute(this IBooleanAttribute attribute, IInstrument attributeUpdater, object parent, string label, EnumControlType controlType)
            => new EnumViewModelAttribute(attribute, attributeUpdater, parent, label, controlType, false, null);

        public static IEnumViewModelAttribute CreateReadOnlyEnumViewModelAttribute<T>(this IEnumAttribute<T> attribute, IInstrument attributeUpdater, object parent, string label)
            => new EnumViewModelAttribute(attribute, attributeUpdater, parent, label, EnumControlType.ComboBox, true, null);

        public static IBooleanViewModelAttribute CreateBooleanViewModelAttribute(this IBooleanAttribute attribute, IInstrument attributeUpdater)
            => new BooleanViewModelAttribute(attribute, attributeUpdater, null, attribute.Label, BooleanControlType.Button);

        public static IBooleanViewModelAttribute CreateBooleanViewModelAttribute(this IBooleanAttribute attribute, IInstrument attributeUpdater, object parent, string label, BooleanControlType controlType)
            => new BooleanViewModelAttribute(attribute, attributeUpdater, parent, label, controlType);

        public static IViewModelAttribute CreateDoubleViewModelAttribute(this IDoubleAttribute attribute, IInstrument attributeUpdater, object parent, string label, NumericTextBoxInteractionModes interactionModes)
            => new NumericViewModelAttribute<double>(attribute, attributeUpdater, parent, label, interactionModes, false);

        public static IViewModelAttribute CreateIntegerViewModelAttribute(this IIntegerAttribute attribute, IInstrument attributeUpdater, object parent, string label)
            => new NumericViewModelAttribute<long>(attribute, attributeUpdater, parent, label, IntegerInteractionModes, false);

        public static IViewModelAttribute CreateReadOnlyIntegerViewModelAttribute(this IIntegerAttribute attribute, IInstrument attributeUpdater, object parent, string label)
            => new NumericViewModelAttribute<long>(attribute, attributeUpdater, parent, label, IntegerInteractionModes, true);

        public static IStringViewModelAttribute CreateReadOnlyStringViewModelAttribute(this IStringAttribute attribute, IInstrument attributeUpdater, object parent, string label)
            => new StringViewModelAttribute(attribute, attributeUpdater, parent, label, true);

        public static IStringViewModelAttribute CreateStringViewModelAttribute(this IStringViewModelAttributeFactory attribute, IInstrument attributeUpdater)
            => new StringViewModelAttribute((IStringAttribute)attribute, attributeUpdater, null, ((IAttribute)attribute).Label, false);
    }

    public interface IModelAttributeActionList
    {
        void Add(IAttribute attribute, Action action);
        void ExecuteActions(IEnumerable<IAttribute> changedAttributes);
    }

    public interface IViewModelAttributeActionList
    {
        IEnumerable<IAttribute> Attributes { get; }
        void Add(IAttribute attribute, Action action);
        void Add(IAttribute attribute, Expression<Func<object>> property);
        void AddMany(IAttribute attribute, params string[] propertyNames);
        void ExecuteActions(IEnumerable<IAttribute> changedAttributes);
    }

    public static class AttributeActionListFactory
    {
        public static IViewModelAttributeActionList CreateViewModelAttributeActionList(NotifyPropertyChangedDelegate notifyPropertyChanged)
            => new AttributeActionList(notifyPropertyChanged);

        public static IModelAttributeActionList CreateModelAttributeActionList(NotifyPropertyChangedDelegate notifyPropertyChanged)
            => new AttributeActionList(notifyPropertyChanged);

        // Actions to run, in the order added, when their attribute changes.
        private sealed class AttributeActionList : IViewModelAttributeActionList, IModelAttributeActionList
        {
            private readonly NotifyPropertyChangedDelegate _notifyPropertyChanged;
            private readonly List<KeyValuePair<IAttribute, Action>> _actions = new List<KeyValuePair<IAttribute, Action>>();

            public AttributeActionList(NotifyPropertyChangedDelegate notifyPropertyChanged)
            {
                _notifyPropertyChanged = notifyPropertyChanged;
            }

            public IEnumerable<IAttribute> Attributes => _actions.Select(pair => pair.Key).Distinct().ToList();

            public void Add(IAttribute attribute, Action action) => _actions.Add(new KeyValuePair<IAttribute, Action>(attribute, action));

            public void Add(IAttribute attribute, Expression<Func<object>> property)
            {
                var body = property.Body is UnaryExpression conversion ? conversion.Operand : property.Body;
                AddMany(attribute, ((MemberExpression)body).Member.Name);
            }

            public void AddMany(IAttribute attribute, params string[] propertyNames)
            {
                foreach (var propertyName in propertyNames)
                    Add(attribute, () => _notifyPropertyChanged(propertyName));
            }

            public void ExecuteActions(IEnumerable<IAttribute> changedAttributes)
            {
                var changed = new HashSet<IAttribute>(changedAttributes);
                foreach (var pair in _actions.ToList().Where(pair => changed.Contains(pair.Key)))
                    pair.Value();
            }
        }
    }
}
