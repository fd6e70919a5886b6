/*
 * Drives the waveform preview graph for the instrument's channels. It watches channels being
 * added, removed and updated. For each channel it registers an attribute action list with the
 * instrument view model, and that list regenerates the previews when the output mode, output
 * enable, debug state or waveform attributes change. Previews are rebuilt for all channels in the
 * memento at once, requesting 100 points each, into a notifying collection the view binds to. A
 * per-channel lookup keeps each registered list so it can be removed before replacement or when
 * its channel goes away.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.InstrumentFramework.Controls;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class VisualizationViewModel : BaseViewModel,
        IChannelCollectionObserver,
        IFinalizeViewModelObserver
    {
        public VisualizationViewModel(InstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
            // The vertical axis starts at -1 to 1 until a new range is assigned.
            _verticalAxisRange = new Range<double>(-1.0, 1.0);

            // Registering as a finalize observer lets FinalizeViewModel detach this object from
            // the channel collection.
            _instrumentViewModel.AddFinalizeObserver(this);
            _instrumentViewModel.Instrument.AddChannelCollectionObserver(this);
        }

        public IEnumerable<IPlotViewModel> PlotViewModels
        {
            get { return ChannelViewModels.Select(o => o.PlotViewModel); }
        }

        public IEnumerable<IPlotVisibilityItemViewModel> PlotVisibilityItemsSource
        {
            get
            {
                return ChannelViewModels.Cast<IPlotVisibilityItemViewModel>();
            }
        }

        public IRange VerticalAxisRange
        {
            get { return _verticalAxisRange; }
            set
            {
                // A change is raised only when the new range differs from the current one.
                if (_verticalAxisRange != value)
                {
                    _verticalAxisRange = value;
                    NotifyPropertyChanged(nameof(VerticalAxisRange));
                }
            }
        }

        public NotifyingCollection<AnalogWaveform<double>> WaveformData
        {
            get { return _waveformData; }
        }

        private IEnumerable<ChannelViewModel> ChannelViewModels
        {
            get { return _instrumentViewModel.ChannelViewModelManager.ChannelViewModels; }
        }

        public void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UpdateViewModelPropertiesForChannels(channels);
        }

        /// <summary>
        /// The graph is cleared first, then each removed channel's action list is unregistered. A
        /// channel that was never registered makes the indexer throw KeyNotFoundException, and a
        /// non-Channel item throws InvalidCastException. The final refill covers only the channels
        /// still in the memento.
        /// </summary>
        public void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            ResetCollections();

            foreach (Channel channel in channels)
            {
                _instrumentViewModel.RemoveAttributeActionList(_channelViewModelAttributeActionListLookup[channel]);
                _channelViewModelAttributeActionListLookup.Remove(channel);
            }

            UpdateWaveformData();
        }

        public void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UpdateViewModelPropertiesForChannels(channels);
        }

        public void FinalizeViewModel()
        {
            _instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
        }

        /// <summary>
        /// The list's notifications are raised through NotifyPropertyChanged. Its entries decide
        /// which attribute changes repaint this channel's preview.
        /// </summary>
        public IViewModelAttributeActionList CollectAttributeNotificationList(Channel channel)
        {
            IViewModelAttributeActionList attributeNotificationList =
                AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);

            // FGenOutputMode is registered twice: one action clears the waveforms and the other
            // rebuilds them.
            attributeNotificationList.Add(_instrumentViewModel.InstrumentMemento.FGenOutputMode,
                () =>
                {
                    WaveformData.Clear();
                });

            attributeNotificationList.Add(channel.OutputEnabled,
                UpdateWaveformData);

            attributeNotificationList.Add(_instrumentViewModel.InstrumentMemento.FGenOutputMode,
                UpdateWaveformData);

            attributeNotificationList.Add(_instrumentViewModel.InstrumentMemento.DebugConfiguration.InstrumentDebugState, UpdateWaveformData);

            // The channel's active configuration decides which of its attributes affect the
            // preview, so the list must be rebuilt when that configuration changes.
            foreach (var attribute in channel.ActiveConfiguration.AttributesRequiringWaveformUpdate)
            {
                attributeNotificationList.Add(attribute, UpdateWaveformData);
            }

            return attributeNotificationList;
        }

        /// <summary>
        /// Clearing the data and raising change notifications for all three collections makes the
        /// bindings re-read them.
        /// </summary>
        public void ResetCollections()
        {
            ClearGraph();
            NotifyPropertyChanged(nameof(WaveformData));
            NotifyPropertyChanged(nameof(PlotViewModels));
            NotifyPropertyChanged(nameof(PlotVisibilityItemsSource));
        }

        /// <summary>
        /// After an output-mode change, each channel's view model is told first, then its action
        /// list is rebuilt against the new active configuration. The indexer requires the channel
        /// to be registered already, unlike RegisterAttributeNotificationListsForChannels, which
        /// also handles first-time registration.
        /// </summary>
        public void RegisterFgenModeAttributes(IEnumerable<IChannel> channels)
        {
            foreach (Channel channel in channels)
            {
                _instrumentViewModel.ChannelViewModelManager.GetChannelViewModelForChannel(channel).OnFgenModeChanged();

                _instrumentViewModel.RemoveAttributeActionList(_channelViewModelAttributeActionListLookup[channel]);

                var attributeNotificationList = CollectAttributeNotificationList(channel);
                _channelViewModelAttributeActionListLookup[channel] = attributeNotificationList;

                _instrumentViewModel.AddAttributeActionList(_channelViewModelAttributeActionListLookup[channel]);
            }
        }

        private static AnalogWaveform<double> GetGraphableWaveform(Channel channel)
        {
            // The preview is requested at NumberOfPoints (100) points. Some configurations return
            // a different length.
            double[] waveformData = channel.ActiveConfiguration.GenerateWaveformPreview(channel, NumberOfPoints);
            var graphableWaveform = new AnalogWaveform<double>(0);
            graphableWaveform.Append(waveformData);
            return graphableWaveform;
        }

        private void RegisterAttributeNotificationListsForChannels(IEnumerable<IChannel> channels)
        {
            foreach (Channel channel in channels)
            {
                // Any list already registered for the channel is removed first, so a repeated
                // update never leaves two lists acting on one channel.
                if (_channelViewModelAttributeActionListLookup.TryGetValue(channel, out var registeredList))
                {
                    _instrumentViewModel.RemoveAttributeActionList(registeredList);
                }

                var attributeNotificationList = CollectAttributeNotificationList(channel);
                _channelViewModelAttributeActionListLookup[channel] = attributeNotificationList;
                _instrumentViewModel.AddAttributeActionList(attributeNotificationList);
            }
        }

        private void UpdateWaveformData()
        {
            // One waveform is built per memento channel, in memento order, whichever channels
            // triggered the update.
            var channels = _instrumentViewModel.InstrumentMemento.Channels.ToList();
            var graphableWaveforms = new List<AnalogWaveform<double>>(channels.Count);
            graphableWaveforms.AddRange(channels.Select(channel => GetGraphableWaveform((Channel)channel)));

            // An empty collection is filled with AddRange. Otherwise the span from 0 to the
            // current Count is handed to ReplaceRange with the new list. For example, three old
            // waveforms and two channels pass ReplaceRange(0, 3, two waveforms).
            if (_waveformData.Count == 0)
            {
                WaveformData.AddRange(graphableWaveforms);
            }
            else
            {
                WaveformData.ReplaceRange(0, WaveformData.Count, graphableWaveforms);
            }
        }
        
        /// <summary>
        /// Action lists are registered before the graph is reset and refilled, so later attribute
        /// changes on these channels also refresh the preview.
        /// </summary>
        private void UpdateViewModelPropertiesForChannels(IEnumerable<IChannel> channels)
        {
            RegisterAttributeNotificationListsForChannels(channels);
            
            ResetCollections();
            UpdateWaveformData();
        }

        private void ClearGraph()
        {
            _waveformData.Clear();
        }

        private readonly InstrumentViewModel _instrumentViewModel;
        private IRange _verticalAxisRange;
        private const int NumberOfPoints = 100;
        private readonly IDictionary<Channel, IViewModelAttributeActionList> _channelViewModelAttributeActionListLookup
            = new Dictionary<Channel, IViewModelAttributeActionList>();
        private readonly NotifyingCollection<AnalogWaveform<double>> _waveformData
            = new NotifyingCollection<AnalogWaveform<double>>();
    }
}
