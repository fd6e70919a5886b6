/*
 * Models a waveform-generator instrument: an output-mode attribute, a run/stop attribute, a
 * configuration-complete flag and a channel set that users cannot grow, shrink or toggle. The
 * output mode comes from live driver queries when debugging is on, or from device capabilities
 * otherwise. Both paths get their display strings from one shared map. Configuration completeness
 * is checked by a per-mode predicate chosen from a dictionary built in the constructor, and the
 * observer is told only when the flag turns false. Serialization exchanges the mode first and then
 * the channels.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.Resources;
using System.Collections.Generic;
using System.Linq;
using Attribute = NationalInstruments.InstrumentFramework.Internal.Attribute;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class InstrumentMemento : BaseInstrumentMemento
    {
        /// <summary>
        /// Shared value-to-display-string map. Every mode passed to UpdateFgenOutputModeAttribute
        /// must be a key here, or the indexer there throws KeyNotFoundException.
        /// </summary>
        private static readonly IDictionary<FGenOutputMode, string> _uIStringForFGenOutputMode = new Dictionary<FGenOutputMode, string>
        {
            { Fgen.FGenOutputMode.StandardWaveform, NationalInstruments.InstrumentFramework.Fgen.Resources.Strings.StandardWaveform },
            { Fgen.FGenOutputMode.ArbitraryWaveform, NationalInstruments.InstrumentFramework.Fgen.Resources.Strings.ArbitraryWaveform }
        };

        public const Function DefaultChannelFunctionType = Function.Sine;
        
        /// <summary>
        /// Channel names use this fixed, unlocalized format, while aliases use the localized
        /// ChannelNameFormat resource, so names do not change with the UI language.
        /// </summary>
        private const string UnlocalizedChannelNameFormat = "Channel {0}"; 

        private readonly IDeviceManager _deviceManager;
        private readonly CompositeDeviceCapabilities _compositeDeviceCapabilities;
        private readonly DeviceDiscoveryNotificationFilter _notificationFilter;
        private readonly IReadOnlyDictionary<FGenOutputMode, System.Func<bool>> _isInstrumentConfigurationCompleteForFgenOutputMode;

        public InstrumentMemento(
            IDeviceManager deviceManager,
            IChannelQueueManager channelQueueManager,
            IDriverAttributeFactory driverAttributeFactory,
            INameValidator nameValidator,
            IQueryService instrumentServices)
            : base(
                NationalInstruments.InstrumentFramework.Fgen.Resources.Strings.WaveformGenerator,
                InstrumentFramework.MonitorMode.Enabled,
                channelQueueManager, 
                new EmptyDisplaySettings(), 
                new DebugConfiguration(), 
                driverAttributeFactory,
                nameValidator, 
                instrumentServices, 
                deviceManager)
        {
            _deviceManager = deviceManager;
            _compositeDeviceCapabilities = new CompositeDeviceCapabilities(deviceManager);
            RunStopContent = CreateRunStopContentAttribute(Internal.RunStopContent.Run);
            // The mode starts as StandardWaveform. It is read-only in monitor mode and refreshed
            // on device discovery.
            FGenOutputMode = AttributeFactory.CreateEnumCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.DeviceDiscovery, new HelpSource("Fgen.Mode"), _uIStringForFGenOutputMode, Fgen.FGenOutputMode.StandardWaveform);
            IsInstrumentConfigurationComplete = CreateIsInstrumentConfigurationCompleteAttribute();
            // Device events pass the filter only when a device name appears in the channel
            // collection, and each passing event is given the behavior from
            // GetUpdateBehaviorForDeviceDiscoveryEvent.
            _notificationFilter = new DeviceDiscoveryNotificationFilter(IsDeviceNamePresentInChannelCollection, GetUpdateBehaviorForDeviceDiscoveryEvent);
            // Both modes get a predicate, so the lookup in
            // UpdateIsInstrumentConfigurationCompleteAttribute throws only if FGenOutputMode holds
            // some other value.
            _isInstrumentConfigurationCompleteForFgenOutputMode = new Dictionary<FGenOutputMode, System.Func<bool>> 
            { 
                { Fgen.FGenOutputMode.StandardWaveform, IsConfigurationCompleteInStandardWaveformMode }, 
                { Fgen.FGenOutputMode.ArbitraryWaveform, IsConfigurationCompleteInArbitraryWaveformMode } 
            };
        }

        public IEnumAttribute<FGenOutputMode> FGenOutputMode { get; }
        public IEnumAttribute<RunStopContent> RunStopContent { get; }
        public IBooleanAttribute IsInstrumentConfigurationComplete { get; }
        public override bool CanAddChannel => false;
        public override bool CanRemoveChannel => false;
        public override bool CanEnableDisableChannel => false;
        public override string ChannelType => NationalInstruments.InstrumentFramework.Resources.Strings.Output;
        public override int PreferredNumberOfChannels => 32;
        protected override string ChannelNameFormat => UnlocalizedChannelNameFormat;
        protected override string ChannelAliasFormat => NationalInstruments.InstrumentFramework.Fgen.Resources.Strings.ChannelNameFormat;
        protected override IEnumerable<IDeviceDiscoveryObserver> DeviceDiscoveryObservers => HardwareChannels;
        protected override IDeviceDiscoveryNotificationFilter FilterForDeviceEvents => _notificationFilter;
        /// <summary>
        /// A channel counts as active when its active configuration's operation mode is anything
        /// but None. The query is re-evaluated on every enumeration, so it always reflects current
        /// channel state.
        /// </summary>
        private IEnumerable<Channel> ActiveChannels => Channels.Cast<Channel>().Where(channel => channel.ActiveConfiguration.OperationMode.CurrentValue != OperationMode.None);

        public override void OnChannelsAdded(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation)
        {
            // Both adding and removing re-derive device presence from the whole device list, not
            // from the changed channels alone.
            UpdateDevicePresenceForChannels(deviceListInformation);
        }

        public override void OnChannelsRemoved(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation)
        {
            UpdateDevicePresenceForChannels(deviceListInformation);
        }

        public override void OnChannelsRelinked(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation, string oldDeviceName, string newDeviceName)
        {
            // Intentional no-op
        }
       
        public void UpdateAndCoerceFgenOutputModeAttribute(IDriverOperations driverOperations)
        {
            // Any debug state other than Off takes the driver-query path.
            if (DebugConfiguration.InstrumentDebugState.CurrentValue != InstrumentDebugState.Off)
            {
                UpdateFgenOutputModeForDebugMode(driverOperations);
            } else
            {
                UpdateFgenOutputModeForStandaloneMode();
            }
        }

        public void UpdateOtherChannelAliasAttributes()
        {
            // Only channels whose arbitrary engine runs in Dual mode are linked to a partner.
            var dualEngineChannels = Channels.Cast<Channel>().Where(channel => channel.ArbEngineMode.CurrentValue == ArbEngineMode.Dual).ToList();
            if (!dualEngineChannels.Any())
            {
                return;
            }

            // Channels are grouped by the device name taken from their source. Each group must
            // hold at least two channels, and only the first two, in enumeration order, receive
            // each other's alias.
            var dualEngineChannelGroups = dualEngineChannels
                .GroupBy(channel => channel.Source.CurrentValue.GetDeviceNameFromChannelSource());
            foreach (var group in dualEngineChannelGroups)
            {
                var channelPair = new List<Channel>();
                foreach (var groupItem in group)
                {
                    channelPair.Add(groupItem);
                }

                channelPair[0].OtherChannelAlias.CurrentValue = channelPair[1].Alias.CurrentValue;
                channelPair[1].OtherChannelAlias.CurrentValue = channelPair[0].Alias.CurrentValue;
            }
        }

        public void UpdateIsInstrumentConfigurationCompleteAttribute(IInstrumentConfigurationStatusObserver instrumentConfigurationStatusObserver)
        {
            // The cast exposes Changed, which the interface lacks. Changed is read after the
            // assignment, so the observer fires only on a change to false. For example, true to
            // false notifies, while false to false does not.
            var isInstrumentConfigurationCompleteAttribute = (Attribute<bool>)IsInstrumentConfigurationComplete;
            IsInstrumentConfigurationComplete.CurrentValue = _isInstrumentConfigurationCompleteForFgenOutputMode[FGenOutputMode.CurrentValue]();
            if (isInstrumentConfigurationCompleteAttribute.Changed && !isInstrumentConfigurationCompleteAttribute.CurrentValue)
            {
                instrumentConfigurationStatusObserver.OnInstrumentConfigurationIncomplete(this);
            }
        }

        protected override void ExchangeMementoConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            var customLexicon = (ConfigurationLexicon)lexicon;

            // The same call serves import and export through the export flag. The mode is
            // exchanged before the channels.
            lexicon.ExchangeConfiguration(container, customLexicon.FgenOutputMode, FGenOutputMode, export);
            lexicon.ExchangeConfiguration(container, lexicon.Channels, Channels.Cast<Channel>().ToList(), export, ChannelQueueManager);
        }       

        protected override IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return new List<IAttribute>
            {
                FGenOutputMode,
                RunStopContent,
                IsInstrumentConfigurationComplete
            };
        }

        /// <summary>
        /// Every channel receives the shared composite capabilities and the same FGenOutputMode
        /// attribute instance, so channels read the instrument's current mode directly.
        /// </summary>
        protected override IChannel CreateChannel(string name, string alias, int channelIndex, IChannelCollection channelCollection, IChannelSpecification specification)
        {
            var constructorParameters = new HardwareChannelConstructorParameters<IDeviceCapabilities>(
                name, 
                alias,
                specification.Source, 
                channelIndex, 
                channelCollection, 
                NameValidator, 
                specification.ProductIdentifier, 
                specification.DevicePresence, 
                _compositeDeviceCapabilities, 
                InstrumentServices);
            return new Channel(constructorParameters, FGenOutputMode, ChosenSite);
        }

        protected override void UpdateAttributeAccessInternal(bool initialize)
        {
            // Each call, initial or not, refreshes the controller-mode access of every channel.
            UpdateInactiveInControllerModeAccessForChannels();
        }

        /// <summary>
        /// The attribute is always read-write, is updated internally and starts at the given state.
        /// The constructor passes Run.
        /// </summary>
        private static IEnumAttribute<RunStopContent> CreateRunStopContentAttribute(RunStopContent defaultState)
        {
            var displayNames = new Dictionary<RunStopContent, string>
            {
                {Internal.RunStopContent.Run, NationalInstruments.InstrumentFramework.Resources.Strings.Run},
                {Internal.RunStopContent.Stop, NationalInstruments.InstrumentFramework.Resources.Strings.Stop}
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.Internal,
                new HelpSource("Fgen.RunStopContent"),
                displayNames, 
                defaultState);
        }

        /// <summary>
        /// The flag is always read-only and defaults to true, so a new instrument reports complete
        /// until the first update recomputes it.
        /// </summary>
        private static IBooleanAttribute CreateIsInstrumentConfigurationCompleteAttribute()
        {
            return AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                 UpdateBehavior.AlwaysProcess,
                new HelpSource("Fgen.IsInstrumentConfigurationComplete"),
                true);
        }
       
        /// <summary>
        /// The device list is ignored: every event that passes the filter requests a device
        /// display-name update.
        /// </summary>
        private static UpdateBehavior GetUpdateBehaviorForDeviceDiscoveryEvent(IEnumerable<DeviceIdentifier> devicesInvolvedInDiscoveryEvent)
        {
            return UpdateBehavior.RequiresDeviceDisplayNameUpdate;
        }

        /// <summary>
        /// Standard mode is incomplete only when an active channel has a standard configuration set
        /// to UserDefined and its waveform file path has an error. Other configuration types are
        /// skipped by OfType. With no active channels the result is true.
        /// </summary>
        private bool IsConfigurationCompleteInStandardWaveformMode()
        {
            return !ActiveChannels.Select(channel => channel.ActiveConfiguration)
                .OfType<Internal.StandardWaveformConfiguration>()
                .Where(config => config.Function.CurrentValue == Function.UserDefined)
                .Any(config => config.WaveformFilePath.HasError());
        }

        /// <summary>
        /// Arbitrary mode checks the waveform file path of every active channel, whatever its
        /// function. Any error makes the configuration incomplete.
        /// </summary>
        private bool IsConfigurationCompleteInArbitraryWaveformMode()
        {
            return !ActiveChannels.Any(channel => channel.ActiveConfiguration.WaveformFilePath.HasError());
        }

        private void UpdateFgenOutputModeForStandaloneMode()
        {
            // Standard waveform is always offered without the driver.
            var supportedFGenOutputModes = new List<FGenOutputMode>
            {
                Fgen.FGenOutputMode.StandardWaveform
            };

            foreach (var channel in Channels)
            {
                // Arbitrary is added at most once. The loop stops at the first channel whose
                // device reports arbitrary-mode capabilities, and the current mode value is passed
                // through unchanged.
                if (_compositeDeviceCapabilities.ArbitraryWaveformModeCapabilities(channel.SourceIdInfo) != null)
                {
                    supportedFGenOutputModes.Add(Fgen.FGenOutputMode.ArbitraryWaveform);
                    break;
                }
            }

            UpdateFgenOutputModeAttribute(supportedFGenOutputModes, FGenOutputMode.CurrentValue);
        }

        private void UpdateFgenOutputModeForDebugMode(IDriverOperations driverOperations)
        {
            var supportedFGenOutputModes = new List<FGenOutputMode>
            {
                Fgen.FGenOutputMode.StandardWaveform
            };
            var currentFGenOutputMode = Fgen.FGenOutputMode.StandardWaveform;
            // Only channels the driver reports as enabled decide the mode.
            var configuredChannels = Channels.Where(channel => driverOperations.QueryChannelEnabled(channel.SourceIdInfo)).ToList();

            // The Any check is needed because All is true on an empty list. For example, two
            // enabled channels both in Arbitrary give Arbitrary; if one is in another mode, or
            // none is enabled, Standard is offered and selected.
            if (configuredChannels.Any() && configuredChannels.Select(channel => driverOperations.QueryOperationMode(channel.SourceIdInfo)).All(operationMode => operationMode == OperationMode.Arbitrary))
            {
                // In this case Standard is dropped, so Arbitrary is the only value offered.
                supportedFGenOutputModes = new List<FGenOutputMode> { Fgen.FGenOutputMode.ArbitraryWaveform };
                currentFGenOutputMode = Fgen.FGenOutputMode.ArbitraryWaveform;
            }

            UpdateFgenOutputModeAttribute(supportedFGenOutputModes, currentFGenOutputMode);
        }

        private void UpdateFgenOutputModeAttribute(IEnumerable<FGenOutputMode> supportedFGenOutputModes, FGenOutputMode currentFGenOutputMode)
        {
            // The supported modes become a value-to-display-string dictionary, which replaces the
            // attribute's allowed values together with its current value.
            FGenOutputMode.UpdateSupportedEnumValuePairsAndValue(supportedFGenOutputModes.ToDictionary(item => item, item => _uIStringForFGenOutputMode[item]), currentFGenOutputMode);
        }

        private void UpdateInactiveInControllerModeAccessForChannels()
        {
            foreach (var channel in Channels)
            {
                ((Channel)channel).UpdateInactiveInControllerModeAccess(this);
            }
        }
    }
}
