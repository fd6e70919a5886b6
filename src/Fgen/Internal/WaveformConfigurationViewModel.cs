/*
 * Connects a channel's active waveform configuration to its views. One file path view model is
 * built from that configuration's file path and supported extensions, and two file path views are
 * created on it lazily. The indicator view of channel attributes is rebuilt on every read.
 * UnregisterAttributeActionLists releases the file path model and the most recent indicator view.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{

    /// <summary>
    /// A class that contains the view model members of the configuration that control a waveform. This is a bridge between the waveform configuration object and the view, and contains helper methods/ wrappers around public members of that configuration
    /// </summary>
    internal sealed class WaveformConfigurationViewModel : BaseViewModel
    {

        // Stored - Fields
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly Channel _channel;
        private TierOneIndicatorForTierTwoWithLabelsView _tierOneIndicatorForTierTwo;
        private FilePathView _filePathViewForTierOne;
        private FilePathView _filePathViewForTierTwo;

        public WaveformConfigurationViewModel(Channel channel, InstrumentViewModel instrumentViewModel)
        {
            // The file path model is built from the configuration that is active at construction
            // time.
            FilePathViewModel = new FilePathViewModel(instrumentViewModel, channel.ActiveConfiguration.WaveformFilePath, channel.ActiveConfiguration.SupportedFileExtensions);
            _channel = channel;
            _instrumentViewModel = instrumentViewModel;
        }

        // Internal - Properties
        public FilePathView FilePathViewForTierOne => _filePathViewForTierOne
                                                      ?? (_filePathViewForTierOne =
                                                          new FilePathView(FilePathViewModel, false));
        /// <summary>
        /// Both views share FilePathViewModel and differ only in the boolean passed in. Each is
        /// created on first read and reused afterwards.
        /// </summary>
        public FilePathView FilePathViewForTierTwo => _filePathViewForTierTwo
                                                      ?? (_filePathViewForTierTwo =
                                                          new FilePathView(FilePathViewModel, true));

        public TierOneIndicatorForTierTwoWithLabelsView TierOneIndicatorForTierTwoView
        {
            get
            {
                // Each read creates a new view, so the previous one is unregistered first and only
                // the latest one stays registered.
                _tierOneIndicatorForTierTwo?.UnregisterAttributeNotificationLists();
                var attributes = new List<IAttribute>()
                {
                    _channel.CustomLoadImpedance,
                    _channel.OutputImpedance
                };
                //adding special case for StandardWaveformConfiguration

                if (_channel.ActiveConfiguration is StandardWaveformConfiguration standardWaveformConfiguration)
                {
                    // This check runs on every read, so reading the property again after the
                    // function changes gives an updated attribute list. The list has two or three
                    // entries.
                    if (standardWaveformConfiguration.Function.CurrentValue == Function.Square)
                    {
                        attributes.Add(standardWaveformConfiguration.DutyCycle);
                    }
                }

                var viewModel = new TierOneIndicatorForTierTwoWithLabelsViewModel(_instrumentViewModel,attributes);
                // The view is kept so the next read or UnregisterAttributeActionLists can
                // unregister it.
                _tierOneIndicatorForTierTwo = new TierOneIndicatorForTierTwoWithLabelsView(viewModel);
                return _tierOneIndicatorForTierTwo;
            }
        }

        /// <summary>
        /// Lets the user enter the waveform file
        /// </summary>
        public FilePathViewModel FilePathViewModel { get; }


        public void UnregisterAttributeActionLists()
        {
            FilePathViewModel.UnregisterAttributeActionLists();
            // The null check is needed because no indicator exists until
            // TierOneIndicatorForTierTwoView has been read.
            _tierOneIndicatorForTierTwo?.UnregisterAttributeNotificationLists();
        }
    }
}
