// Stand-in for NI InstrumentStudio's framework: the instrument memento and its hardware channels, only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.Semiconductor.Specifications;

namespace NationalInstruments.InstrumentFramework
{
    public interface IChannel
    {
        IStringAttribute Name { get; }
        IStringAttribute Alias { get; }
        IBooleanAttribute Enabled { get; }
        IEnumAttribute<string> Source { get; }
        SourceIdentificationInformation SourceIdInfo { get; }
        IEnumerable<IAttribute> CollectAttributes();
        IChannel Duplicate(IChannelCollection channelCollection);
        void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);
    }

    public interface IChannelCollection
    {
        IEnumerable<IChannel> Channels { get; }
    }

    public interface IChannelCollectionObserver { }

    public interface IInstrumentMemento : IChannelCollection
    {
        IEnumAttribute<MonitorMode> MonitorMode { get; }
        IEnumAttribute<DebugStatus> DebugStatus { get; }
        IEnumerable<IAttribute> CollectAttributes();
        void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);
    }

    /// <summary>The instrument's configuration: its channels and instrument-wide attributes.</summary>
    public abstract class BaseInstrumentMemento : IInstrumentMemento
    {
        private readonly List<IChannel> _channels = new List<IChannel>();

        protected BaseInstrumentMemento(string name, MonitorMode monitorModeSupport, IChannelQueueManager channelQueueManager, object displaySettings,
            DebugConfiguration debugConfiguration, IDriverAttributeFactory driverAttributeFactory, INameValidator nameValidator, IQueryService instrumentServices, IDeviceManager deviceManager)
        {
            InstrumentName = name;
            ChannelQueueManager = channelQueueManager;
            DebugConfiguration = debugConfiguration;
            NameValidator = nameValidator;
            InstrumentServices = instrumentServices;
            DeviceManager = deviceManager;
            MonitorMode = AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.Internal, new HelpSource("MonitorMode"),
                Enum.GetValues(typeof(MonitorMode)).Cast<MonitorMode>().ToDictionary(mode => mode, mode => mode.ToString()), InstrumentFramework.MonitorMode.Passive);
            DebugStatus = AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.Internal, new HelpSource("DebugStatus"),
                Enum.GetValues(typeof(DebugStatus)).Cast<DebugStatus>().ToDictionary(status => status, status => status.ToString()), InstrumentFramework.DebugStatus.None);
        }

        public string InstrumentName { get; }
        public IEnumerable<IChannel> Channels => _channels;
        public IEnumerable<IHardwareChannel> HardwareChannels => _channels.OfType<IHardwareChannel>();
        public IEnumAttribute<MonitorMode> MonitorMode { get; }
        public IEnumAttribute<DebugStatus> DebugStatus { get; }
        public DebugConfiguration DebugConfiguration { get; }
        public IDeviceManager DeviceManager { get; }
        public IDeviceDiscoveryNotificationFilter NotificationFilter => FilterForDeviceEvents;
        public int ChosenSite { get; set; }
        protected IChannelQueueManager ChannelQueueManager { get; }
        protected INameValidator NameValidator { get; }
        protected IQueryService InstrumentServices { get; }

        public abstract bool CanAddChannel { get; }
        public abstract bool CanRemoveChannel { get; }
        public abstract bool CanEnableDisableChannel { get; }
        public abstract string ChannelType { get; }
        public abstract int PreferredNumberOfChannels { get; }
        protected abstract string ChannelNameFormat { get; }
        protected abstract string ChannelAliasFormat { get; }
        protected abstract IEnumerable<IDeviceDiscoveryObserver> DeviceDiscoveryObservers { get; }
        protected abstract IDeviceDiscoveryNotificationFilter FilterForDeviceEvents { get; }

        public abstract void OnChannelsAdded(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation);
        public abstract void OnChannelsRemoved(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation);
        public abstract void OnChannelsRelinked(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation, string oldDeviceName, string newDeviceName);

        /// <summary>Adds a channel for each specification, numbered after the channels already there.</summary>
        public void AddChannels(IEnumerable<IChannelSpecification> specifications)
        {
            var added = new List<IChannel>();
            foreach (var specification in specifications)
            {
                var index = _channels.Count;
                var alias = string.Format(ChannelAliasFormat, specification.Source.GetDeviceNameFromChannelSource(), specification.Source.GetChannelNameFromChannelSource());
                var channel = CreateChannel(string.Format(ChannelNameFormat, index), alias, index, this, specification);
                _channels.Add(channel);
                added.Add(channel);
            }

            OnChannelsAdded(added, new DeviceListInformation(DeviceManager.DeviceIdentificationInformations.Select(DeviceManager.GetDeviceInformation)));
            UpdateAttributeAccessInternal(true);
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            ExchangeMementoConfiguration(lexicon, container, export);
            if (!export)
                UpdateAttributeAccessInternal(false);
        }

        /// <summary>Every attribute of the instrument and its channels.</summary>
        public IEnumerable<IAttribute> CollectAttributes()
            => CollectSynchronizedAttributes().Concat(_channels.SelectMany(channel => channel.CollectAttributes()));

        protected void UpdateDevicePresenceForChannels(DeviceListInformation deviceListInformation)
        {
            foreach (var channel in _channels.OfType<IHardwareChannel>())
            {
                var deviceName = channel.SourceIdInfo.Source.GetDeviceNameFromChannelSource();
                channel.DevicePresence = deviceListInformation.Devices.Any(device => device.Name == deviceName && device.DevicePresence == DevicePresence.Connected)
                    ? DevicePresence.Connected
                    : DevicePresence.NotPresent;
            }
        }

        protected bool IsDeviceNamePresentInChannelCollection(IEnumerable<DeviceIdentifier> devices)
            => devices.Any(device => _channels.Any(channel => channel.SourceIdInfo.Source.GetDeviceNameFromChannelSource() == device.Name));

        protected abstract void ExchangeMementoConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);
        protected abstract IEnumerable<IAttribute> CollectSynchronizedAttributes();
        protected abstract IChannel CreateChannel(string name, string alias, int channelIndex, IChannelCollection channelCollection, IChannelSpecification specification);
        protected abstract void UpdateAttributeAccessInternal(bool initialize);
    }

    public interface IHardwareChannel : IChannel, IDeviceDiscoveryObserver
    {
        DevicePresence DevicePresence { get; set; }
    }

    public sealed class HardwareChannelConstructorParameters<TDeviceCapabilities>
    {
        public HardwareChannelConstructorParameters(string name, string alias, string source, int channelIndex, IChannelCollection channelCollection, INameValidator nameValidator,
            string productIdentifier, DevicePresence devicePresence, TDeviceCapabilities deviceCapabilities, IQueryService instrumentServices)
        {
            Name = name;
            Alias = alias;
            Source = source;
            ChannelIndex = channelIndex;
            ChannelCollection = channelCollection;
            ProductIdentifier = productIdentifier;
            DevicePresence = devicePresence;
            DeviceCapabilities = deviceCapabilities;
        }

        public string Name { get; }
        public string Alias { get; }
        public string Source { get; }
        public int ChannelIndex { get; }
        public IChannelCollection ChannelCollection { get; }
        public string ProductIdentifier { get; }
        public DevicePresence DevicePresence { get; }
        public TDeviceCapabilities DeviceCapabilities { get; }
    }

    /// <summary>A channel's name, alias, enabled state and plot settings.</summary>
    public abstract class BaseChannel
    {
        protected BaseChannel(string name, string alias)
        {
            Name = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.Never, new HelpSource("Channel.Name"), name);
            Alias = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Never, new HelpSource("Channel.Alias"), alias);
            Enabled = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Deferred, new HelpSource("Channel.Enabled"), true);
            PlotColor = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.Never, new HelpSource("Channel.PlotColor"), string.Empty);
            PlotVisible = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.Never, new HelpSource("Channel.PlotVisible"), true);
            PlotThickness = AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.Never, new HelpSource("Channel.PlotThickness"), 0.0, 10.0, 1.0, null);
            Alias.Name = "Alias";
        }

        protected BaseChannel(BaseChannel clone)
        {
            Name = clone.Name.Duplicate();
            Alias = clone.Alias.Duplicate();
            Enabled = clone.Enabled.Duplicate();
            PlotColor = clone.PlotColor.Duplicate();
            PlotVisible = clone.PlotVisible.Duplicate();
            PlotThickness = clone.PlotThickness.Duplicate();
        }

        public IStringAttribute Name { get; }
        public IStringAttribute Alias { get; }
        public IBooleanAttribute Enabled { get; }
        public IStringAttribute PlotColor { get; }
        public IBooleanAttribute PlotVisible { get; }
        public IDoubleAttribute PlotThickness { get; }
        public abstract IEnumAttribute<string> Source { get; protected set; }
    }

    /// <summary>A channel on a device source, configured through the instrument's driver.</summary>
    public abstract class HardwareChannel<TDriverOperations, TDeviceCapabilities> : BaseChannel, IHardwareChannel, IHardwareChannelExport
        where TDeviceCapabilities : class, IDeviceCapabilities
    {
        protected HardwareChannel(HardwareChannelConstructorParameters<TDeviceCapabilities> parameters)
            : base(parameters.Name, parameters.Alias)
        {
            ChannelCollection = parameters.ChannelCollection;
            DeviceCapabilities = parameters.DeviceCapabilities;
            DevicePresence = parameters.DevicePresence;
        }

        protected HardwareChannel(HardwareChannel<TDriverOperations, TDeviceCapabilities> clone, IChannelCollection channelCollection)
            : base(clone)
        {
            ChannelCollection = channelCollection;
            DeviceCapabilities = clone.DeviceCapabilities;
            DevicePresence = clone.DevicePresence;
        }

        public abstract IEnumAttribute<string> ActiveFunction { get; protected set; }
        public SourceIdentificationInformation SourceIdInfo => new SourceIdentificationInformation(Source?.CurrentValue);
        public IChannelCollection ChannelCollection { get; }
        public DevicePresence DevicePresence { get; set; }
        public PinSiteConfiguration PinSiteConfiguration { get; protected set; }
        public virtual bool MatchesUserFilter => true;
        public TDeviceCapabilities DeviceCapabilities { get; }
        protected IPinMapService PinMapService => null;
        protected ICollection<string> ActiveSources { get; } = new List<string>();
        protected virtual Predicate<string> ShouldConsiderSource => source => true;
        protected virtual bool PreventRenamesWhenPidsAreDifferent => false;
        protected virtual bool AllowAutomaticSourceSwitchWhenSourceUnsupported => false;
        protected virtual bool UpdateSourceDropDownOnForceRename => true;

        public abstract IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange();
        public abstract IChannel Duplicate(IChannelCollection channelCollection);
        public abstract IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport();

        public virtual bool MatchesPinMapConnection(IConnection connection) => connection.Channel == Source.CurrentValue;

        /// <summary>Configures the channel's hardware through the driver.</summary>
        public void Configure(TDriverOperations driverOperations, IUpdateInformation updateInformation, SessionType preferredSessionType)
            => ConfigureChannel(driverOperations, new SourceSearchNotificationHandler(), updateInformation, preferredSessionType);

        public IEnumerable<IAttribute> CollectAttributes()
            => new IAttribute[] { Alias, Enabled, Source }.Concat(CollectSynchronizedHardwareChannelAttributes());

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            lexicon.ExchangeConfiguration(container, lexicon.Alias, Alias, export);
            lexicon.ExchangeConfiguration(container, lexicon.Source, Source, export);
            lexicon.ExchangeConfiguration(container, lexicon.Enabled, Enabled, export);
            ExchangeHardwareChannelConfiguration(lexicon, container, export);
        }

        protected IEnumAttribute<string> CreateSourceAttribute(string source, UpdateBehavior updateBehavior)
            => AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, updateBehavior, new HelpSource("Channel.Source"),
                GetSupportedSources().ToDictionary(item => item, item => item), source);

        /// <summary>Offers the supported sources that the channel may consider.</summary>
        protected void UpdateSourceAttribute()
        {
            var sources = GetSupportedSources().Where(source => ShouldConsiderSource(source)).ToDictionary(source => source, source => source);
            Source.UpdateSupportedEnumValuePairsAndValue(sources, Source.CurrentValue);
        }

        protected void OnPinSiteAwarePreferencesChanged(object sender)
        {
        }

        protected void UpdatePinoutHelpSourceForChannelSource(string source)
        {
        }

        protected void AddDisplayPathAttributeForTierTwo(IViewModelAttributeBuilder builder, string name)
        {
        }

        protected void AddGroupsSeparatorForTierTwo(IViewModelAttributeBuilder builder)
        {
        }

        protected abstract IEnumerable<string> GetSupportedSources();
        protected abstract void OnDiscoveredChannelsChanged();
        protected abstract void ConfigureChannel(TDriverOperations driverOperations, SourceSearchNotificationHandler handler, IUpdateInformation updateInformation, SessionType preferredSessionType);
        protected abstract IEnumerable<IAttribute> CollectSynchronizedHardwareChannelAttributes();
        protected abstract void ExchangeHardwareChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);
    }
}

