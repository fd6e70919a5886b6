/*
 * Builds the list of sessions offered for export, with either one entry per channel or one entry
 * per device. Channels are grouped by the device name parsed from their source. For each device it
 * looks up identity, device information and capabilities, then decides whether channels may get
 * their own sessions. That depends on device support and on whether a single active session
 * already spans several of the device's channels. Each entry carries a validation result from
 * CanExportSessionToTestStand, which checks the export flag, control mode, operation mode and
 * enabled state in a fixed order.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.TestStandIntegration;
using NationalInstruments.InstrumentFramework.Fgen.Resources;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
	// FGen's version of BaseTestStandIntegrationOperations attempts to handle bundling channel-based sessions.
	internal sealed class TestStandIntegrationOperations : BaseTestStandIntegrationOperations<InstrumentMemento, IDriverOperations>
	{
		public TestStandIntegrationOperations(InstrumentMemento memento, IDriverOperations driverOperations)
			: base(memento, driverOperations)
		{
		}

		protected override IEnumerable<ITestStandSessionExportInformation> OnCollectTestStandSessionExportInformation(bool canExport, string exportErrorMessage)
		{
			var sessionInformations = new List<ITestStandSessionExportInformation>();

			// Group channels by device
			var channelsByDeviceName = Memento.Channels.GroupBy(c => c.Source.CurrentValue.GetDeviceNameFromChannelSource());
			// Active sessions are fetched once here and filtered per device inside the loop.
			var activeSessionInformations = DriverOperations.TestStandDriverOperations.CollectActiveSessionInformation();

			foreach(var group in channelsByDeviceName)
			{
				var deviceName = group.Key;
				// First throws InvalidOperationException if no known device has this name; the
				// same applies to the source lookup below.
				var deviceIdentificationInformation = DeviceManager.DeviceIdentificationInformations.First(d => d.Name == deviceName);
				var deviceInformation = DeviceManager.GetDeviceInformation(deviceName);
				var capabilities = DeviceManager.GetDeviceCapabilities(deviceIdentificationInformation);
				// The first channel's source information stands for the whole device when support
				// for channel-based sessions is queried.
				var sourceIdInfo = DeviceManager.SourceIdentificationInformations.First(info => info.Source == group.First().Source.CurrentValue);

				// Does the device support channel-based sessions?
				var supportsChannelBasedSessions = capabilities.SupportsChannelBasedSessions(sourceIdInfo);

				// Are there sessions already that preclude channel-based sessions?
				var activeSessionsForDevice = activeSessionInformations.Where(s => s.DeviceNames.Contains(deviceName));
				// Only one active session holding more than one channel blocks per-channel
				// entries. For example, one session with two channels forces the bundled path,
				// while no sessions, or two separate sessions, do not.
				var activeSessionsPrecludeChannelBasedSessions =
					(activeSessionsForDevice.Count() == 1) &&
					(activeSessionsForDevice.First().Channels.Count() > 1);

				var channels = group.Select(c => (Channel)c);
				if (supportsChannelBasedSessions && !activeSessionsPrecludeChannelBasedSessions)
				{
					// Channel-based sessions:
					// Go through and collect the information when each channel in the memento can have its own session.
					foreach (var channel in channels)
					{
						// Each channel is validated alone, so one idle channel makes only its own
						// entry invalid.
						var channelValidationResult = CanExportSessionToTestStand(new[] { channel }, canExport, exportErrorMessage);
						sessionInformations.Add(new TestStandSessionExportInformation(deviceInformation, channelValidationResult.IsValid(), channelValidationResult.ErrorMessage, "NI-FGEN", channel.Source.CurrentValue, channel.Source.CurrentValue.GetChannelNameFromChannelSource()));
					}
				}
				else
				{
					// In the bundled path the device gets one entry for all its channels with an
					// empty channel name. Validation uses Any over the channels, so a single
					// failing channel marks the whole entry invalid.
					var validationResult = CanExportSessionToTestStand(channels, canExport, exportErrorMessage);
					sessionInformations.Add(
						new TestStandSessionExportInformation(
							new IDeviceInformation[] { deviceInformation },
							validationResult.IsValid(),
							validationResult.ErrorMessage,
							"NI-FGEN",
							channels.Select(c => c.Source.CurrentValue),
							String.Empty));
				}
			}

			return sessionInformations;
		}

		/// <summary>
		/// The checks run in order and the first failure wins. A disabled channel in List mode, for
		/// example, reports the list-mode message, not the idle one.
		/// </summary>
		private ValidationResult CanExportSessionToTestStand(IEnumerable<Channel> channels, bool canExport, string exportErrorMessage)
		{
			if (!canExport)
			{
				return new ValidationResult(exportErrorMessage);
			}

			if (Memento.MonitorMode.CurrentValue.IsControlMode(Memento.DebugStatus.CurrentValue))
			{
				return new ValidationResult(NationalInstruments.InstrumentFramework.Resources.Strings.TestStandExportErrorForDebugControlMode);
			}

			// List and Sweep channels share the list-mode error message.
			if (channels.Any(c => c.ActiveConfiguration.OperationMode.CurrentValue == OperationMode.List || c.ActiveConfiguration.OperationMode.CurrentValue == OperationMode.Sweep))
			{
				return new ValidationResult(Strings.TestStandExportErrorForListMode);
			}

			if(channels.Any(ch => ch.ActiveConfiguration.OperationMode.CurrentValue == OperationMode.Idle
									|| !ch.Enabled.CurrentValue))
			{
				return new ValidationResult(Strings.TestStandExportErrorForIdleChannels);
			}

			return ValidationResult.Success;
		}

		protected override IEnumerable<IAttributeDisplayInformation> CollectSessionAttributesForTestStandExport()
		{
			// Only the output mode is exported as a session-level attribute.
			IAttributeDisplayInformation[] attributeInformation =
			{
				AttributeDisplayInformationFactory.CreateAttributeDisplayInformation(
					Memento.FGenOutputMode.CurrentValueAsString,
					Strings.OutputMode)
			};

			return attributeInformation;
		}
	}
}
