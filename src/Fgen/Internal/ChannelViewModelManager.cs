/*
 * Keeps one ChannelViewModel for each channel in the instrument's channel collection. The
 * constructor subscribes to channel collection changes and to the finalize notice. Added or
 * updated channels get new view models, removed channels are matched by name, unregistered and
 * dropped, and FinalizeViewModel ends the collection subscription.
 */
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
	internal sealed class ChannelViewModelManager : IChannelCollectionObserver, IFinalizeViewModelObserver
	{
		public ChannelViewModelManager(InstrumentViewModel instrumentViewModel)
		{
			_instrumentViewModel = instrumentViewModel;
			_instrumentViewModel.AddFinalizeObserver(this);
			_instrumentViewModel.Instrument.AddChannelCollectionObserver(this);		
		}

		public IEnumerable<ChannelViewModel> ChannelViewModels => _channelViewModels;

		public ChannelViewModel GetChannelViewModelForChannel(IChannel channel)
		{
			// Single throws unless exactly one view model has the channel's current name, so
			// channel names must be unique and present.
			return _channelViewModels.Single(cvm => cvm.Name == channel.Name.CurrentValue);
		}

	    public void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
		{
			CreateChannelViewModels(channels);
		}

		public void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
		{
			foreach (var channel in channels)
			{
				var channelViewModel = _channelViewModels.Single(cvm => cvm.Name == channel.Name.CurrentValue);
                // Action lists are unregistered before the view model is dropped, so the
                // instrument view model does not keep calling into a removed channel.
                channelViewModel.UnregisterAttributeActionLists();
				_channelViewModels.Remove(channelViewModel);			
			}
	    }

		public void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
		{
			CreateChannelViewModels(channels);
		}

		public void FinalizeViewModel()
		{
			_instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
		}

		private void CreateChannelViewModels(IEnumerable<IChannel> channels)
		{
			foreach (var channel in channels)
			{
				// The cast requires each channel to be the concrete Channel type.
				var channelViewModel = new ChannelViewModel((Channel)channel, _instrumentViewModel);				
				_channelViewModels.Add(channelViewModel);
			}
			// Collections are reset once after the whole batch is added, and only if a
			// visualization view model exists.
			_instrumentViewModel.VisualizationViewModel?.ResetCollections();
		}

		private readonly InstrumentViewModel _instrumentViewModel;
		private readonly IList<ChannelViewModel> _channelViewModels = new List<ChannelViewModel>();
	}
}
