// Stand-in for NI InstrumentStudio's framework (UI side): only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NationalInstruments.InstrumentFramework.Controls;

namespace NationalInstruments.InstrumentFramework
{
    public interface IViewModelAttributeBuilder
    {
        IInstrument AttributeUpdater { get; }
        object Parent { get; }
        void AddItem(IViewModelAttribute viewModelAttribute);
        void AddCustomItem(CustomVisualFactory customVisualFactory);
    }

    public interface ISettingsPanelViewModelAttributeBuilder : IViewModelAttributeBuilder
    {
        IDisposable AddBlock(bool showBlockSeparator, string color);
        IDisposable AddRow(SettingsPanelRowLayoutInformation rowLayoutInformation = null, ISettingsPanelGroupTierTwoInformation tierTwoInformation = null);
    }

    public interface ITierTwoViewModelAttributeBuilder : IViewModelAttributeBuilder
    {
        IDisposable AddGroup(string name);
        void AddCustomItem(CustomVisualFactory customVisualFactory, GridLength width);
    }

    public delegate void ViewModelAttributeListCreatorDelegate(ITierTwoViewModelAttributeBuilder builder);

    // A block, row, group, section or heading, holding what was added while it was open.
    public sealed class ViewModelAttributeGroup : BaseViewModel, IViewModelAttribute
    {
        public ViewModelAttributeGroup(string kind, string label = null)
        {
            Kind = kind;
            Label = label;
        }

        public string Kind { get; }
        public string Label { get; }
        public IList<IViewModelAttribute> Children { get; } = new List<IViewModelAttribute>();
        public bool ShowSeparator { get; set; }
        public string Color { get; set; }
        public SettingsPanelRowLayoutInformation RowLayoutInformation { get; set; }
        public ISettingsPanelGroupTierTwoInformation TierTwoInformation { get; set; }

        public IEnumerable<IViewModelAttributeActionList> CreateViewModelAttributeActionLists() => Enumerable.Empty<IViewModelAttributeActionList>();
    }

    // A visual the plug-in makes itself; Width is the tier two GridLength, when given.
    public sealed class CustomViewModelAttribute : BaseViewModel, IViewModelAttribute
    {
        public CustomViewModelAttribute(CustomVisualFactory customVisualFactory, object width)
        {
            CustomVisualFactory = customVisualFactory;
            Width = width;
        }

        public CustomVisualFactory CustomVisualFactory { get; }
        public object Width { get; }
        public string Label => null;

        public IEnumerable<IViewModelAttributeActionList> CreateViewModelAttributeActionLists() => Enumerable.Empty<IViewModelAttributeActionList>();
    }

    // Records what is added to it; a group stays open, taking what is added, until its IDisposable is disposed.
    public abstract class ViewModelAttributeBuilder : IViewModelAttributeBuilder
    {
        private readonly Stack<ViewModelAttributeGroup> _openGroups = new Stack<ViewModelAttributeGroup>();

        protected ViewModelAttributeBuilder(IInstrument attributeUpdater)
        {
            AttributeUpdater = attributeUpdater;
        }

        public IInstrument AttributeUpdater { get; }

        public object Parent => _openGroups.Count > 0 ? _openGroups.Peek() : null;

        public IList<IViewModelAttribute> ViewModelAttributes { get; } = new List<IViewModelAttribute>();

        public void AddItem(IViewModelAttribute viewModelAttribute)
            => (_openGroups.Count > 0 ? _openGroups.Peek().Children : ViewModelAttributes).Add(viewModelAttribute);

        public void AddCustomItem(CustomVisualFactory customVisualFactory) => AddItem(new CustomViewModelAttribute(customVisualFactory, null));

        protected IDisposable Open(ViewModelAttributeGroup group)
        {
            AddItem(group);
            _openGroups.Push(group);
            return new GroupScope(() =>
            {
                if (_openGroups.Count > 0 && _openGroups.Peek() == group)
                    _openGroups.Pop();
            });
        }

        private sealed class GroupScope : IDisposable
        {
            private Action _close;

            public GroupScope(Action close) { _close = close; }

