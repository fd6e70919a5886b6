// Stand-in for NI InstrumentStudio's framework: the instrument, its operations and the host's run flow, only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.Composition;

namespace NationalInstruments.InstrumentFramework
{
    public interface IInstrumentOperations<TMemento, TDriverOperations>
    {
        TDriverOperations DriverOperations { get; }
        InstrumentState State { get; }
        void InvalidateConfiguration();
        void UpdateConfiguration(TMemento memento, IUpdateInformation updateInformation);
        void UpdateImmediateAttributes(TMemento memento, IEnumerable<IAttribute> changedImmediateDriverAttributes);
        void QueryConfiguration(TMemento memento);
        void Start(TMemento memento);
        void Stop(TMemento memento);
    }

    public interface IPollingInstrumentOperations<TMemento, TDriverOperations>
    {
        void Execute(TMemento memento);
        double GetPollInterval(TMemento memento);
    }

    public interface ITriggeredInstrumentOperations<TMemento, TDriverOperations> { }

    /// <summary>Drives the device for the instrument: configuration, start, stop and queries.</summary>
    public abstract class InstrumentOperations<TMemento, TDriverOperations> : IInstrumentOperations<TMemento, TDriverOperations>
        where TMemento : BaseInstrumentMemento
        where TDriverOperations : IDriverOperations
    {
        protected InstrumentOperations(IDriverFactory driverFactory, TDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection, IWorkSequencer workSequencer)
        {
            DriverFactory = driverFactory;
            DriverOperations = driverOperations;
        }

        public TDriverOperations DriverOperations { get; }
        public InstrumentState State { get; private set; } = InstrumentState.Initialized;
        public IConnectionStatusChangeObserver ConnectionStatusChangeObserver { get; set; }
        public IInstrumentDebugInformation InstrumentDebugInformation { get; set; }
        public IMonitorModeChangeObserver MonitorModeChangeObserver { get; set; }
        protected IDriverFactory DriverFactory { get; }
        protected bool Validated { get; private set; }
        protected bool StoppingFromMonitorModeChange { get; set; }
        protected virtual string DebugControlModeNotSupportedExceptionMessage => "The debugged program's configuration is not supported.";
        protected virtual bool SupportsAutoMonitoring => false;

        public void InvalidateConfiguration() => Validated = false;

        /// <summary>Applies the changed attributes to the device; a debug control mode the instrument refuses throws.</summary>
        public void UpdateConfiguration(TMemento memento, IUpdateInformation updateInformation)
        {
            var debugControl = DebugControlSupported(memento);
            if (!debugControl.IsValid())
                throw new InstrumentFrameworkException(debugControl.ErrorMessage);

            Validated = false;
            PreUpdateInstrumentConfiguration(memento, updateInformation);
            if (updateInformation.ChangedDriverAttributes.Contains(memento.MonitorMode) || updateInformation.ChangedDriverAttributes.Contains(memento.DebugStatus))
                ChangeInstrumentMonitorMode(memento, updateInformation);
            else
                UpdateInstrumentConfiguration(memento, updateInformation, SessionTypeInformation.GetPreferredSessionTypeForInstrument(memento, updateInformation));
            Validated = true;
        }

        public virtual void Start(TMemento memento)
        {
            DriverOperations.Initiate();
            State = InstrumentState.Running;
        }

        public virtual void Stop(TMemento memento)
        {
            DriverOperations.Abort();
            State = InstrumentState.Stopped;
        }

        public virtual bool ShouldStartAfterMonitorModeChange(IInstrumentMemento memento) => false;

        public virtual bool ShouldClearConfiguration(IUpdateInformation updateInformation) => DefaultShouldClearConfiguration(updateInformation);

        public abstract void QueryConfiguration(TMemento memento);

        public abstract void UpdateImmediateAttributes(TMemento memento, IEnumerable<IAttribute> changedImmediateDriverAttributes);

        protected bool DefaultShouldClearConfiguration(IUpdateInformation updateInformation) => false;

        protected abstract void PreUpdateInstrumentConfiguration(TMemento instrumentMemento, IUpdateInformation updateInformation);
        protected abstract void UpdateInstrumentConfiguration(TMemento instrumentMemento, IUpdateInformation updateInformation, SessionType preferredSessionType);
        protected abstract void ChangeInstrumentMonitorMode(TMemento instrumentMemento, IUpdateInformation updateInformation);
        protected abstract ValidationResult DebugControlSupported(TMemento instrumentMemento);
        protected abstract void ResetInstrumentStatistics(TMemento instrumentMemento);
        protected abstract ISessionOperations CreateSessionOperations(IDriverFactory driverFactory, IDriverOperations driverOperation);
    }