namespace NationalInstruments.InstrumentFramework.Debug
{
    public enum InstrumentDebugState { Off, Neither, Debugger }

    /// <summary>The instrument's state toward a debugged program.</summary>
    public sealed class DebugConfiguration
    {
        public IEnumAttribute<InstrumentDebugState> InstrumentDebugState { get; } = AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.Internal,
            new HelpSource("InstrumentDebugState"), Enum.GetValues(typeof(InstrumentDebugState)).Cast<InstrumentDebugState>().ToDictionary(state => state, state => state.ToString()), Debug.InstrumentDebugState.Off);

        public void UpdateInstrumentDebugState(MonitorMode monitorMode, DebugStatus debugStatus)
        {
            InstrumentDebugState.CurrentValue = monitorMode.IsStandaloneMode(debugStatus) ? Debug.InstrumentDebugState.Off
                : monitorMode.IsControlMode(debugStatus) ? Debug.InstrumentDebugState.Debugger : Debug.InstrumentDebugState.Neither;
        }
    }
}

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>The pin map site a channel belongs to.</summary>
    public sealed class PinSiteConfiguration
    {
        public PinSiteConfiguration(object channel, IPinMapService pinMapService, int chosenSite) { ChosenSite = chosenSite; }

        public int ChosenSite { get; }

        public PinSiteConfiguration Duplicate() => new PinSiteConfiguration(null, null, ChosenSite);

        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange() => Enumerable.Empty<IAttribute>();
    }
}
