// Stand-in for NI InstrumentStudio's framework: export of driver sessions to TestStand, only what the Fgen plug-in calls.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.TestStandIntegration
{
    /// <summary>A driver session that is open: the devices and channels it holds.</summary>
    public sealed class ActiveSessionInformation
    {
        public ActiveSessionInformation(IEnumerable<string> deviceNames, IEnumerable<string> channels)
        {
            DeviceNames = deviceNames.ToList();
            Channels = channels.ToList();
        }

        public IEnumerable<string> DeviceNames { get; }
        public IEnumerable<string> Channels { get; }
    }

    public interface ITestStandDriverOperations
    {
        IEnumerable<ActiveSessionInformation> CollectActiveSessionInformation();
    }

    public interface ITestStandSessionExportInformation
    {
        IEnumerable<IDeviceInformation> Devices { get; }
        bool CanExport { get; }
        string ErrorMessage { get; }
        string DriverName { get; }
        IEnumerable<string> Sources { get; }
        string ChannelName { get; }
    }

    public sealed class TestStandSessionExportInformation : ITestStandSessionExportInformation
    {
        public TestStandSessionExportInformation(IDeviceInformation device, bool canExport, string errorMessage, string driverName, string source, string channelName)
            : this(new[] { device }, canExport, errorMessage, driverName, new[] { source }, channelName)
        {
        }

        public TestStandSessionExportInformation(IEnumerable<IDeviceInformation> devices, bool canExport, string errorMessage, string driverName, IEnumerable<string> sources, string channelName)
        {
            Devices = devices.ToList();
            CanExport = canExport;
            ErrorMessage = errorMessage;
            DriverName = driverName;
            Sources = sources.ToList();
            ChannelName = channelName;
        }

        public IEnumerable<IDeviceInformation> Devices { get; }
        public bool CanExport { get; }
        public string ErrorMessage { get; }
        public string DriverName { get; }
        public IEnumerable<string> Sources { get; }
        public string ChannelName { get; }
    }

    public interface ITestStandIntegrationOperations
    {
        IEnumerable<ITestStandSessionExportInformation> CollectTestStandSessionExportInformation(bool canExport, string exportErrorMessage);
        IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport();
    }

    /// <summary>Collects the sessions and the attribute lists an instrument exports to TestStand.</summary>
    public abstract class BaseTestStandIntegrationOperations<TMemento, TDriverOperations> : ITestStandIntegrationOperations
        where TMemento : BaseInstrumentMemento
    {
        protected BaseTestStandIntegrationOperations(TMemento memento, TDriverOperations driverOperations)
        {
            Memento = memento;
            DriverOperations = driverOperations;
        }

        protected TMemento Memento { get; }
        protected TDriverOperations DriverOperations { get; }
        protected IDeviceManager DeviceManager => Memento.DeviceManager;

        public IEnumerable<ITestStandSessionExportInformation> CollectTestStandSessionExportInformation(bool canExport, string exportErrorMessage)
            => OnCollectTestStandSessionExportInformation(canExport, exportErrorMessage);

        /// <summary>The session attributes, then each channel's.</summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport()
            => CollectSessionAttributesForTestStandExport()
                .Concat(Memento.Channels.OfType<IHardwareChannelExport>().SelectMany(channel => channel.CollectAttributesForTestStandExport()));

        protected abstract IEnumerable<ITestStandSessionExportInformation> OnCollectTestStandSessionExportInformation(bool canExport, string exportErrorMessage);
        protected abstract IEnumerable<IAttributeDisplayInformation> CollectSessionAttributesForTestStandExport();
    }
}

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>A channel that lists its attributes for TestStand.</summary>
    public interface IHardwareChannelExport
    {
        IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport();
    }
}
