// Stand-in for an NI-FGEN device and its driver: a simulated device, written from the plug-in's calls.
using NationalInstruments.InstrumentFramework;
using FgenCapabilities = NationalInstruments.InstrumentFramework.Fgen.IDeviceCapabilities;

namespace SimulatedFgen
{
    /// <summary>
    /// One simulated two-channel waveform generator, Dev1 with sources Dev1/0 and Dev1/1, as the host finds it:
    /// its device manager, its driver factory and the driver that remembers what it is configured with.
    /// </summary>
    public sealed class SimulatedFgenDevice
    {
        public const string DeviceName = "Dev1";
        public const string ProductName = "NI PXIe-5413 (simulated)";

        /// <param name="channelBasedSessions">True: each channel has its own session and arbitrary waveform engine;
        /// false: one device session and a dual (shared) arbitrary waveform engine.</param>
        public SimulatedFgenDevice(bool channelBasedSessions = true)
        {
            var sources = new[] { DeviceName + "/0", DeviceName + "/1" };
            Capabilities = new SimulatedDeviceCapabilities(sources, channelBasedSessions);
            Driver = new SimulatedDriverOperations(sources, channelBasedSessions);
            DriverFactory = new SimulatedFgenDriverFactory(Driver);
            DeviceManager = new DeviceManager(new[] { new DeviceInformation(DeviceName, ProductName, Capabilities) });
        }

        public IDeviceManager DeviceManager { get; }

        public IDriverFactory DriverFactory { get; }

        public SimulatedDriverOperations Driver { get; }

        public FgenCapabilities Capabilities { get; }
    }

    /// <summary>
    /// Hands the host the one driver of the simulated device.
    /// </summary>
    public sealed class SimulatedFgenDriverFactory : IDriverFactory
    {
        private readonly SimulatedDriverOperations _driver;

        public SimulatedFgenDriverFactory(SimulatedDriverOperations driver)
        {
            _driver = driver;
        }

        public object DriverUtility => null;

        public IDriverOperations CreateDriverOperations() => _driver;

        public INameValidator CreateNameValidator() => null;

        public IExceptionTranslator CreateDriverExceptionTranslator() => null;
    }
}
