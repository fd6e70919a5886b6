// Stand-in for NI InstrumentStudio's framework (UI side): only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NationalInstruments.Composition;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Controls.Menu;

namespace NationalInstruments.InstrumentFramework
{
    public delegate void NotifyPropertyChangedDelegate(string propertyName);

    // Raises PropertyChanged.
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public interface IInstrumentViewModel
    {
        IInstrument Instrument { get; }
        void AddAttributeActionList(IViewModelAttributeActionList attributeActionList);
        void RemoveAttributeActionList(IViewModelAttributeActionList attributeActionList);
        void OnChangeAttributes(IInstrument instrument, IReadOnlyCollection<IAttribute> attributes);
    }

    public interface IInstrumentView
    {
        IInstrumentViewModel InstrumentViewModel { get; }
    }

    public interface IFinalizeViewModelObserver
    {
        void FinalizeViewModel();
    }

    // Whether a pin map file is loaded; none is in this host.
    public sealed class PinMapInformation
    {
        public bool FileIsValid { get; set; }
    }

    // The instrument's view model: runs the registered attribute action lists when attributes change.
    public abstract class BaseInstrumentPanelsInstrumentViewModel : BaseViewModel, IInstrumentViewModel
    {
        private readonly List<IViewModelAttributeActionList> _attributeActionLists = new List<IViewModelAttributeActionList>();
        private readonly List<IFinalizeViewModelObserver> _finalizeObservers = new List<IFinalizeViewModelObserver>();
        private IModelAttributeActionList _modelAttributeActionList;

        protected BaseInstrumentPanelsInstrumentViewModel(IInstrument instrument, ICompositionHost host)
        {
            Instrument = instrument;
        }

        public IInstrument Instrument { get; }

        public PinMapInformation PinMapService { get; } = new PinMapInformation();

        public bool CanStartInstrument => !Instrument.IsRunning;

        public virtual bool CanCapture => false;

        public virtual bool SupportsCapture => false;

        public virtual bool SupportsPinSelection => false;

        public string HiddenPinCountsText => HiddenMappedPinAwareChannels.Count() + " hidden";

        public abstract string HeaderTitle { get; }

        public abstract IEnumerable<IChannel> ChannelsForHeaderSubtitle { get; }

        public abstract string UnlocalizedInstrumentName { get; }

        public abstract InstrumentNotificationPresentationType InstrumentNotificationPresentationType { get; }

        protected IEnumerable<IChannel> HiddenMappedPinAwareChannels
            => PinMapService.FileIsValid ? Instrument.Memento.Channels.Where(IsPinAwareChannelIdle).ToList() : Enumerable.Empty<IChannel>();

        public void AddAttributeActionList(IViewModelAttributeActionList attributeActionList) => _attributeActionLists.Add(attributeActionList);

        public void RemoveAttributeActionList(IViewModelAttributeActionList attributeActionList) => _attributeActionLists.Remove(attributeActionList);

        public void AddFinalizeObserver(IFinalizeViewModelObserver observer) => _finalizeObservers.Add(observer);

        public void FinalizeViewModel()
        {
            foreach (var observer in _finalizeObservers.ToList())
                observer.FinalizeViewModel();
        }

        // Runs the actions registered for the changed attributes.
        public virtual void OnChangeAttributes(IInstrument instrument, IReadOnlyCollection<IAttribute> attributes)
        {
            (_modelAttributeActionList ??= CreateModelAttributeActionList()).ExecuteActions(attributes);
            foreach (var attributeActionList in _attributeActionLists.ToList())
                attributeActionList.ExecuteActions(attributes);
        }

        public abstract IInstrumentView CreateVisualizationView();
        public abstract IEnumerable<IAttribute> GetAttributesCausingTierTwoClear();
        public abstract double GetLargePanelMinimumHeight();
        public abstract IEnumerable<IAttribute> GetAttributesCausingMinimumHeightChange();
        public abstract IEnumerable<IViewModelAttribute> CreateNonScrollableSettingsPanelViewModelAttributes();
        public abstract IEnumerable<IViewModelAttribute> CreateSettingsPanelViewModelAttributes();
        public abstract IReadOnlyDictionary<string, InstrumentPanelsTierTwoHostInformation> CollectTierTwoInformation();
        public abstract IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectAuxiliaryTierTwoCommandSources();
        public abstract FrameworkElement CreateHeaderPanelCustomSection();

