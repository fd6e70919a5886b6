/*
 * Runs a function generator instrument through the framework's lifecycle. It reads channel
 * settings back from the driver, pushes immediate attribute changes and software triggers, starts
 * and stops generation, polls generation status and configures channels. Channels in Independent
 * ArbEngineMode are configured one at a time. Dual-mode channels are grouped per device: the first
 * channel is configured, its changes are copied onto its partner, and then the partner is
 * configured. The private _shouldStop flag is cleared by Start and set by Stop or by an
 * unvalidated QueryConfiguration, and the run mode strategy reports exactly that flag.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.Fgen.Resources;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// Adds polling (Execute, GetPollInterval), triggering (Cancel) and run mode reporting on top
    /// of the shared base lifecycle, all keyed by InstrumentMemento and IDriverOperations.
    /// </summary>
    internal sealed class InstrumentOperations : InstrumentOperations<InstrumentMemento, IDriverOperations>,
        IPollingInstrumentOperations<InstrumentMemento, IDriverOperations>,
        ITriggeredInstrumentOperations<InstrumentMemento, IDriverOperations>,
        IRunModeInformationStrategy
    {
        /// <summary>
        /// Starts false. Start clears it just before base.Start. Stop outside a monitor mode change
        /// sets it, and so does QueryConfiguration when Validated is false. It is read only through
        /// IRunModeInformationStrategy.ShouldStop.
        /// </summary>
        bool _shouldStop;

        public InstrumentOperations(IDriverFactory driverFactory, IDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection, IWorkSequencer workSequencer)
            : base(driverFactory, driverOperations, notificationCollection, workSequencer)
        {
        }

        // Report not keep running based on _shouldStop, not based on InstrumentState.
        bool IRunModeInformationStrategy.ShouldStop
        {
            get
            {
                return _shouldStop;
            }
        }

        /// <summary>
        /// A fixed value that ignores the memento, separate from the 40 returned by
        /// GetPollInterval.
        /// </summary>
        public double PollInterval
        {
            get { return 250; }
        }

        /// <summary>
        /// Has no default here, so it stays null until assigned. QueryConfiguration hands it to the
        /// memento on every call.
        /// </summary>
        public IInstrumentConfigurationStatusObserver InstrumentConfigurationStatusObserver { get; set; }

        protected override string DebugControlModeNotSupportedExceptionMessage
        {
            get { return Strings.DebugControlModeNotSupportedExceptionMessage; }
        }

        protected override bool SupportsAutoMonitoring => true;

        #region Query Configuration Implementation

        /// <summary>
        /// The configuration-complete attribute is refreshed first, even when validation failed.
        /// After that, an unvalidated instrument only raises the stop flag and skips every channel
        /// query.
        /// </summary>
        public override void QueryConfiguration(InstrumentMemento instrumentMemento)
        {
            instrumentMemento.UpdateIsInstrumentConfigurationCompleteAttribute(InstrumentConfigurationStatusObserver);
            if (!Validated)
            {
                _shouldStop = true;
                return;
            }

            // All channels add their setters to one BatchedAttributeSetter, and the using block
            // disposes it once after the loop, even if a query throws.
            using (var attributeSetter = new BatchedAttributeSetter(instrumentMemento))
            {
                foreach (Channel channel in instrumentMemento.Channels)
                {
                    // The full Query runs only when this call returns true, so a channel it
                    // reports as not to be queried keeps only what this call set.
                    var queryIfEnabled = channel.TryQueryAndUpdateIfChannelDisabled(DriverOperations, attributeSetter);
                    if (queryIfEnabled)
                    {
                        channel.Query(DriverOperations, attributeSetter);
                    }
                }
            }
        }

        #endregion Query Configuration Implementation

        #region Update Immediate Attributes Implementation

        /// <summary>
        /// Nothing is pushed in MonitorMode. Otherwise, only channels whose operation mode is not
        /// Idle receive the changed immediate attributes and, when requested, a software trigger.
        /// </summary>
        public override void UpdateImmediateAttributes(InstrumentMemento instrumentMemento,
            IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            if (instrumentMemento.MonitorMode.CurrentValue == MonitorMode.MonitorMode)
            {
                return;
            }

            foreach (Channel channel in instrumentMemento.Channels)
            {
                if (channel.ActiveConfiguration.OperationMode.CurrentValue != OperationMode.Idle)
                {
                    channel.ConfigureImmediateAttributes(DriverOperations, changedImmediateDriverAttributes);

                    // A trigger goes out only if it is both requested and Available. Start marks
                    // it available for Independent channels and for the first channel of a dual
                    // device. Stop and the dual-mode configuration mark it unavailable again.
                    if (channel.TriggerConfiguration.SendSoftwareTrigger.CurrentValue &&
                        channel.TriggerConfiguration.SendSoftwareTrigger.Available)
                    {
                        DriverOperations.SendSoftwareTrigger(channel.SourceIdInfo);
                        channel.TriggerConfiguration.UpdateSendSoftwareTrigger();
                        
                        // In Dual mode the partner is the channel whose OtherChannelAlias equals
                        // this channel's alias. Single throws if there is no such channel or more
                        // than one. The partner's trigger attribute is updated without sending it
                        // a second trigger.
                        if (channel.ArbEngineMode.CurrentValue == ArbEngineMode.Dual)
                        {
                            var otherChannel = instrumentMemento.Channels.OfType<Channel>()
                                .Single(ch => ch.OtherChannelAlias.CurrentValue == channel.Alias.CurrentValue);
                            otherChannel.TriggerConfiguration.UpdateSendSoftwareTrigger();
                        }
                    }
                }
            }
        }

        #endregion Update Immediate Attributes Implementation

        #region Start Implementation

        /// <summary>
        /// Availability is marked before the presence check, so when a later channel is NotPresent
        /// and MissingDeviceException is thrown, earlier channels are already marked available. In
        /// that case _shouldStop, RunStopContent and base.Start are left untouched.
        /// </summary>
        public override void Start(InstrumentMemento instrumentMemento)
        {
            foreach (Channel channel in instrumentMemento.Channels)
            {
                if (channel.ArbEngineMode.CurrentValue == ArbEngineMode.Independent
                    || channel.Source.CurrentValue.GetChannelNameFromChannelSource() == Constants.FirstChannelNumberInDualModeDevices)
                {
                    channel.TriggerConfiguration.SendSoftwareTrigger.MarkAvailable();
                }

                if (channel.DevicePresence == DevicePresence.NotPresent)
                {
                    throw new MissingDeviceException();
                }
            }

            _shouldStop = false;
            // While running, the run/stop content shows Stop. The normal Stop path sets it back to
            // Run.
            instrumentMemento.RunStopContent.CurrentValue = RunStopContent.Stop;
            base.Start(instrumentMemento);
        }

        #endregion Start Implementation

        #region Stop Implementation

        public override void Stop(InstrumentMemento instrumentMemento)
        {
            // The query is lazy and is only enumerated by HasActiveSessions in the
            // monitor-mode-change branch.
            var channelSources = instrumentMemento.Channels.Cast<Channel>().Select(c => c.SourceIdInfo.Source);
            // A normal stop disables triggers and raises the stop flag before base.Stop. Only
            // after base.Stop returns is every channel marked NotGenerating.
            if (!StoppingFromMonitorModeChange)
            {
                instrumentMemento.RunStopContent.CurrentValue = RunStopContent.Run;
                foreach (var channel in instrumentMemento.Channels.Cast<Channel>())
                {
                    channel.TriggerConfiguration.SendSoftwareTrigger.MarkNotAvailable();
                }

                _shouldStop = true;

                base.Stop(instrumentMemento);

                foreach (var channel in instrumentMemento.Channels.Cast<Channel>())
                {
                    channel.GenerationStatus.CurrentValue = GenerationStatus.NotGenerating;
                }
            }
            else
            {
                // A stop caused by a monitor mode change never calls base.Stop and leaves
                // _shouldStop as it was. It mirrors whatever the driver is doing instead.
                if (DriverOperations.HasActiveSessions(channelSources))
                {
                    var anyChannelIsGenerating = false;
                    foreach (var channel in instrumentMemento.Channels.Cast<Channel>())
                    {
                        var generationStatus = DriverOperations.QueryGenerationStatus(channel.SourceIdInfo);
                        // One channel in any state other than NotGenerating is enough. For
                        // example, statuses NotGenerating and Generating give true, so
                        // RunStopContent becomes Stop.
                        anyChannelIsGenerating |= (generationStatus != GenerationStatus.NotGenerating);
                        channel.GenerationStatus.CurrentValue = generationStatus;
                    }

                    instrumentMemento.RunStopContent.CurrentValue = (anyChannelIsGenerating) ? RunStopContent.Stop : RunStopContent.Run;
                }
                else
                {
                    foreach (var channel in instrumentMemento.Channels.Cast<Channel>())
                    {
                        // Without active sessions no status can be read, so each channel shows
                        // Unknown and RunStopContent keeps its previous value.
                        channel.GenerationStatus.CurrentValue = GenerationStatus.Unknown;
                    }
                }
            }
        }

        #endregion Stop Implementation

        /// <summary>
        /// The decision belongs entirely to the driver, given the source of every channel.
        /// </summary>
        public override bool ShouldStartAfterMonitorModeChange(IInstrumentMemento memento)
        {
            var channelSources = memento.Channels.Cast<Channel>().Select(c => c.SourceIdInfo.Source);
            return DriverOperations.ShouldStartAfterMonitorModeChange(channelSources);
        }

        #region ICommandStrategy Members

        #region Execute Implementation

        /// <summary>
        /// Each poll refreshes monitor-mode values when the instrument is monitoring or waiting for
        /// sessions. It then reads each channel's enabled state and, for enabled channels only, its
        /// generation status.
        /// </summary>
        public void Execute(InstrumentMemento instrumentMemento)
        {
            var monitorMode = instrumentMemento.MonitorMode.CurrentValue;
            var debugStatus = instrumentMemento.DebugStatus.CurrentValue;
            var isMonitorMode = monitorMode.IsMonitorMode(debugStatus) ||
                monitorMode.IsWaitingForSessions(debugStatus);

            using (var attributeSetter = new BatchedAttributeSetter(instrumentMemento))
            {
                foreach (Channel channel in instrumentMemento.Channels)
                {
                    if (isMonitorMode)
                    {
                        // This runs inside the channel loop, so with two channels every hardware
                        // channel is coerced twice per poll.
                        CoerceAndUpdateAttribute(instrumentMemento);
                        channel.QueryInMonitorMode(DriverOperations, attributeSetter);
                    }

                    // This runs for every channel in every mode. Its setter goes into the same
                    // batch as the other channel queries.
                    var queryIfEnabled = CheckAndUpdateIfChannelIsEnabled(DriverOperations, channel, attributeSetter);

                    if (queryIfEnabled)
                    {
                        channel.QueryGenerationStatus(DriverOperations, attributeSetter);
                        // Generation completion is only asked of the driver in control mode, and
                        // its return value is discarded here.
                        if (monitorMode.IsControlMode(debugStatus))
                        {
                            DriverOperations.QueryGenerationCompleted(channel.SourceIdInfo);
                        }
                    }
                }
            }
        }

        #endregion Execute Implementation

        #endregion ICommandStrategy Members

        /// <summary>
        /// During a monitor mode change the driver is not aborted, so generation already running on
        /// the hardware continues.
        /// </summary>
        public void Cancel()
        {
            if (!StoppingFromMonitorModeChange)
            {
                DriverOperations.Abort();
            }
        }

        /// <summary>
        /// In milliseconds.
        /// </summary>
        public double GetPollInterval(InstrumentMemento instrumentMemento)
        {
            return 40;
        }

        #region Update Instrument Configuration Implementation

        /// <summary>
        /// Besides the base rule, configuration is cleared whenever the update starts from the
        /// Initialized state.
        /// </summary>
        public override bool ShouldClearConfiguration(IUpdateInformation updateInformation)
        {
            return base.DefaultShouldClearConfiguration(updateInformation)
                || updateInformation.FromState == InstrumentState.Initialized;
        }

        /// <summary>
        /// Does nothing, so UpdateInstrumentConfiguration runs with no preceding step from this
        /// class.
        /// </summary>
        protected override void PreUpdateInstrumentConfiguration(InstrumentMemento instrumentMemento, IUpdateInformation updateInformation)
        {
        }

        protected override void UpdateInstrumentConfiguration(InstrumentMemento instrumentMemento,
            IUpdateInformation updateInformation, SessionType preferredSessionType)
        {
            // The order matters: values are coerced first, then partner aliases are refreshed,
            // then disabled channels are forced to Idle. Only after that are channels split by
            // ArbEngineMode and configured.
            CoerceAndUpdateAttribute(instrumentMemento);
            instrumentMemento.UpdateOtherChannelAliasAttributes();
            ValidateSourceBeforeUpdate(instrumentMemento);

            // Both Where queries are lazy and are read in the loops below, after
            // ValidateSourceBeforeUpdate has run.
            var independentModeChannels = instrumentMemento.Channels.Cast<Channel>()
                .Where(channel => channel.ArbEngineMode.CurrentValue == ArbEngineMode.Independent);
            var dualModeChannels = instrumentMemento.Channels.Cast<Channel>()
                .Where(channel => channel.ArbEngineMode.CurrentValue == ArbEngineMode.Dual);

            foreach (var channel in independentModeChannels)
            {
                channel.Configure(DriverOperations, updateInformation, preferredSessionType);
            }
 
            // Each device group must hold exactly one channel named
            // FirstChannelNumberInDualModeDevices and exactly one other channel. A group of three
            // with two non-first channels makes the second Single throw.
            var dualSetChannels = dualModeChannels
                .GroupBy(channel => channel.Source.CurrentValue.GetDeviceNameFromChannelSource());
            foreach (var dualChannelSet in dualSetChannels)
            {
                var firstChannel = dualChannelSet.Single(channel =>
                    channel.Source.CurrentValue.GetChannelNameFromChannelSource() == Constants.FirstChannelNumberInDualModeDevices);
                var secondChannel = dualChannelSet.Single(channel =>
                    channel.Source.CurrentValue.GetChannelNameFromChannelSource() != Constants.FirstChannelNumberInDualModeDevices);

                // ToList fixes both attribute sets before Configure runs. The same objects are
                // then used for the change check and for the positional Zip, which pairs items by
                // index and drops the extra items of the longer list.
                var firstChannelAttributes = firstChannel.CollectDualChannelAttributes().ToList();
                var secondChannelAttributes = secondChannel.CollectDualChannelAttributes().ToList();

                try
                {
                    firstChannel.Configure(DriverOperations, updateInformation, preferredSessionType);

                    // firstChannel.Configure() may change additional attributes that comes from secondChannel.
                    // synchronize those attributes.
                    var firstChannelChangedAttributes =
                        firstChannelAttributes.GetChangedAttributes().ToHashSet();
                    // A pair is copied from the first channel to the second when the first
                    // attribute was changed by the update or changed during
                    // firstChannel.Configure.
                    var matchedChanges =
                        (from pair in firstChannelAttributes.Zip(secondChannelAttributes, (first, second) => new
                        {
                            FirstChannelAttribute = first,
                            SecondChannelAttribute = second
                        })
                        where
                            updateInformation.ChangedDriverAttributes.Contains(pair.FirstChannelAttribute) ||
                            firstChannelChangedAttributes.Contains(pair.FirstChannelAttribute)
                        select new {pair.FirstChannelAttribute, pair.SecondChannelAttribute}).ToList();

                    InstrumentMementoUtility.SynchronizeAttributes(
                        matchedChanges.Select(pair => pair.FirstChannelAttribute),
                        matchedChanges.Select(pair => pair.SecondChannelAttribute));

                    secondChannel.Configure(DriverOperations, updateInformation, preferredSessionType);
                }
                finally
                {
                    // This runs even if either Configure throws, so the second channel of a dual
                    // pair always ends read-only and without a software trigger of its own.
                    foreach (var attribute in secondChannelAttributes)
                    {
                        attribute.MarkReadOnly();
                    }
                    secondChannel.TriggerConfiguration.SendSoftwareTrigger.MarkNotAvailable();
                }
            }
        }

        #endregion Update Instrument Configuration Implementation

        #region Change Instrument Monitor Mode Implementation

        /// <summary>
        /// Updates the debug state, forces StandardWaveform output and coerces attributes. It then
        /// re-reads ArbEngineMode from the driver, which must happen before
        /// UpdateInstrumentConfiguration splits channels by that mode. Only OffMode reconfigures
        /// the hardware.
        /// </summary>
        protected override void ChangeInstrumentMonitorMode(InstrumentMemento instrumentMemento,
                    IUpdateInformation updateInformation)
        {
            var monitorMode = instrumentMemento.MonitorMode.CurrentValue;
            var debugStatus = instrumentMemento.DebugStatus.CurrentValue;
            instrumentMemento.DebugConfiguration.UpdateInstrumentDebugState(monitorMode, debugStatus);

            instrumentMemento.FGenOutputMode.CurrentValue = FGenOutputMode.StandardWaveform;
            CoerceAndUpdateAttribute(instrumentMemento);
            UpdateArbEngineModeAttribute(instrumentMemento);

            if (monitorMode == MonitorMode.OffMode)
            {
                UpdateInstrumentConfiguration(instrumentMemento, updateInformation,
                        SessionTypeInformation.GetPreferredSessionTypeForInstrument(instrumentMemento, updateInformation));
            }
        }

        #endregion Change Instrument Monitor Mode Implementation

        #region Debug Control Support

        /// <summary>
        /// Outside control mode this always succeeds. In control mode it checks the operation modes
        /// across all channels.
        /// </summary>
        protected override ValidationResult DebugControlSupported(InstrumentMemento instrumentMemento)
        {
            var monitorMode = instrumentMemento.MonitorMode.CurrentValue;
            var debugStatus = instrumentMemento.DebugStatus.CurrentValue;

            if (!monitorMode.IsControlMode(debugStatus))
            {
                return ValidationResult.Success;
            }

            var operationModes = instrumentMemento.Channels.Cast<Channel>()
                .Select(channel =>  channel.ActiveConfiguration.OperationMode.CurrentValue)
                .ToList();

            var unsupportedOperationModes = operationModes.Any(op => (op.IsUnsupportedOperationMode()));

#pragma warning disable SA1008 // Expecting operation mode: Normal or List.
            bool standardOperationMode = operationModes.Any(op => (op == OperationMode.Normal || op == OperationMode.List));
#pragma warning restore SA1008
            bool arbOperationMode = operationModes.Any(op => op == OperationMode.Arbitrary);

            // The mix check comes first. Channels in Normal and Arbitrary get the
            // composite-session message even if another channel is also in an unsupported mode.
            if (standardOperationMode && arbOperationMode)
            {
                return new ValidationResult(Strings.DebugControlModeNotSupportedForCompositeSessionsExceptionMessage);
            }
            else if (unsupportedOperationModes)
            {
                return new ValidationResult(DebugControlModeNotSupportedExceptionMessage);
            }
            return ValidationResult.Success;
        }

        #endregion Debug Control Support

        /// <summary>
        /// Does nothing, so no statistics are reset by this class.
        /// </summary>
        protected override void ResetInstrumentStatistics(InstrumentMemento instrumentMemento)
        {
        }

        protected override ISessionOperations CreateSessionOperations(IDriverFactory driverFactory, NationalInstruments.InstrumentFramework.IDriverOperations driverOperation)
        {
            // Because of the `as` cast, this returns null when the factory's DriverUtility does
            // not implement ISessionOperations.
            return driverFactory.DriverUtility as ISessionOperations;
        }

        /// <summary>
        /// First lets the driver coerce the output mode. Then it adjusts each hardware channel's
        /// attributes for the current monitor mode and debug status. Only HardwareChannels are
        /// visited here, not Channels.
        /// </summary>
        private void CoerceAndUpdateAttribute(InstrumentMemento instrumentMemento)
        {
            instrumentMemento.UpdateAndCoerceFgenOutputModeAttribute(DriverOperations);

            var monitorMode = instrumentMemento.MonitorMode.CurrentValue;
            var debugStatus = instrumentMemento.DebugStatus.CurrentValue;
            foreach (Channel channel in instrumentMemento.HardwareChannels)
            {
                channel.UpdateAttributesBasedOnDebugState(channel.DeviceCapabilities, monitorMode, debugStatus);
            }
        }

        /// <summary>
        /// Reads the enabled state from the driver and queues it for channel.Enabled as available.
        /// The raw value is returned so the caller can decide whether to query further.
        /// </summary>
        private bool CheckAndUpdateIfChannelIsEnabled(IDriverOperations driverOperations, Channel channel, BatchedAttributeSetter attributeSetter)
        {
            var enabled = driverOperations.QueryChannelEnabled(channel.SourceIdInfo);
            attributeSetter.AddSetter(enabled, channel.Enabled, isAvailable: true);

            return enabled;
        }

        /// <summary>
        /// Acts only in control mode. A channel the driver reports as disabled is set to Enabled
        /// false and operation mode Idle directly rather than through a batch, and
        /// UpdateImmediateAttributes then skips it.
        /// </summary>
        private void ValidateSourceBeforeUpdate(InstrumentMemento instrumentMemento)
        {
            var monitorMode = instrumentMemento.MonitorMode.CurrentValue;
            var debugStatus = instrumentMemento.DebugStatus.CurrentValue;
            var isControlMode = monitorMode.IsControlMode(debugStatus);

            if (!isControlMode)
            {
                return;
            }

            foreach (Channel channel in instrumentMemento.Channels)
            {
                var channelEnabled = DriverOperations.QueryChannelEnabled(channel.SourceIdInfo);
                if (!channelEnabled)
                {
                    channel.Enabled.CurrentValue = false;
                    channel.ActiveConfiguration.OperationMode.CurrentValue = OperationMode.Idle;
                }
            }
        }

        /// <summary>
        /// Copies each hardware channel's ArbEngineMode from the driver, replacing any value held
        /// in the memento.
        /// </summary>
        private void UpdateArbEngineModeAttribute(InstrumentMemento instrumentMemento)
        {
            foreach (Channel channel in instrumentMemento.HardwareChannels)
            {
                var arbEngineMode = DriverOperations.QueryArbEngineMode(channel.SourceIdInfo);
                channel.ArbEngineMode.CurrentValue = arbEngineMode;
            }
        }
    }
}
