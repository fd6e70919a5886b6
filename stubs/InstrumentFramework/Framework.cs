// Stand-in for NI InstrumentStudio's framework: modes, sessions, results and the small services the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>How the instrument shares the device with a debugged program; Passive is the standalone soft front panel.</summary>
    public enum MonitorMode { OffMode, Passive, Active, MonitorMode, DAQmx, Enabled }

    public enum DebugStatus { None, WaitingForSessions, Monitoring, Controlling }

    public enum InstrumentState { Initialized, Stopped, Running }

    public enum SessionType { Default, ChannelBased, DeviceBased }

    public enum StartupBehavior { RestoreSavedState, RestoreSavedStateWithoutValidatingSession }

    public static class MonitorModeExtensions
    {
        public static bool IsStandaloneMode(this MonitorMode monitorMode, DebugStatus debugStatus)
            => monitorMode == MonitorMode.OffMode || monitorMode == MonitorMode.Passive || debugStatus == DebugStatus.None;

        public static bool IsWaitingForSessions(this MonitorMode monitorMode, DebugStatus debugStatus)
            => !monitorMode.IsStandaloneMode(debugStatus) && debugStatus == DebugStatus.WaitingForSessions;

        public static bool IsMonitorMode(this MonitorMode monitorMode, DebugStatus debugStatus)
            => !monitorMode.IsStandaloneMode(debugStatus) && debugStatus == DebugStatus.Monitoring;

        public static bool IsControlMode(this MonitorMode monitorMode, DebugStatus debugStatus)
            => !monitorMode.IsStandaloneMode(debugStatus) && debugStatus == DebugStatus.Controlling;
    }

    public sealed class ValidationResult
    {
        public static readonly ValidationResult Success = new ValidationResult(null);

        public ValidationResult(string errorMessage) { ErrorMessage = errorMessage; }

        public string ErrorMessage { get; }

        public bool IsValid() => ErrorMessage == null;
    }

    public class InstrumentFrameworkException : Exception
    {
        public InstrumentFrameworkException() { }

        public InstrumentFrameworkException(string message) : base(message) { }
    }

    public sealed class MissingDeviceException : InstrumentFrameworkException
    {
        public MissingDeviceException() : base("The device of a channel is not present.") { }
    }

    public interface IUpdateInformation
    {
        ICollection<IAttribute> ChangedDriverAttributes { get; }
        InstrumentState FromState { get; }
    }

    public sealed class UpdateInformation : IUpdateInformation
    {
        public UpdateInformation(IEnumerable<IAttribute> changedDriverAttributes, InstrumentState fromState)
        {
            ChangedDriverAttributes = new HashSet<IAttribute>(changedDriverAttributes);
            FromState = fromState;
        }

        public ICollection<IAttribute> ChangedDriverAttributes { get; }
        public InstrumentState FromState { get; }
    }

    public static class SessionTypeInformation
    {
        public static SessionType GetPreferredSessionTypeForInstrument(IInstrumentMemento memento, IUpdateInformation updateInformation) => SessionType.Default;
    }

    public static class InstrumentMementoUtility
    {
        /// <summary>Gives each target attribute the value of its source.</summary>
        public static void SynchronizeAttributes(IEnumerable<IAttribute> sources, IEnumerable<IAttribute> targets)
        {
            foreach (var pair in sources.Zip(targets, (source, target) => (source, target)))
                pair.target.Value = pair.source.Value;
        }
    }

    /// <summary>What the framework's operations need of a driver.</summary>
    public interface IDriverOperations
    {
        void Initiate();
        void Abort();
        TestStandIntegration.ITestStandDriverOperations TestStandDriverOperations { get; }
    }

    public interface IDriverFactory
    {
        IDriverOperations CreateDriverOperations();
        object DriverUtility { get; }
        INameValidator CreateNameValidator();
        IExceptionTranslator CreateDriverExceptionTranslator();
    }

    public interface ISessionOperations { }
    public interface INameValidator { }
    public interface IExceptionTranslator { }
    public interface IInstrumentErrorStrategy { }
    public interface IRunModeInformation { }
    public interface IInstrumentNotificationCollection { }
    public interface IWorkSequencer { }
    public interface IChannelQueueManager { }
    public interface IDriverAttributeFactory { }
    public interface IQueryService { }
    public interface IAttributeSourceManager { }
    public interface IConnectionStatusChangeObserver { }
    public interface IInstrumentDebugInformation { }
    public interface IMonitorModeChangeObserver { }
    public interface IDeviceDiscoveryObserver { }
    public interface IPinMapService { }
    public sealed class SourceSearchNotificationHandler { }
    public sealed class EmptyDisplaySettings { }
    public sealed class RunModeInformation : IRunModeInformation { }

    public interface IRunModeInformationStrategy
    {
        bool ShouldStop { get; }
    }

    public sealed class DebugInstrumentErrorStrategy : IInstrumentErrorStrategy
    {
        public DebugInstrumentErrorStrategy(IExceptionTranslator driverExceptionTranslator, IDriverOperations driverOperations, IExceptionTranslator customExceptionTranslator) { }
    }

    public interface IDeviceDiscoveryNotificationFilter
    {
        bool ShouldNotify(IEnumerable<DeviceIdentifier> devices);
        UpdateBehavior GetUpdateBehavior(IEnumerable<DeviceIdentifier> devices);
    }

    public sealed class DeviceDiscoveryNotificationFilter : IDeviceDiscoveryNotificationFilter
    {
        private readonly Func<IEnumerable<DeviceIdentifier>, bool> _shouldNotify;
        private readonly Func<IEnumerable<DeviceIdentifier>, UpdateBehavior> _updateBehavior;

        public DeviceDiscoveryNotificationFilter(Func<IEnumerable<DeviceIdentifier>, bool> shouldNotify, Func<IEnumerable<DeviceIdentifier>, UpdateBehavior> updateBehavior)
        {
            _shouldNotify = shouldNotify;
            _updateBehavior = updateBehavior;
        }

        public bool ShouldNotify(IEnumerable<DeviceIdentifier> devices) => _shouldNotify(devices);

        public UpdateBehavior GetUpdateBehavior(IEnumerable<DeviceIdentifier> devices) => _updateBehavior(devices);
    }

    /// <summary>The devices present when channels are added or removed.</summary>
    public sealed class DeviceListInformation
    {
        public DeviceListInformation(IEnumerable<IDeviceInformation> devices) { Devices = devices.ToList(); }

        public IReadOnlyList<IDeviceInformation> Devices { get; }
    }

    public interface IChannelSpecification
    {
        string Source { get; }
        string ProductIdentifier { get; }
        DevicePresence DevicePresence { get; }
    }

    public sealed class ChannelSpecification : IChannelSpecification
    {
        public ChannelSpecification(string source, string productIdentifier, DevicePresence devicePresence)
        {
            Source = source;
            ProductIdentifier = productIdentifier;
            DevicePresence = devicePresence;
        }

        public string Source { get; }
        public string ProductIdentifier { get; }
        public DevicePresence DevicePresence { get; }
    }

    public interface IConnectedInstrument
    {
        string InstrumentType { get; }
    }

    /// <summary>A pin map connection to an instrument.</summary>
    public interface IConnection
    {
        IConnectedInstrument Instrument { get; }
        string Channel { get; }
    }

    public interface IDataItem
    {
        string Name { get; }
        string Value { get; }
    }

    public sealed class DataItem : IDataItem
    {
        public DataItem(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public interface IAttributeDisplayInformation
    {
        string Value { get; }
        string Name { get; }
        string Source { get; }
    }

    public static class AttributeDisplayInformationFactory
    {
        public static IAttributeDisplayInformation CreateChannelAttributeDisplayInformation(string value, string name, string source)
            => new AttributeDisplayInformation(value, name, source);

        public static IAttributeDisplayInformation CreateAttributeDisplayInformation(string value, string name)
            => new AttributeDisplayInformation(value, name, null);

        private sealed class AttributeDisplayInformation : IAttributeDisplayInformation
        {
            public AttributeDisplayInformation(string value, string name, string source)
            {
                Value = value;
                Name = name;
                Source = source;
            }

            public string Value { get; }
            public string Name { get; }
            public string Source { get; }
        }
    }
}

namespace NationalInstruments.InstrumentFramework.DataCapture
{
    public static class DataCaptureUtilities
    {
        /// <summary>Adds the instrument's configuration, as its export writes it, to the captured data.</summary>
        public static void CollectInstrumentConfigurationData(IInstrument instrument, IList<IDataItem> dataItems)
            => dataItems.Add(new DataItem("Instrument Configuration", instrument.ExportConfiguration()));
    }
}

namespace NationalInstruments.Composition
{
    using NationalInstruments.Core;

    public interface ICompositionHost
    {
        T GetSharedExportedValue<T>();
    }

    /// <summary>The host's shared services for a host with no UI thread: activities run at once.</summary>
    public sealed class CompositionHost : ICompositionHost, IScheduledActivityManager
    {
        /// <summary>
        /// Returns this host itself cast to T, so only a T that CompositionHost implements
        /// (ICompositionHost, IScheduledActivityManager or object) can be asked for, and any other
        /// T throws InvalidCastException; the framework's composition host instead hands out the
        /// shared export registered for T.
        /// </summary>
        public T GetSharedExportedValue<T>() => (T)(object)this;

        /// <summary>
        /// Runs the action at once on the calling thread and returns an already completed task, so
        /// an exception from the action escapes this call itself rather than faulting the returned
        /// task; the framework's host instead moves the action onto the UI thread when the caller
        /// is not already on it.
        /// </summary>
        public Task RunUIActivityIfNecessaryAsync(string name, Action action)
        {
            action();
            return Task.CompletedTask;
        }
    }
}

namespace NationalInstruments.Core
{
    public interface IScheduledActivityManager
    {
        Task RunUIActivityIfNecessaryAsync(string name, Action action);
    }

    public static class AsyncHelpers
    {
        public static void IgnoreAwait(Task task)
        {
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Resources
{
    /// <summary>The framework's own strings the plug-in shows.</summary>
    public static class Strings
    {
        public static string On => "On";
        public static string Off => "Off";
        public static string Run => "Run";
        public static string Stop => "Stop";
        public static string RunStop => "Run/Stop";
        public static string Output => "Output";
        public static string Name => "Name";
        public static string FileName => "File Name";
        public static string Pins => "Pins";
        public static string Step => "Step";
        public static string StepCount => "Step Count";
        public static string Linear => "Linear";
        public static string Logarithmic => "Logarithmic";
        public static string TestStandExportErrorForDebugControlMode => "Sessions cannot be exported to TestStand while a debugged program controls the instrument.";
    }
}

namespace NationalInstruments.InstrumentFramework.Constants
{
    /// <summary>The framework's shared constants; the plug-in imports the namespace and uses none of them.</summary>
    public static class InstrumentConstants
    {
    }
}
