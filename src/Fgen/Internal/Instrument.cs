/*
 * Implements a single-channel function generator instrument on top of BaseInstrument, supplying
 * the factory overrides through which the base builds its memento, instrument operations,
 * TestStand integration, run-mode information and configuration lexicon. The instrument hands
 * itself to the operations object as the observer for connection status, configuration status,
 * monitor mode and debug information. Active monitor mode changes behavior in two places:
 * configuration data is not captured and outputs are not stopped. A configuration-incomplete
 * notification invalidates the configuration and then schedules a full instrument stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.Document;
using NationalInstruments.InstrumentFramework.Fgen.Resources;
using NationalInstruments.InstrumentFramework.Waveform.Data;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class Instrument : BaseInstrument<InstrumentMemento, IDriverOperations, IDeviceCapabilities>, IInstrumentConfigurationStatusObserver
    {
        public Instrument(InstrumentConstructorParameters parameters) : base(parameters)
        {
        }

        /// <inheritdoc />
        public override bool SupportsMultipleChannels => false;

        /// <inheritdoc />
        public override bool ShowTargetSelector => false;

        /// <inheritdoc />
        public override ViewType SupportedViewTypes => ViewType.StatusPanel;

        /// <inheritdoc />
        protected override int DefaultNumberOfChannelsToAdd
        {
            get
            {
                // Counts sources rather than devices: with preferred devices holding two and one
                // sources, three channels are added; without preferred devices, every source the
                // device manager knows is counted.
                if (DeviceManager.PreferredDevices.Any())
                {
                    return DeviceManager.PreferredDevices.SelectMany(o => o.DeviceCapabilities.Sources).Count();
                }

                return DeviceManager.Sources.Count();
            }
        }

        /// <inheritdoc />
        protected override IDeviceDiscoveryNotificationFilter FilterForDeviceEvents => Memento.NotificationFilter;

        /// <inheritdoc />
        public override bool SupportsSavingRunState => true;

        /// <inheritdoc />
        public override StartupBehavior StartupBehavior => StartupBehavior.RestoreSavedStateWithoutValidatingSession;

        /// <inheritdoc />
        public override UpdateBehavior HardwareChangeUpdateBehavior => UpdateBehavior.UpdateHardwareIfTaskRunning;

        /// <inheritdoc />
        public override bool SupportsExportConfigurationFile
            => Memento.Channels.Any(c => c.Enabled.CurrentValue);

        /// <inheritdoc />
        public override IInstrumentViewModel CreateInstrumentViewModel(ICompositionHost host)
        {
            return new InstrumentViewModel(this, host);
        }

        /// <inheritdoc />
        public override IEnumerable<IAttributeSourceManager> CreateAttributeSourceManagersForInstruments()
        {
            return Enumerable.Empty<IAttributeSourceManager>();
        }

        /// <inheritdoc />
        public override void CollectDataForDataCapture(IList<IDataItem> dataItems)
        {
            // Configuration data is captured in every monitor mode except Active.
            if (Memento.MonitorMode.CurrentValue != MonitorMode.Active)
            {
                DataCapture.DataCaptureUtilities.CollectInstrumentConfigurationData(this, dataItems);
            }
        }

        /// <inheritdoc />
        public override void OnNotifyUpdateConfiguration()
        {
        }

        /// <summary>
        /// Turns off the output of every channel unless the instrument is in active monitor mode.
        /// </summary>
        public override void StopAllOutputs()
        {
            // The base behavior runs first, even in active monitor mode, before the early return
            // below.
            base.StopAllOutputs();

            if (Memento.MonitorMode.CurrentValue == MonitorMode.Active)
            {
                return;
            }

            // Outside active monitor mode every channel's output is switched off inside a single
            // update action, and UpdateHardwareIfTaskNotReserved makes the hardware write depend
            // on whether the task is reserved.
            var stopAction = new UpdateAction(() =>
            {
                foreach (Channel channel in Memento.Channels)
                {
                    channel.OutputEnabled.CurrentValue = false;
                }
            }, UpdateBehavior.UpdateHardwareIfTaskNotReserved);
            UpdateHardwareWithAction(stopAction);
        }

        /// <summary>
        /// Handle the event raised when the driver determines the instrument is unstable given criteria (e.g., the user
        /// has changed frequency to an invalid setting).
        /// </summary>
        public void OnInstrumentConfigurationIncomplete(object sender)
        {
            // Invalidation happens synchronously before the stop is scheduled, so the
            // configuration is already marked invalid when this handler returns.
            InstrumentOperations.InvalidateConfiguration();

            // The stop goes through the scheduled activity manager as a UI activity and is not
            // awaited, so this handler does not wait for StopInstrument to finish.
            AsyncHelpers.IgnoreAwait(Host.GetSharedExportedValue<IScheduledActivityManager>().RunUIActivityIfNecessaryAsync("StopInstrument from Fgen OnInstrumentConfigurationIncomplete", () =>
            {
                StopInstrument();
            }));
        }

        /// <inheritdoc />
        protected override InstrumentMemento CreateInstrumentMemento(
            IDeviceManager deviceManager,
            IChannelQueueManager channelQueueManager,
            IDriverAttributeFactory driverAttributeFactory)
        {
            return new InstrumentMemento(
                deviceManager,
                channelQueueManager,
                driverAttributeFactory,
                DriverFactory.CreateNameValidator(),
                this);
        }

        /// <inheritdoc />
        protected override IInstrumentOperations<InstrumentMemento, IDriverOperations> CreateInstrumentOperations(
            IDriverFactory driverFactory, IDriverOperations driverOperations,
            IInstrumentNotificationCollection notificationCollection)
        {
            // The object initializer registers this instance in all four observer roles, so
            // status, monitor-mode and debug callbacks from the operations object come back here.
            return new InstrumentOperations(driverFactory, driverOperations, notificationCollection, WorkSequencer)
            {
                ConnectionStatusChangeObserver = this,
                InstrumentConfigurationStatusObserver = this,
                InstrumentDebugInformation = this,
                MonitorModeChangeObserver = this
            };
        }

        /// <inheritdoc />
        protected override TestStandIntegration.ITestStandIntegrationOperations CreateTestStandIntegrationOperations(
            InstrumentMemento memento,
            IDriverOperations driverOperations)
        {
            return new TestStandIntegrationOperations(memento, driverOperations);
        }

        /// <inheritdoc />
        protected override IRunModeInformation CreateRunModeInformation()
        {
            return new RunModeInformation();
        }

        /// <inheritdoc />
        protected override IConfigurationLexicon CreateConfigurationLexicon()
        {
            return new ConfigurationLexicon();
        }

        /// <inheritdoc />
        protected override bool TryGetCustomInstrumentErrorStrategy(Exception e, out IInstrumentErrorStrategy errorStrategy)
        {
            // Every exception gets a debug error strategy and the method always reports success; e
            // is not inspected. The custom translator passed in is the null that
            // GetCustomExceptionTranslator returns.
            errorStrategy = new DebugInstrumentErrorStrategy(DriverFactory.CreateDriverExceptionTranslator(), InstrumentOperations.DriverOperations, GetCustomExceptionTranslator());

            return true;
        }

        /// <inheritdoc />
        protected override string GetDefaultFunctionForDevice(IDeviceCapabilities deviceCapabilities)
        {
            // Don't allow the instrument to be initialized with any operation type since it might not be a valid selection for the device.
            return string.Empty;
        }

        protected override IDeviceInformation GetDefaultDevice(IDeviceManager deviceManager)
        {
            // Only devices whose presence is Connected qualify; the first of them becomes the
            // default and is looked up a second time to return its information, and null comes
            // back when none is connected.
            var validDevice = deviceManager.DeviceIdentificationInformations.Where(deviceIdInfo =>
            deviceManager.GetDeviceInformation(deviceIdInfo).DevicePresence == DevicePresence.Connected);

            return validDevice.Any()
                ? deviceManager.GetDeviceInformation(validDevice.First())
                : null;
        }

        /// <inheritdoc />
        protected override IExceptionTranslator GetCustomExceptionTranslator()
        {
            return null;
        }
    }
}
