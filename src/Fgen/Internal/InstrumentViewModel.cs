/*
 * Builds the function generator's instrument panel: its header, its settings rows, its tier-two
 * channel list, its context menu and its visualization view. It chooses between a pin-aware layout
 * and a per-device channel layout from PinMapService.FileIsValid. The constructor creates three
 * helper view models: one manages channel view models, one backs the run button and one backs the
 * pin selection header. All three receive this instance. Attribute changes arrive through
 * OnChangeAttributes and through the action list from CreateModelAttributeActionList. Those
 * handlers push run/stop text into the run button model, refresh operating modes and raise
 * HiddenPinCountsText notifications. Capture becomes available only after the first attribute
 * change has been handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NationalInstruments.Composition;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Shell;
using NationalInstruments.InstrumentFramework.Constants;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Controls.Menu;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Fgen.Resources;
using NationalInstruments.Semiconductor.Specifications;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class InstrumentViewModel : BaseInstrumentPanelsInstrumentViewModel
    {
        #region members

        private readonly ChannelViewModelManager _channelViewModelManager;

        private readonly RunButtonViewModel _runButtonViewModel;
        /// <summary>
        /// Created on first use by RunButtonView, so every call of the custom row factory gets the
        /// same element.
        /// </summary>
        private FrameworkElement _runButtonView;

        /// <summary>
        /// Starts false and is set to true by OnChangeAttributes; nothing in this class sets it
        /// back to false.
        /// </summary>
        private bool _canCapture;

        private readonly PinSelectionHeaderViewModel _pinSelectionHeaderViewModel;

        #endregion

        #region Constructors

        public InstrumentViewModel(IInstrument instrument, ICompositionHost host)
            : base(instrument, host)
        {
            // Each helper receives this view model so it can reach the memento, the pin state and
            // the shared channel view models.
            _channelViewModelManager = new ChannelViewModelManager(this);
            _runButtonViewModel = new RunButtonViewModel(this);
            _pinSelectionHeaderViewModel = new PinSelectionHeaderViewModel(this);
        }
        #endregion
        #region CoreViewModelProperties

        public override bool CanCapture
        {
            get { return _canCapture; }
        }

        public override bool SupportsCapture
        {
            get { return true; }
        }

        #endregion

        #region BaseInstrumentPanels ViewModel Properties

        public override string HeaderTitle
        {
            get { return Resources.Strings.WaveformGenerator; }
        }

        public override IEnumerable<IChannel> ChannelsForHeaderSubtitle
        {
            get { return InstrumentMemento.Channels; }
        }

        public override string UnlocalizedInstrumentName
        {
            get { return InstrumentFactory.UnlocalizedInstrumentName; }
        }

        public override InstrumentNotificationPresentationType InstrumentNotificationPresentationType
        {
            get { return InstrumentNotificationPresentationType.ControlLabelAndChannelSelector; }
        }

        #endregion

        #region Source-specific ViewModel Properties

        public InstrumentMemento InstrumentMemento
        {
            // Assumes the instrument's memento is this Fgen InstrumentMemento; any other type
            // makes the cast throw InvalidCastException.
            get { return (InstrumentMemento)Instrument.Memento; }
        }

        /// <summary>
        /// Stays null until CreateVisualizationView first runs, which is why OnChangeAttributes
        /// uses a null-conditional call on it.
        /// </summary>
        public VisualizationViewModel VisualizationViewModel { get; private set; }
        public ChannelViewModelManager ChannelViewModelManager { get { return _channelViewModelManager; } }

        public override bool SupportsPinSelection
        {
            get { return true; }
        }
        #endregion

        #region RunButtonProperties

        private FrameworkElement RunButtonView
        {
            get
            {
                if (_runButtonView == null)
                {
                    _runButtonView = new RunButtonView(_runButtonViewModel);
                }
                return _runButtonView;
            }
        }

        #endregion

        #region BaseInstrumentPanels ViewModel Methods

        /// <summary>
        /// Reuses one VisualizationViewModel across calls, but each call wraps it in a new
        /// VisualizationView.
        /// </summary>
        public override IInstrumentView CreateVisualizationView()
        {
            if (VisualizationViewModel == null)
            {
                VisualizationViewModel = new VisualizationViewModel(this);
            }
            return new VisualizationView(this, VisualizationViewModel);
        }

        /// <summary>
        /// A change to MonitorMode is the only attribute change that clears tier-two content.
        /// </summary>
        public override IEnumerable<IAttribute> GetAttributesCausingTierTwoClear()
        {
            return new List<IAttribute>()
            {
                InstrumentMemento.MonitorMode
            };
        }

        public override double GetLargePanelMinimumHeight()
        {
            // A fixed 300 plus the document border thickness, independent of channel count or
            // settings.
            return InstrumentPanels.DocumentBorderThickness + 300;
        }

        public override IEnumerable<IAttribute> GetAttributesCausingMinimumHeightChange()
        {
            return Enumerable.Empty<IAttribute>();
        }

        public override IEnumerable<IViewModelAttribute> CreateNonScrollableSettingsPanelViewModelAttributes()
        {
            var builder = new SettingsPanelViewModelAttributeBuilder(Instrument);

            builder.AddCustomRow(new CustomVisualFactory(() => RunButtonView));
            // The section is titled Pins when a valid pin map file is loaded and uses the channel
            // heading otherwise; both cases share the pin selection header visual.
            builder.AddCustomSection(PinMapService.FileIsValid ? InstrumentFramework.Resources.Strings.Pins : Resources.Strings.ChannelHeader, null, new CustomVisualFactory(CreatePinSelectionHeaderSection));
            if (PinMapService.FileIsValid)
            {
                // The hidden pin count text is added only in pin-aware mode, the only mode where
                // mapped channels can be hidden.
                AddHiddenPinCountsTextBlock(builder);
            }

            return builder.ViewModelAttributes;
        }

        public override IEnumerable<IViewModelAttribute> CreateSettingsPanelViewModelAttributes()
        {
            var builder = new SettingsPanelViewModelAttributeBuilder(Instrument);

            // A valid pin map hands layout to the pin-aware builder; otherwise channels are
            // grouped under device headings.
            if (PinMapService.FileIsValid)
            {
                CreateSettingsPanelViewModelAttributesForPinAware(builder);
            }
            else
            {
                AddChannelsSectionToSettingsPanel(builder);
            }

            return builder.ViewModelAttributes;
        }

        private FrameworkElement CreatePinSelectionHeaderSection()
        {
            return new PinSelectionHeaderView { DataContext = _pinSelectionHeaderViewModel };
        }

        protected override void UpdateForPinAware()
        {
            _pinSelectionHeaderViewModel.UpdateForPinAware();
        }

        protected override bool IsPinAwareChannelIdle(IChannel channel)
        {
            if (channel.Enabled.CurrentValue)
            {
                
                // An enabled channel counts as idle only if its output is off. The lifted !
                // returns null for a non-Channel, and ?? turns that null into false, so an enabled
                // channel of another type is never idle.
                return !(channel as Channel)?.OutputEnabled.CurrentValue ?? false;

            }

            // A disabled channel is always treated as idle.
            return true;
        }

        public override IReadOnlyDictionary<string, InstrumentPanelsTierTwoHostInformation> CollectTierTwoInformation()
        {
            string tierTwoWindowTitle = PinMapService.FileIsValid
                ? InstrumentPanelsTierTwo.TierTwoWindowTitleForPins
                : InstrumentPanelsTierTwo.TierTwoWindowTitleForChannels;

            // Returns exactly one tier-two window, keyed by the channel settings identifier, whose
            // title depends on whether a pin map is loaded.
            return new Dictionary<string,InstrumentPanelsTierTwoHostInformation>
            {
                {
                    Constants.ChannelSettingsTierTwoWindowIdentifier,
                    new InstrumentPanelsTierTwoHostInformation(CreateTierTwoListItemsForChannels(), InstrumentPanelsTierTwoMode.Document, tierTwoWindowTitle, null, -2, -2, null)
                }
            };
        }

        public override IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectAuxiliaryTierTwoCommandSources()
        {
            return Enumerable.Empty<InstrumentPanelsAuxiliaryTierTwoCommandSource>();
        }
        
        public override FrameworkElement CreateHeaderPanelCustomSection()
        {
            return new CustomHeaderView(new BaseInstrumentHeaderViewModel(this));
        }

        public override void OnChangeAttributes(IInstrument instrument, IReadOnlyCollection<IAttribute> attributes)
        {
            // The base handler runs first, so its updates are complete before capture is enabled
            // and the local refreshes below run.
            base.OnChangeAttributes(instrument, attributes);
            _canCapture = true;
            if (attributes.Contains(InstrumentMemento.FGenOutputMode))
            {
                // Re-registers output mode attributes only if a visualization has already been
                // created.
                VisualizationViewModel?.RegisterFgenModeAttributes(InstrumentMemento.Channels);
            }

            var booleanAttributes = attributes.OfType<IBooleanAttribute>();
            if (booleanAttributes.Any())
            {
                // The hidden pin count text changes only when a hidden mapped channel's Enabled
                // flag changes or its OutputEnabled flag changes. Only those two changes raise the
                // notification; other boolean changes are ignored.
                if (HiddenMappedPinAwareChannels.Any(ch => booleanAttributes.Contains(ch.Enabled))
                    || HiddenMappedPinAwareChannels.OfType<Channel>().Any(ch => booleanAttributes.Contains(ch.OutputEnabled)))
                {
                    NotifyPropertyChanged(nameof(HiddenPinCountsText));
                }
            }
        }

        #endregion

        #region Source-specific ViewModel Methods

        public FrameworkElement CreateSendSoftwareTriggerButton(ITriggerConfiguration triggerConfiguration)
        {
            // Execution sends true through the channel's SendSoftwareTrigger update action; the
            // button is enabled only while that attribute reports Available.
            var command = new RelayCommand(
                o => Instrument.UpdateHardwareWithAction(triggerConfiguration.SendSoftwareTrigger.CreateUpdateAction(true)),
                (o) => triggerConfiguration.SendSoftwareTrigger.Available);

            var button = new ShellButton
            {
                Style = (Style)Instrument.Resources[NationalInstruments.InstrumentFramework.Controls.Constants.PanelsTierTwoButtonStyle],
                Content = Resources.Strings.SendSoftwareTrigger,
                Command = command
            };

            return button;
        }
        #endregion

        #region Protected Methods
        protected override IEnumerable<IMenuItem> CollectInstrumentSpecificContextMenuItems(object commandParameter)
        {
            MenuBuilder menuBuilder = new MenuBuilder();
            // Adds a Run/Stop item bound to the same command as the run button, followed by a
            // separator.
            menuBuilder.AddMenu(MenuItemFactory.CreateMenuItem(_runButtonViewModel.RunStopCommand, NationalInstruments.InstrumentFramework.Resources.Strings.RunStop, 0.2, this));
            menuBuilder.AddMenu(MenuItemFactory.CreateSeparator(0.299));

            return menuBuilder.MenuItems;
        }

        protected override IEnumerable<IMenuItem> CollectInstrumentSpecificDynamicMenuItems(object commandParameter)
        {
            return Enumerable.Empty<IMenuItem>();
        }

        protected override IModelAttributeActionList CreateModelAttributeActionList()
        {
            // By default a changed attribute only raises property changed; run/stop content and
            // debug state each get a dedicated handler as well.
            var modelAttributeActions = AttributeActionListFactory.CreateModelAttributeActionList(NotifyPropertyChanged);
            modelAttributeActions.Add(InstrumentMemento.RunStopContent, OnRunStopContentChanged);
            modelAttributeActions.Add(InstrumentMemento.DebugConfiguration.InstrumentDebugState, UpdateOperatingModesBasedOnInstrumentDebugStatus);
            return modelAttributeActions;
        }

        protected override IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            // Switching the output mode is the only change that rebuilds the layout.
            return new[]
            {
                InstrumentMemento.FGenOutputMode
            };
        }

        protected override void AddSettingsPanelViewModelAttributesForChannelForPinAware(ISettingsPanelViewModelAttributeBuilder builder, IChannel channel, bool showBlockSeparator)
        {
            // Assumes every pin-aware channel is an Fgen Channel; channels without an active
            // output mode get no settings rows.
            var fgenChannel = (Channel)channel;
            if (fgenChannel.SupportsActiveFgenOutputMode)
            {
                fgenChannel.AddTierOneSettingsPanelViewModelAttributesForChannel(builder, showBlockSeparator, this, _channelViewModelManager.GetChannelViewModelForChannel(channel));
            }
        }

        #endregion
        #region Private Methods

        private void OnRunStopContentChanged()
        {
            // Copies the memento's run/stop text, as a string, into the run button's view model.
            _runButtonViewModel.RunStopContent = InstrumentMemento.RunStopContent.CurrentValueAsString;
        }

        private IEnumerable<IInstrumentPanelsTierTwoListItem> CreateTierTwoListItemsForChannels()
        {
            // Only channels that support an active output mode appear in tier two.
            var channelItems = InstrumentMemento.Channels.OfType<Channel>().Where(channel => channel.SupportsActiveFgenOutputMode);
            // With a pin map, the channels are filtered by the pin-aware rule and cast back to
            // Channel. Each remaining channel becomes a list item labelled with its alias. ToList
            // materializes the items once.
            return (PinMapService.FileIsValid
                ? GetFilteredChannelsForTierTwoForPinAware(channelItems).Cast<Channel>()
                : channelItems).Select(channel => channel.CreateTierTwoListItemForChannel(channel.Alias.CurrentValue, this, _channelViewModelManager.GetChannelViewModelForChannel(channel))).ToList();
        }

        private void AddChannelsSectionToSettingsPanel(SettingsPanelViewModelAttributeBuilder builder)
        {
            // Starting from an empty name means the first channel always differs and so always
            // gets a heading.
            string currentDeviceName = String.Empty;
            bool currentDeviceHasSettingsPanelAttributes = false;
            var channels = InstrumentMemento.Channels.OfType<Channel>().Where(channel => channel.SupportsActiveFgenOutputMode).ToList();
            // This code depends on all channels for the same device being contiguous in the list of channels.
            for (int currentChannel = 0; currentChannel < channels.Count; currentChannel++)
            {
                var fgenChannel = channels[currentChannel];
                string fgenChannelDeviceName = fgenChannel.Source.CurrentValue.GetDeviceNameFromChannelSource();
                if (currentDeviceName != fgenChannelDeviceName)
                {
                    currentDeviceName = fgenChannelDeviceName;
                    // For channels Dev1/0, Dev1/1 and Dev2/0, headings go before Dev1/0 and Dev2/0
                    // only. The third argument is true only for the first heading.
                    AddDeviceHeadingToSettingsPanel(builder, fgenChannel, !currentDeviceHasSettingsPanelAttributes, String.Empty);
                    currentDeviceHasSettingsPanelAttributes = true;
                }
                bool hasNextChannelOnSameDevice = false;
                // The last channel in the list never has a following channel, so its flag stays
                // false.
                if (currentChannel + 1 < channels.Count)
                {
                    var nextChannel = channels[currentChannel + 1];
                    // Continuing the example above, the flag is true for Dev1/0 and false for
                    // Dev1/1 and Dev2/0.
                    hasNextChannelOnSameDevice = fgenChannel.Source.CurrentValue.GetDeviceNameFromChannelSource() == nextChannel.Source.CurrentValue.GetDeviceNameFromChannelSource();
                }
                fgenChannel.AddTierOneSettingsPanelViewModelAttributesForChannel(builder, hasNextChannelOnSameDevice, this, _channelViewModelManager.GetChannelViewModelForChannel(fgenChannel));
            }
        }

        private void UpdateOperatingModesBasedOnInstrumentDebugStatus()
        {
            // In DAQmx monitor mode, operating modes are left untouched.
            if (InstrumentMemento.MonitorMode.CurrentValue == MonitorMode.DAQmx)
            {
                return;
            }

            foreach (var channel in InstrumentMemento.HardwareChannels)
            {
                ((Channel)channel).UpdateOperatingModeList(InstrumentMemento.DebugConfiguration.InstrumentDebugState.CurrentValue == Debug.InstrumentDebugState.Neither);
            }
        }

        #endregion
    }
}
