/*
 * Presents one FGen channel to the UI: its plot settings, a plot view model, a generation status
 * icon, one waveform configuration view model per output mode, and list-mode controls. The
 * constructor registers attribute action lists with the InstrumentViewModel, so that changes to
 * the channel's plot visibility, the instrument's output mode, the generation status and the
 * software trigger reach this view model. UnregisterAttributeActionLists must be called when the
 * channel goes away. It removes those lists, the lists of every waveform view model created so far
 * and those of the list-mode view model if it exists. The plot, status indicator and list controls
 * are built on first access and cached in fields after that.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NationalInstruments.Controls;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Fgen.Resources;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// Implementing IPlotVisibilityItemViewModel lets the channel appear as an entry in a plot
    /// visibility list, with its alias, name, color and visibility toggle.
    /// </summary>
    internal sealed class ChannelViewModel : BaseViewModel, IPlotVisibilityItemViewModel
    {
        /// <summary>
        /// PlotVisible must be assigned before RegisterAttributeActionLists runs, because that
        /// method collects PlotVisible's own action lists.
        /// </summary>
        public ChannelViewModel(Channel channel, InstrumentViewModel instrumentViewModel)
        {
            _channel = channel;
            _instrumentViewModel = instrumentViewModel;
            PlotVisible = channel.PlotVisible.CreateBooleanViewModelAttribute(instrumentViewModel.Instrument);
            // Both output modes are seeded with null so the indexer in
            // ActiveConfigurationViewModel always finds a key. A mode added to FGenOutputMode
            // would also need an entry here, or reading it would throw KeyNotFoundException.
            _waveformViewModelForFGenOutputMode = new Dictionary<FGenOutputMode, WaveformConfigurationViewModel>
                                                  {
                                                      {FGenOutputMode.StandardWaveform, null},
                                                      {FGenOutputMode.ArbitraryWaveform, null}
                                                  };
            RegisterAttributeActionLists();
        }

        /// <summary>
        /// A channel is drawn only when it passes the user's channel filter and is enabled; either
        /// one false hides it.
        /// </summary>
        public bool IsPlotItemVisible => _channel.MatchesUserFilter && _channel.Enabled.CurrentValue;

        public string PlotColor => _channel.PlotColor.CurrentValue;

        public WaveformConfigurationViewModel ActiveConfigurationViewModel
        {
            get
            {
                // Each output mode gets its own view model, created on first read and then reused.
                // For example, reading in StandardWaveform creates one, switching to
                // ArbitraryWaveform creates a second, and switching back returns the first
                // unchanged.
                var currentMode = _instrumentViewModel.InstrumentMemento.FGenOutputMode.CurrentValue;
                if (_waveformViewModelForFGenOutputMode[currentMode] == null)
                    _waveformViewModelForFGenOutputMode[currentMode] = new WaveformConfigurationViewModel(_channel, _instrumentViewModel);

                return _waveformViewModelForFGenOutputMode[currentMode];
            }
        }

        public IPlotViewModel PlotViewModel
        {
            get
            {
                // The plot is built once from the color, thickness and visibility current at that
                // moment. Later color or thickness changes do not rebuild it, while visibility is
                // kept current by UpdatePlotVisibility.
                if (_plotViewModel == null)
                {
                    var plotRenderer = PlotRendererUtilities.CreateLinePlotRenderer(_channel.PlotColor.CurrentValue, _channel.PlotThickness.CurrentValue);
                    var horizontalAxis = new AxisDouble
                                         {
                                             Style = (Style)FGenResources.Instance["HorizontalScaleStyle"]
                                         };
                    var visibility = PlotVisibilityTool.VisibilityForBooleanValue(_channel.PlotVisible.CurrentValue);
                    _plotViewModel = new PlotViewModel(plotRenderer, visibility, null, horizontalAxis);
                }
                return _plotViewModel;
            }
        }

        public IBooleanViewModelAttribute PlotVisible { get; }

        public string Alias => _channel.Alias.CurrentValue;

        public string Name => _channel.Name.CurrentValue;

        public string PlotVisibilityGroupLabel => string.Empty;

        public bool EnabledInPlotVisibilityList => true;

        public PlotType PlotType => PlotType.Double;

        /// <summary>
        /// The indicator is created once and then returned on every read, so every caller gets the
        /// same element bound to this view model.
        /// </summary>
        public FrameworkElement GenerationStatus => _generationStatus ?? (_generationStatus = CreateGenerationStatusIndicator());

        public Style GenerationStatusIconStyle
        {
            get
            {
                var generationStatus = _channel.GenerationStatus.CurrentValue;
                // Every GenerationStatus value needs an entry in _resourceKeyForGenerationStatus;
                // the status picks the style key, which is then looked up in the FGen resources.
                var resourceKey = _resourceKeyForGenerationStatus[generationStatus];
                return (Style)FGenResources.Instance[resourceKey];
            }
        }

        /// <summary>
        /// Entries still null are skipped, so only waveform view models that were actually created
        /// get unregistered.
        /// </summary>
        public void UnregisterAttributeActionLists()
        {
            foreach (var value in _waveformViewModelForFGenOutputMode.Values.Where(value => value != null))
                value.UnregisterAttributeActionLists();

            foreach (var attributeActionList in _attributeActionLists)
                _instrumentViewModel.RemoveAttributeActionList(attributeActionList);

            _listModeControlViewModel?.UnregisterAttributeNotificationLists();
        }

        public void OnFgenModeChanged()
        {
        }

        /// <summary>
        /// Tier one and tier two controls share one ListControlViewModel. Only the first call of
        /// either method builds it, so the strategy passed on later calls is not used. Each tier's
        /// control is also created once and then reused.
        /// </summary>
        public ListControl CreateListModeControlForTierOne(ListOperationModeStrategy operationModeStrategy)
        {
            CreateListModeControlViewModel(operationModeStrategy);
            return _listModeControlForTierOne ?? (_listModeControlForTierOne = new ListControl(_listModeControlViewModel));
        }

        public ListControl CreateListModeControlForTierTwo(ListOperationModeStrategy operationModeStrategy)
        {
            CreateListModeControlViewModel(operationModeStrategy);
            return _listModeControlForTierTwo ?? (_listModeControlForTierTwo = new ListControl(_listModeControlViewModel, true));
        }

        private void CreateListModeControlViewModel(ListOperationModeStrategy operationModeStrategy)
        {
            if (_listModeControlViewModel == null)
            {
                // The list length bounds come from the frequency list-mode capabilities of this
                // channel's source. The casts to int drop any fractional part, so a maximum of
                // 1000.0 becomes 1000.
                var listLengthRange = _channel.DeviceCapabilities.FrequencyListModeCapabilities(_channel.SourceIdInfo).ListLengthConstraints().Range;
                _listModeControlViewModel = new ListControlViewModel(_instrumentViewModel, (int) listLengthRange.Maximum, (int) listLengthRange.Minimum, true,
                                                                     InstrumentFramework.Resources.Strings.Step, InstrumentFramework.Resources.Strings.StepCount, "ListModeControl.StepCount", operationModeStrategy.GetListModeControlColumnParameters())
                                            {
                                                ImportDataFromFileDelegate = operationModeStrategy.ImportDataFromFile,
                                                PasteFromClipBoardDelegate = operationModeStrategy.PasteFromClipBoard
                                            };
                // Registration sits inside the null check, so the Function and OperationMode
                // listeners are added only once, together with the view model.
                RegisterFunctionAttributeActionListForListMode();
            }
        }

        private void RegisterFunctionAttributeActionListForListMode()
        {
            // The listeners are added only if the active configuration is a standard waveform when
            // the list view model is first built; otherwise no refresh listener is registered.
            if (_channel.ActiveConfiguration is StandardWaveformConfiguration standardWaveformConfiguration)
            {
                var functionListViewModelAttributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
                functionListViewModelAttributeActionList.Add(standardWaveformConfiguration.Function, () => RefreshListViewControl(standardWaveformConfiguration));
                functionListViewModelAttributeActionList.Add(standardWaveformConfiguration.OperationMode, () => RefreshListViewControl(standardWaveformConfiguration));
                _instrumentViewModel.AddAttributeActionList(functionListViewModelAttributeActionList);
                // Keeping the list in _attributeActionLists lets UnregisterAttributeActionLists
                // remove it along with the ones added in the constructor.
                _attributeActionLists.Add(functionListViewModelAttributeActionList);
            }
        }

        private void RefreshListViewControl(StandardWaveformConfiguration standardWaveformConfiguration)
        {
            // Changes to Function or OperationMode refresh the list items only while the operation
            // mode is List; in any other mode the change is ignored.
            if (standardWaveformConfiguration.OperationMode.CurrentValue == OperationMode.List)
                _listModeControlViewModel.RefreshListItems();
        }

        private FrameworkElement CreateGenerationStatusIndicator()
        {
            // The indicator is a plain Control with this view model as its DataContext, so its
            // whole look comes from the bound style.
            FrameworkElement generationStatusElement = new Control
                                                       {
                                                           DataContext = this,
                                                           Margin = new Thickness(0, 16, 0, 0),
                                                       };
            generationStatusElement.SetHelpSourceId("Fgen.Channel.GenerationStatus");

            // The binding path must match the GenerationStatusIconStyle property name exactly, or
            // the icon style never updates.
            generationStatusElement.SetBinding(FrameworkElement.StyleProperty, new Binding("GenerationStatusIconStyle"));

            return generationStatusElement;
        }

        private void RegisterAttributeActionLists()
        {
            // PlotVisible's own lists are gathered first and then the channel's list. All of them
            // are registered in one loop and stay in _attributeActionLists for later removal.
            _attributeActionLists.AddRange(PlotVisible.CreateViewModelAttributeActionLists());

            var viewModelAttributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            viewModelAttributeActionList.Add(_channel.PlotVisible, UpdatePlotVisibility);
            viewModelAttributeActionList.Add(_instrumentViewModel.InstrumentMemento.FGenOutputMode, OnFgenModeChanged);
            viewModelAttributeActionList.Add(_channel.GenerationStatus, () => GenerationStatusIconStyle);
            viewModelAttributeActionList.Add(_channel.TriggerConfiguration.SendSoftwareTrigger, () => CommandExtensions.InvalidateRequerySuggested());

            _attributeActionLists.Add(viewModelAttributeActionList);
            foreach (var attributeActionList in _attributeActionLists)
                _instrumentViewModel.AddAttributeActionList(attributeActionList);
        }

        private void UpdatePlotVisibility()
        {
            // If the plot has not been built yet, nothing needs updating, because the
            // PlotViewModel getter reads the current visibility when it first creates the plot.
            if (_plotViewModel != null)
                PlotViewModel.Visibility = PlotVisibilityTool.VisibilityForBooleanValue(PlotVisible.CurrentValue);
        }

        private readonly Channel _channel;
        private readonly InstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Holds every action list this view model registered, both from the constructor and from
        /// list mode. It is the exact set removed in UnregisterAttributeActionLists.
        /// </summary>
        private readonly IList<IViewModelAttributeActionList> _attributeActionLists = new List<IViewModelAttributeActionList>();
        private readonly IDictionary<FGenOutputMode, WaveformConfigurationViewModel> _waveformViewModelForFGenOutputMode;
        /// <summary>
        /// A static table shared by all channel view models; the value strings are resource keys
        /// looked up in FGenResources.
        /// </summary>
        private static readonly IReadOnlyDictionary<GenerationStatus, string> _resourceKeyForGenerationStatus = new Dictionary<GenerationStatus, string>
                                                                                                                {
                                                                                                                    {Fgen.GenerationStatus.Generating, "GeneratingIconStyle"},
                                                                                                                    {Fgen.GenerationStatus.NotGenerating, "NotGeneratingIconStyle"},
                                                                                                                    {Fgen.GenerationStatus.WaitingForTrigger, "WaitingForTriggerIconStyle"},
                                                                                                                    {Fgen.GenerationStatus.Unknown, "UnknownGenerationStatusIconStyle"},
                                                                                                                };
        private IPlotViewModel _plotViewModel;
        private ListControlViewModel _listModeControlViewModel;
        private ListControl _listModeControlForTierOne;
        private ListControl _listModeControlForTierTwo;
        private FrameworkElement _generationStatus;
    }
}