    /// <summary>What the host hands an instrument factory: the devices and how to reach their driver.</summary>
    public sealed class InstrumentConstructorParameters
    {
        public InstrumentConstructorParameters(IDeviceManager deviceManager, IDriverFactory driverFactory, ICompositionHost host = null)
        {
            DeviceManager = deviceManager;
            DriverFactory = driverFactory;
            Host = host ?? new CompositionHost();
        }

        public IDeviceManager DeviceManager { get; }
        public IDriverFactory DriverFactory { get; }
        public ICompositionHost Host { get; }
    }

    public interface IInstrumentFactory
    {
        IInstrument CreateInstrument(InstrumentConstructorParameters parameters);
    }

    /// <summary>What the host does with an instrument.</summary>
    public interface IInstrument
    {
        IInstrumentMemento Memento { get; }
        bool IsRunning { get; }
        TestStandIntegration.ITestStandIntegrationOperations TestStandIntegrationOperations { get; }
        void StartInstrument();
        void StopInstrument();
        void Poll();
        void StopAllOutputs();
        void UpdateHardwareWithAction(IUpdateAction action);
        string ExportConfiguration();
        void ImportConfiguration(string configuration);
        void CollectDataForDataCapture(IList<IDataItem> dataItems);
        IInstrumentViewModel CreateInstrumentViewModel(ICompositionHost host);
        System.Windows.ResourceDictionary Resources { get; }
        void AddChannelCollectionObserver(IChannelCollectionObserver observer);
        void RemoveChannelCollectionObserver(IChannelCollectionObserver observer);
    }

