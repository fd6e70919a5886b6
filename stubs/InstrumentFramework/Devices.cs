// Stand-in for NI InstrumentStudio's framework: devices, sources and their capabilities, only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public enum DevicePresence { Connected, NotPresent }

    public enum DeviceType { Fgen }

    /// <summary>A device source such as "Dev1/0".</summary>
    public sealed class SourceIdentificationInformation
    {
        public SourceIdentificationInformation(string source, string productIdentifier = null)
        {
            Source = source;
            ProductIdentifier = productIdentifier;
        }

        public string Source { get; }

        public string ProductIdentifier { get; }

        public override string ToString() => Source;
    }

    public sealed class DeviceIdentificationInformation
    {
        public DeviceIdentificationInformation(string name, string productIdentifier)
        {
            Name = name;
            ProductIdentifier = productIdentifier;
        }

        public string Name { get; }

        public string ProductIdentifier { get; }
    }

    public sealed class DeviceIdentifier
    {
        public DeviceIdentifier(string name) { Name = name; }

        public string Name { get; }
    }

    /// <summary>The capabilities a device reports: its sources.</summary>
    public interface IDeviceCapabilities
    {
        IEnumerable<string> Sources { get; }
        bool SupportsChannelBasedSessions(SourceIdentificationInformation sourceIdInfo);
    }

    public interface IDeviceInformation
    {
        string Name { get; }
        string ProductName { get; }
        DeviceType DeviceType { get; }
        DevicePresence DevicePresence { get; }
        IDeviceCapabilities DeviceCapabilities { get; }
    }

    public sealed class DeviceInformation : IDeviceInformation
    {
        public DeviceInformation(string name, string productName, IDeviceCapabilities capabilities, DeviceType deviceType = DeviceType.Fgen, DevicePresence presence = DevicePresence.Connected)
        {
            Name = name;
            ProductName = productName;
            DeviceCapabilities = capabilities;
            DeviceType = deviceType;
            DevicePresence = presence;
        }

        public string Name { get; }
        public string ProductName { get; }
        public DeviceType DeviceType { get; }
        public DevicePresence DevicePresence { get; set; }
        public IDeviceCapabilities DeviceCapabilities { get; }
    }

    public interface IDeviceManager
    {
        IEnumerable<IDeviceInformation> PreferredDevices { get; }
        IEnumerable<string> Sources { get; }
        IEnumerable<DeviceIdentificationInformation> DeviceIdentificationInformations { get; }
        IEnumerable<SourceIdentificationInformation> SourceIdentificationInformations { get; }
        IDeviceInformation GetDeviceInformation(DeviceIdentificationInformation deviceIdentificationInformation);
        IDeviceInformation GetDeviceInformation(string deviceName);
        IDeviceCapabilities GetDeviceCapabilities(DeviceIdentificationInformation deviceIdentificationInformation);
        IDeviceCapabilities GetDeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation);
        void ForEach(Action<IDeviceInformation> action, DeviceType deviceType);
    }

    /// <summary>The devices the host knows of, by name.</summary>
    public sealed class DeviceManager : IDeviceManager
    {
        private readonly List<IDeviceInformation> _devices;

        public DeviceManager(IEnumerable<IDeviceInformation> devices) { _devices = devices.ToList(); }

        public IEnumerable<IDeviceInformation> PreferredDevices => Enumerable.Empty<IDeviceInformation>();

        public IEnumerable<string> Sources => _devices.SelectMany(device => device.DeviceCapabilities.Sources);

        public IEnumerable<DeviceIdentificationInformation> DeviceIdentificationInformations
            => _devices.Select(device => new DeviceIdentificationInformation(device.Name, device.ProductName));

        public IEnumerable<SourceIdentificationInformation> SourceIdentificationInformations
            => _devices.SelectMany(device => device.DeviceCapabilities.Sources.Select(source => new SourceIdentificationInformation(source, device.ProductName)));

        public IDeviceInformation GetDeviceInformation(DeviceIdentificationInformation deviceIdentificationInformation) => GetDeviceInformation(deviceIdentificationInformation.Name);

        public IDeviceInformation GetDeviceInformation(string deviceName) => _devices.Single(device => device.Name == deviceName);

        public IDeviceCapabilities GetDeviceCapabilities(DeviceIdentificationInformation deviceIdentificationInformation)
            => GetDeviceInformation(deviceIdentificationInformation).DeviceCapabilities;

        public IDeviceCapabilities GetDeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation)
            => GetDeviceInformation(sourceIdentificationInformation.Source.GetDeviceNameFromChannelSource()).DeviceCapabilities;

        public void ForEach(Action<IDeviceInformation> action, DeviceType deviceType)
        {
            foreach (var device in _devices.Where(device => device.DeviceType == deviceType))
                action(device);
        }
    }

    /// <summary>Capabilities over every device, forwarding to the device that holds a source.</summary>
    public abstract class BaseCompositeDeviceCapabilities<TDeviceCapabilities> where TDeviceCapabilities : class
    {
        protected BaseCompositeDeviceCapabilities(IDeviceManager deviceManager) { DeviceManager = deviceManager; }

        protected IDeviceManager DeviceManager { get; }

        public IEnumerable<string> Sources => DeviceManager.Sources;

        protected TDeviceCapabilities DeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdInfo)
            => (TDeviceCapabilities)DeviceManager.GetDeviceCapabilitiesForSource(sourceIdInfo);
    }

    public interface IAttributeValueConstraints
    {
        IRange Range { get; }
        IEnumerable<double> DiscreteValues { get; }
    }

    public sealed class AttributeValueConstraints : IAttributeValueConstraints
    {
        public AttributeValueConstraints(IRange range, IEnumerable<double> discreteValues = null)
        {
            Range = range;
            DiscreteValues = discreteValues ?? Enumerable.Empty<double>();
        }

        public IRange Range { get; }
        public IEnumerable<double> DiscreteValues { get; }
    }

    public static class StringExtensions
    {
        public static string GetDeviceNameFromChannelSource(this string source)
        {
            var index = source?.LastIndexOf('/') ?? -1;
            return index < 0 ? source : source.Substring(0, index);
        }

        public static string GetChannelNameFromChannelSource(this string source)
        {
            var index = source?.LastIndexOf('/') ?? -1;
            return index < 0 ? source : source.Substring(index + 1);
        }
    }
}