            public void Dispose()
            {
                _close?.Invoke();
                _close = null;
            }
        }
    }

    public sealed class SettingsPanelViewModelAttributeBuilder : ViewModelAttributeBuilder, ISettingsPanelViewModelAttributeBuilder
    {
        public SettingsPanelViewModelAttributeBuilder(IInstrument attributeUpdater) : base(attributeUpdater)
        {
        }

        public IDisposable AddBlock(bool showBlockSeparator, string color)
            => Open(new ViewModelAttributeGroup("Block") { ShowSeparator = showBlockSeparator, Color = color });

        public IDisposable AddRow(SettingsPanelRowLayoutInformation rowLayoutInformation = null, ISettingsPanelGroupTierTwoInformation tierTwoInformation = null)
            => Open(new ViewModelAttributeGroup("Row") { RowLayoutInformation = rowLayoutInformation, TierTwoInformation = tierTwoInformation });

        public void AddCustomRow(CustomVisualFactory customVisualFactory)
        {
            using (AddRow())
                AddCustomItem(customVisualFactory);
        }

        public void AddCustomSection(string title, ISettingsPanelGroupTierTwoInformation tierTwoInformation, CustomVisualFactory customVisualFactory)
        {
            using (Open(new ViewModelAttributeGroup("Section", title) { TierTwoInformation = tierTwoInformation }))
                AddCustomItem(customVisualFactory);
        }
    }

    public sealed class TierTwoViewModelAttributeBuilder : ViewModelAttributeBuilder, ITierTwoViewModelAttributeBuilder
    {
        public TierTwoViewModelAttributeBuilder(IInstrument attributeUpdater) : base(attributeUpdater)
        {
        }

        public IDisposable AddGroup(string name) => Open(new ViewModelAttributeGroup("Group", name));

        public void AddCustomItem(CustomVisualFactory customVisualFactory, GridLength width) => AddItem(new CustomViewModelAttribute(customVisualFactory, width));
    }

    public interface IInstrumentPanelsTierTwoListItem
    {
        string DisplayName { get; }
        string Name { get; }
        IEnumerable<IViewModelAttribute> CreateViewModelAttributes(IInstrument attributeUpdater);
    }

    public static class InstrumentPanelsTierTwoListItemFactory
    {
        public static IInstrumentPanelsTierTwoListItem CreateInstrumentPanelsTierTwoListItem(string displayName, string name, ViewModelAttributeListCreatorDelegate creator)
            => new InstrumentPanelsTierTwoListItem(displayName, name, creator);

        // A channel's entry in tier two: its view model attributes are built when asked for.
        private sealed class InstrumentPanelsTierTwoListItem : IInstrumentPanelsTierTwoListItem
        {
            private readonly ViewModelAttributeListCreatorDelegate _creator;

            public InstrumentPanelsTierTwoListItem(string displayName, string name, ViewModelAttributeListCreatorDelegate creator)
            {
                DisplayName = displayName;
                Name = name;
                _creator = creator;
            }

            public string DisplayName { get; }
            public string Name { get; }

            public IEnumerable<IViewModelAttribute> CreateViewModelAttributes(IInstrument attributeUpdater)
            {
                var builder = new TierTwoViewModelAttributeBuilder(attributeUpdater);
                _creator(builder);
                return builder.ViewModelAttributes;
            }
        }
    }

    // The channel rows every instrument's panels show.
    public static class ChannelViewModelAttributeExtensions
    {
        public static void AddChannelNameToTier1SettingsPanel(this IChannel channel, ISettingsPanelViewModelAttributeBuilder builder)
            => builder.AddItem(new StringViewModelAttribute(channel.Alias, builder.AttributeUpdater, builder.Parent, string.Empty, false));

        public static void AddChannelTerminalNameViewModelAttributes(this ITierTwoViewModelAttributeBuilder builder, IInstrumentViewModel instrumentViewModel, IPlotVisibilityItemViewModel channelViewModel)
            => builder.AddItem(new ViewModelAttributeGroup("ChannelTerminalName", channelViewModel.Name));
    }
}