    /// <summary>
    /// The instrument as InstrumentStudio runs it: creates the memento with one channel per device source, the operations on the
    /// driver, the lexicon and the TestStand operations, and runs, polls, updates, exports and imports through them.
    /// </summary>
    public abstract class BaseInstrument<TMemento, TDriverOperations, TDeviceCapabilities> : IInstrument,
        IConnectionStatusChangeObserver, IInstrumentDebugInformation, IMonitorModeChangeObserver, IQueryService
        where TMemento : BaseInstrumentMemento
        where TDriverOperations : IDriverOperations
    {
        private readonly List<IChannelCollectionObserver> _observers = new List<IChannelCollectionObserver>();
        private IConfigurationLexicon _lexicon;

        protected BaseInstrument(InstrumentConstructorParameters parameters)
        {
            DeviceManager = parameters.DeviceManager;
            DriverFactory = parameters.DriverFactory;
            Host = parameters.Host;
            Memento = CreateInstrumentMemento(DeviceManager, null, null);
            Memento.AddChannels(DeviceManager.SourceIdentificationInformations.Take(DefaultNumberOfChannelsToAdd)
                .Select(source => new ChannelSpecification(source.Source, source.ProductIdentifier, DeviceManager.GetDeviceInformation(source.Source.GetDeviceNameFromChannelSource()).DevicePresence)));
            var driverOperations = (TDriverOperations)DriverFactory.CreateDriverOperations();
            InstrumentOperations = CreateInstrumentOperations(DriverFactory, driverOperations, null);
            TestStandIntegrationOperations = CreateTestStandIntegrationOperations(Memento, driverOperations);
        }

        public TMemento Memento { get; }
        IInstrumentMemento IInstrument.Memento => Memento;
        public IInstrumentOperations<TMemento, TDriverOperations> InstrumentOperations { get; }
        public TestStandIntegration.ITestStandIntegrationOperations TestStandIntegrationOperations { get; }
        public bool IsRunning => InstrumentOperations.State == InstrumentState.Running;
        public System.Windows.ResourceDictionary Resources => new System.Windows.ResourceDictionary();
        public abstract bool SupportsMultipleChannels { get; }
        public abstract bool ShowTargetSelector { get; }
        public abstract ViewType SupportedViewTypes { get; }
        public abstract bool SupportsSavingRunState { get; }
        public abstract StartupBehavior StartupBehavior { get; }
        public abstract UpdateBehavior HardwareChangeUpdateBehavior { get; }
        public abstract bool SupportsExportConfigurationFile { get; }
        protected IDeviceManager DeviceManager { get; }
        protected IDriverFactory DriverFactory { get; }
        protected ICompositionHost Host { get; }
        protected IWorkSequencer WorkSequencer => null;
        protected abstract int DefaultNumberOfChannelsToAdd { get; }
        protected abstract IDeviceDiscoveryNotificationFilter FilterForDeviceEvents { get; }
        private IConfigurationLexicon Lexicon => _lexicon ??= CreateConfigurationLexicon();

        /// <summary>Applies the whole configuration to the device, then starts generation, as the Run button does.</summary>
        public void StartInstrument()
        {
            InstrumentOperations.UpdateConfiguration(Memento, new UpdateInformation(Memento.CollectAttributes(), InstrumentOperations.State));
            InstrumentOperations.Start(Memento);
        }

        public void StopInstrument() => InstrumentOperations.Stop(Memento);

        /// <summary>One poll of a running instrument: reads back the configuration and the generation status.</summary>
        public void Poll()
        {
            InstrumentOperations.QueryConfiguration(Memento);
            (InstrumentOperations as IPollingInstrumentOperations<TMemento, TDriverOperations>)?.Execute(Memento);
        }

        public virtual void StopAllOutputs()
        {
        }

        /// <summary>
        /// Runs the action, then sends what it changed to the device: the immediate attributes while running, else the configuration
        /// (a change of monitor mode or debug status makes the operations change the instrument's monitor mode).
        /// </summary>
        public void UpdateHardwareWithAction(IUpdateAction action)
        {
            var attributes = Memento.CollectAttributes().Concat(new IAttribute[] { Memento.MonitorMode, Memento.DebugStatus }).ToList();
            var before = attributes.Select(attribute => attribute.CurrentValueAsString).ToList();
            action.Execute();
            var changed = attributes.Where((attribute, index) => attribute.CurrentValueAsString != before[index] || attribute.Changed).ToList();
            if (IsRunning)
                InstrumentOperations.UpdateImmediateAttributes(Memento, changed);
            else
                InstrumentOperations.UpdateConfiguration(Memento, new UpdateInformation(changed, InstrumentOperations.State));
        }

        public string ExportConfiguration()
        {
            var container = new JObject();
            Memento.ExchangeConfiguration(Lexicon, container, true);
            return container.ToString();
        }

        public void ImportConfiguration(string configuration)
            => Memento.ExchangeConfiguration(Lexicon, JObject.Parse(configuration), false);

        public void AddChannelCollectionObserver(IChannelCollectionObserver observer) => _observers.Add(observer);

        public void RemoveChannelCollectionObserver(IChannelCollectionObserver observer) => _observers.Remove(observer);

        public abstract IInstrumentViewModel CreateInstrumentViewModel(ICompositionHost host);
        public abstract IEnumerable<IAttributeSourceManager> CreateAttributeSourceManagersForInstruments();
        public abstract void CollectDataForDataCapture(IList<IDataItem> dataItems);
        public abstract void OnNotifyUpdateConfiguration();

        protected abstract TMemento CreateInstrumentMemento(IDeviceManager deviceManager, IChannelQueueManager channelQueueManager, IDriverAttributeFactory driverAttributeFactory);
        protected abstract IInstrumentOperations<TMemento, TDriverOperations> CreateInstrumentOperations(IDriverFactory driverFactory, TDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection);
        protected abstract TestStandIntegration.ITestStandIntegrationOperations CreateTestStandIntegrationOperations(TMemento memento, TDriverOperations driverOperations);
        protected abstract IRunModeInformation CreateRunModeInformation();
        protected abstract IConfigurationLexicon CreateConfigurationLexicon();
        protected abstract bool TryGetCustomInstrumentErrorStrategy(Exception e, out IInstrumentErrorStrategy errorStrategy);
        protected abstract string GetDefaultFunctionForDevice(TDeviceCapabilities deviceCapabilities);
        protected abstract IDeviceInformation GetDefaultDevice(IDeviceManager deviceManager);
        protected abstract IExceptionTranslator GetCustomExceptionTranslator();
    }
}