        protected abstract void UpdateForPinAware();
        protected abstract bool IsPinAwareChannelIdle(IChannel channel);
        protected abstract IEnumerable<IMenuItem> CollectInstrumentSpecificContextMenuItems(object commandParameter);
        protected abstract IEnumerable<IMenuItem> CollectInstrumentSpecificDynamicMenuItems(object commandParameter);
        protected abstract IModelAttributeActionList CreateModelAttributeActionList();
        protected abstract IEnumerable<IAttribute> GetAttributesCausingLayoutChange();
        protected abstract void AddSettingsPanelViewModelAttributesForChannelForPinAware(ISettingsPanelViewModelAttributeBuilder builder, IChannel channel, bool showBlockSeparator);

        // Adds each channel shown with the pin map, a separator between them.
        protected void CreateSettingsPanelViewModelAttributesForPinAware(ISettingsPanelViewModelAttributeBuilder builder)
        {
            var channels = GetFilteredChannelsForTierTwoForPinAware(Instrument.Memento.Channels).ToList();
            for (var index = 0; index < channels.Count; index++)
                AddSettingsPanelViewModelAttributesForChannelForPinAware(builder, channels[index], index + 1 < channels.Count);
        }

        protected IEnumerable<IChannel> GetFilteredChannelsForTierTwoForPinAware(IEnumerable<IChannel> channels)
            => channels.Where(channel => !IsPinAwareChannelIdle(channel)).ToList();

        protected void AddHiddenPinCountsTextBlock(ISettingsPanelViewModelAttributeBuilder builder)
            => builder.AddItem(new ViewModelAttributeGroup("HiddenPinCounts", HiddenPinCountsText));

        protected void AddDeviceHeadingToSettingsPanel(ISettingsPanelViewModelAttributeBuilder builder, IChannel channel, bool isFirstDevice, string heading)
            => builder.AddItem(new ViewModelAttributeGroup("DeviceHeading", string.IsNullOrEmpty(heading) ? channel.Source.CurrentValue.GetDeviceNameFromChannelSource() : heading)
            {
                ShowSeparator = !isFirstDevice
            });
    }

    public class BaseInstrumentHeaderViewModel : BaseViewModel
    {
        private readonly BaseInstrumentPanelsInstrumentViewModel _instrumentViewModel;

        public BaseInstrumentHeaderViewModel(BaseInstrumentPanelsInstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
        }

        public string HeaderTitle => _instrumentViewModel.HeaderTitle;
    }

    public abstract class BaseRunButtonViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _owner;

        protected BaseRunButtonViewModel(IInstrumentViewModel instrumentViewModel)
        {
            _owner = instrumentViewModel;
        }

        // Run and stop are the panel's only while no debugged program shares the device.
        protected bool CanExecuteRunCommand(object parameter)
            => _owner.Instrument.Memento.MonitorMode.CurrentValue == MonitorMode.Passive;
    }

    public sealed class TierOneIndicatorForTierTwoWithLabelsViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly IViewModelAttributeActionList _attributeActionList;

        public TierOneIndicatorForTierTwoWithLabelsViewModel(IInstrumentViewModel instrumentViewModel, IEnumerable<IAttribute> attributes)
        {
            _instrumentViewModel = instrumentViewModel;
            Attributes = attributes.ToList();
            _attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            foreach (var attribute in Attributes)
                _attributeActionList.AddMany(attribute, nameof(Labels));
            instrumentViewModel.AddAttributeActionList(_attributeActionList);
        }

        public IReadOnlyList<IAttribute> Attributes { get; }

        // What tier one shows of each attribute: its label and value.
        public IEnumerable<string> Labels => Attributes.Select(attribute => $"{attribute.Label} {attribute.CurrentValueAsString}".Trim()).ToList();

        public void UnregisterAttributeNotificationLists() => _instrumentViewModel.RemoveAttributeActionList(_attributeActionList);
    }

    public sealed class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandExtensions.RequerySuggested += value;
            remove => CommandExtensions.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);
    }

    // The open-file dialog; a host without a desktop sets BrowseForFileHandler.
    public static class DialogUtilities
    {
        public static Func<string, string, IReadOnlyDictionary<string, string>, string, string> BrowseForFileHandler { get; set; }

        public static string BrowseForFile(string title, string initialDirectory, IReadOnlyDictionary<string, string> filters, string defaultExtension)
            => BrowseForFileHandler != null
                ? BrowseForFileHandler(title, initialDirectory, filters, defaultExtension)
                : ShowOpenFileDialog(title, initialDirectory, filters, defaultExtension);

        private static string ShowOpenFileDialog(string title, string initialDirectory, IReadOnlyDictionary<string, string> filters, string defaultExtension)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = title,
                InitialDirectory = initialDirectory ?? string.Empty,
                Filter = string.Join("|", filters.Select(filter => $"{filter.Key}|{filter.Value}")),
                FilterIndex = filters.Values.ToList().IndexOf(defaultExtension) + 1
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
