/*
 * Models one function-generator output channel: it holds the channel's attributes, reads their
 * values back from the driver, writes them to the driver, and builds the settings views and export
 * rows for them. Function settings live in two configuration objects, one per output mode. The
 * shared output-mode attribute picks which one ActiveConfiguration returns, so most calls forward
 * to whichever is current. Driver reads are queued on a BatchedAttributeSetter rather than applied
 * at once, while writes go straight through IDriverOperations using the channel's source
 * identification info. UpdateAttributes refreshes the supported value lists and the two private
 * can-set flags from device capabilities, and it runs before reads and writes so those flags match
 * the device.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.Semiconductor.Specifications;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
	internal sealed partial class Channel : HardwareChannel<IDriverOperations, IDeviceCapabilities>
	{
		#region Fields

		/// <summary>
		/// Each thread gets its own formatter. A field initializer would run on only one thread, so
		/// FormatOhms creates the formatter lazily on its first use in each thread.
		/// </summary>
		[ThreadStatic]
		private static DoubleValueFormatter _ohmFormatter;

		/// <summary>
		/// One configuration per output mode. Both are kept for the channel's whole life, so
		/// switching output mode keeps each mode's settings, and ActiveConfiguration indexes this
		/// map with the current mode.
		/// </summary>
		private readonly IDictionary<FGenOutputMode, IFunctionConfiguration> _configurationForFgenOutputMode;
		/// <summary>
		/// The caller passes this attribute in, and it is also handed to TriggerConfiguration. A
		/// change to its value switches ActiveConfiguration without any call on this channel.
		/// </summary>
		private readonly IEnumAttribute<FGenOutputMode> _fgenOutputMode;
		/// <summary>
		/// Backing attribute for DisplayColor. Its value is overwritten on every read of that
		/// property, so a value set here directly does not last past the next read.
		/// </summary>
		private readonly IStringAttribute _displayColor;

		/// <summary>
		/// Set by UpdateLoadImpedanceAttribute, and true only when the device offers more than one
		/// load impedance mode. While it is false, ConfigureOutputParameters skips writing the load
		/// impedance, and monitor mode does not switch the mode to Custom.
		/// </summary>
		private bool _canSetLoadImpedance;
		/// <summary>
		/// Set by UpdateTerminalConfigurationAttribute, and true only when more than one terminal
		/// configuration is supported. While it is false, ConfigureOutputParameters does not write
		/// the terminal configuration.
		/// </summary>
		private bool _canSetTerminalConfiguration;
		#endregion Fields

		#region Constructors

		/// <summary>
		/// Builds every attribute from the device capabilities, and the order of the steps matters.
		/// _fgenOutputMode and the configuration map must exist before anything reads
		/// ActiveConfiguration. PlotColor must be set before _displayColor copies it. The filter
		/// and engine-mode factories read SourceIdInfo and DeviceCapabilities from the base, which
		/// the base constructor has already set up.
		/// </summary>
		public Channel(HardwareChannelConstructorParameters<IDeviceCapabilities> parameters, IEnumAttribute<FGenOutputMode> fgenOutputMode, int chosenSite)
			: base(parameters)
		{
			_configurationForFgenOutputMode = new Dictionary<FGenOutputMode, IFunctionConfiguration> {
				[FGenOutputMode.StandardWaveform] = new StandardWaveformConfiguration(),
				[FGenOutputMode.ArbitraryWaveform] = new ArbitraryWaveformConfiguration()
			};

			_fgenOutputMode = fgenOutputMode;
			ActiveFunction = CreateActiveFunctionAttribute();
			// Source coerces both its initial value and new values, and UpdateSourceAttribute
			// refreshes it straight after creation.
			Source = CreateSourceAttribute(parameters.Source, UpdateBehavior.CoerceInitialValueOrNewValue);
			UpdateSourceAttribute();
			OutputEnabled = CreateOutputEnabledAttribute();
			OutputImpedance = CreateOutputImpedanceAttribute();
			LoadImpedanceMode = CreateLoadImpedanceModeAttribute();
			TerminalConfiguration = CreateTerminalConfigurationAttribute();
			CustomLoadImpedance = CreateCustomLoadImpedanceAttribute();
			AnalogFilterEnabled = CreateAnalogFilterEnabledAttribute();
			DigitalFilterEnabled = CreateDigitalFilterEnabledAttribute();
			// The plot color index is the channel index shifted by a fixed offset. For example,
			// channel index 2 gives 2 plus Constants.StartingPlotColorOffset, so each channel gets
			// a different palette entry.
			var indexValue = parameters.ChannelIndex + Constants.StartingPlotColorOffset;

			PlotColor.CurrentValue = Controls.PlotColors.GetPlotColorStringForIndex(indexValue);
			// Created only after PlotColor is set, so its initial value is this channel's plot
			// color.
			_displayColor = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.DoNotCoerceNewValue,
				new HelpSource("Fgen.Channel.DisplayColor"), PlotColor.CurrentValue);

			EventsConfiguration = CreateEventsConfiguration();

			// The trigger configuration receives the same output-mode attribute, so its trigger
			// choices follow the current mode.
			TriggerConfiguration = new TriggerConfiguration(SourceIdInfo, _fgenOutputMode, DeviceCapabilities);

			ArbEngineMode = CreateArbEngineModeAttribute();
			OtherChannelAlias = CreateOtherChannelAliasAttribute();
			GenerationStatus = CreateGenerationStatusAttribute();
			PinSiteConfiguration = new PinSiteConfiguration(this, PinMapService, chosenSite);
			// The OnPinSiteAwarePreferencesChanged method manages the setup and filtering of the ActiveSources collection,
			// which manages the visibility of dynamically-pinout-linked channels, so this method must be called on construction, after 
			// initializing the PinSiteConfiguration property.
			OnPinSiteAwarePreferencesChanged(this);
		}

		/// <summary>
		/// Copy constructor used by Duplicate. Each attribute and configuration is duplicated
		/// rather than shared, so edits to the copy leave the source channel untouched.
		/// </summary>
		public Channel(Channel clone, IChannelCollection channelCollection)
			: base(clone, channelCollection)
		{
			// Duplicates each mode's configuration under the same key, so the copy still has an
			// entry for both output modes.
			_configurationForFgenOutputMode = clone._configurationForFgenOutputMode.ToDictionary(
				pair => pair.Key,
				pair => pair.Value.Duplicate());

			// The target collection must be an InstrumentMemento, or the cast throws
			// InvalidCastException. Its output-mode attribute replaces the clone's, so the copy
			// follows the new memento instead of the original.
			var theMemento = (InstrumentMemento)channelCollection;
			_fgenOutputMode = theMemento.FGenOutputMode;
			ActiveFunction = clone.ActiveFunction.Duplicate();
			Source = clone.Source.Duplicate();
			OutputImpedance = clone.OutputImpedance.Duplicate();
			OutputEnabled = clone.OutputEnabled.Duplicate();
			LoadImpedanceMode = clone.LoadImpedanceMode.Duplicate();
			TerminalConfiguration = clone.TerminalConfiguration.Duplicate();
			CustomLoadImpedance = clone.CustomLoadImpedance.Duplicate();
			_displayColor = clone._displayColor.Duplicate();
			AnalogFilterEnabled = clone.AnalogFilterEnabled.Duplicate();
			DigitalFilterEnabled = clone.DigitalFilterEnabled.Duplicate();
			EventsConfiguration = clone.EventsConfiguration.Duplicate();
			// Given the new memento's output-mode attribute, so the copied trigger settings track
			// that memento rather than the source channel's.
			TriggerConfiguration = clone.TriggerConfiguration.Duplicate(_fgenOutputMode);
			ArbEngineMode = clone.ArbEngineMode.Duplicate();
			OtherChannelAlias = clone.OtherChannelAlias.Duplicate();
			GenerationStatus = clone.GenerationStatus.Duplicate();
			PinSiteConfiguration = clone.PinSiteConfiguration.Duplicate();
		}

		#endregion Constructors

		#region Properties

		/// <inheritdoc/>
		public override IEnumAttribute<string> Source { get; protected set; }

		/// <inheritdoc/>
		public override IEnumAttribute<string> ActiveFunction { get; protected set; }
		/// <summary>
		/// The configuration is looked up on every read, so a caller that holds the result across
		/// an output-mode change keeps the old configuration. A mode outside the two keys in the
		/// map would throw KeyNotFoundException.
		/// </summary>
		public IFunctionConfiguration ActiveConfiguration => _configurationForFgenOutputMode[_fgenOutputMode.CurrentValue];
		public IEnumAttribute<double> OutputImpedance { get; }
		public IEnumAttribute<LoadImpedanceMode> LoadImpedanceMode { get; }
		public IDoubleAttribute CustomLoadImpedance { get; }
		public IEnumAttribute<TerminalConfiguration> TerminalConfiguration { get; }
		public IBooleanAttribute OutputEnabled { get; }
		public IBooleanAttribute AnalogFilterEnabled { get; }
		public IBooleanAttribute DigitalFilterEnabled { get; }
		public ITriggerConfiguration TriggerConfiguration { get; }
		public IEnumAttribute<ArbEngineMode> ArbEngineMode { get; }
		public IStringAttribute OtherChannelAlias { get; }

		public IStringAttribute DisplayColor
		{
			get
			{
				// An idle operation mode replaces the plot color with a fixed color string. Any
				// other mode shows the channel's plot color. The value is recomputed on each read.
				_displayColor.CurrentValue = ActiveConfiguration.OperationMode.CurrentValue.IsIdle() ? "#00FFFFFF" : PlotColor.CurrentValue;
				return _displayColor;
			}
		}

		public EventsConfiguration<Event, IDriverOperations> EventsConfiguration { get; }
		public IEnumAttribute<GenerationStatus> GenerationStatus { get; }
		/// <summary>
		/// True when the active mode's configuration reports support for this source on this
		/// device. MatchesUserFilter depends on it, and ConfigureChannel forces the channel idle
		/// when it is false.
		/// </summary>
		public bool SupportsActiveFgenOutputMode => ActiveConfiguration.IsSupported(SourceIdInfo, DeviceCapabilities);

		public override bool MatchesUserFilter => base.MatchesUserFilter && SupportsActiveFgenOutputMode;
		/// <summary>
		/// The predicate accepts any source not already in ActiveSources, and also the currently
		/// selected source even when it is in ActiveSources. Operator precedence groups the null
		/// check with the equality test.
		/// </summary>
		protected override Predicate<string> ShouldConsiderSource => (string source) => !ActiveSources.Contains(source) || Source != null && Source.CurrentValue.Equals(source); // Allow current selection to be invalid when download is triggered due to regaining compatibility
		protected override bool PreventRenamesWhenPidsAreDifferent => true;

		protected override bool AllowAutomaticSourceSwitchWhenSourceUnsupported => true;

		protected override bool UpdateSourceDropDownOnForceRename => false;

		private IDeviceCapabilities DeviceCapabilities => base.DeviceCapabilities;
		/// <summary>
		/// Filter writes and exports are gated on availability, which the filter factories set once
		/// from device capabilities when the channel is built.
		/// </summary>
		private bool CanSetAnalogFilter => AnalogFilterEnabled.Available;
		private bool CanSetDigitalFilter => DigitalFilterEnabled.Available;

		/// <summary>
		/// Resolves the ohm value sent to the driver. In Custom mode it returns the user's
		/// CustomLoadImpedance, so Custom with 75 gives 75. Any other mode is looked up in the
		/// device's mode-to-value map for this source, which throws KeyNotFoundException if the map
		/// lacks that mode.
		/// </summary>
		private double LoadImpedance
		{
			get
			{
				if (LoadImpedanceMode.CurrentValue == NationalInstruments.InstrumentFramework.Fgen.LoadImpedanceMode.Custom)
					return CustomLoadImpedance.CurrentValue;

				return DeviceCapabilities.ValueForLoadImpedanceMode(SourceIdInfo)[LoadImpedanceMode.CurrentValue];
			}
		}
		#endregion Properties

		#region Public Methods

		/// <summary>
		/// True for a single-channel device, or for one that supports per-channel sessions. For
		/// example, a device with two sources and no channel-based sessions gives false.
		/// ConfigureChannel closes the session for Idle only when this holds, and the default
		/// engine mode is chosen from it.
		/// </summary>
		public static bool SupportsIdleMode(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
			=> !DoesSourceHaveMultipleChannels(sourceIdInfo, deviceCapabilities) || deviceCapabilities.SupportsChannelBasedSessions(sourceIdInfo);

		/// <summary>
		/// Queues reads of this channel's state on attributeSetter. First comes a high-priority
		/// UpdateAttributes, then the trigger, output enable, output parameters, the active
		/// function configuration and the events. Only the active configuration is read, so the
		/// other output mode's settings stay as they were.
		/// </summary>
		public void Query(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
		{
			attributeSetter.AddAction(UpdateAttributes, addHighPriorityAction: true);
			TriggerConfiguration.Query(SourceIdInfo, driverOperations, attributeSetter);
			attributeSetter.QueryAndAddAction(driverOperations.QueryOutputEnabled, SourceIdInfo, OutputEnabled);

			QueryOutputParameters(driverOperations, attributeSetter);

			ActiveConfiguration.Query(SourceIdInfo, driverOperations, attributeSetter, DeviceCapabilities, (InstrumentMemento)ChannelCollection, this);

			EventsConfiguration.Query(SourceIdInfo, driverOperations, attributeSetter);
		}

		/// <summary>
		/// Reads state while monitoring a session. A disabled channel is marked Idle by the check
		/// below, and nothing else is read for it.
		/// </summary>
		public void QueryInMonitorMode(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
		{
			if (!TryQueryAndUpdateIfChannelDisabled(driverOperations, attributeSetter))
				return;

			var operationMode = driverOperations.QueryOperationMode(SourceIdInfo);

			// In arbitrary output mode, the driver's Arbitrary operation mode is stored as Normal
			// before it reaches the arbitrary configuration. Every other combination keeps the
			// driver's value.
			if (_fgenOutputMode.CurrentValue == FGenOutputMode.ArbitraryWaveform && operationMode == OperationMode.Arbitrary)
				operationMode = OperationMode.Normal;

			// Enabled is set true here because the channel-enabled check above passed. Queueing
			// this at high priority puts it alongside the other state-refresh actions.
			attributeSetter.AddAction(() =>
			{
				ActiveConfiguration.OperationMode.CurrentValue = operationMode;
				Enabled.CurrentValue = true;
			}, addHighPriorityAction: true);

			// An unsupported operation mode is still recorded by the action above, but the full
			// Query is skipped for it.
			if (operationMode.IsUnsupportedOperationMode())
				return;

			Query(driverOperations, attributeSetter);
		}

		/// <summary>
		/// Returns the driver's channel-enabled state. When that is false, the method also queues a
		/// high-priority action that puts the active configuration in Idle and clears Enabled.
		/// Callers use the return value to decide whether to query further.
		/// </summary>
		public bool TryQueryAndUpdateIfChannelDisabled(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
		{
			var channelEnabled = driverOperations.QueryChannelEnabled(SourceIdInfo);

			if (!channelEnabled)
			{
				batchedAttributeSetter.AddAction(() =>
				{
					ActiveConfiguration.OperationMode.CurrentValue = OperationMode.Idle;
					Enabled.CurrentValue = false;
				}, addHighPriorityAction: true);
			}

			return channelEnabled;
		}

		public void QueryGenerationStatus(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
		{
			var generationState = driverOperations.QueryGenerationStatus(SourceIdInfo);

			// A disabled output overrides what the driver reports. For example, Generating with
			// the output off is stored as NotGenerating. Both driver queries run on every call.
			if (!driverOperations.QueryOutputEnabled(SourceIdInfo))
			{
				generationState = Fgen.GenerationStatus.NotGenerating;
			}

			batchedAttributeSetter.AddSetter(generationState, GenerationStatus, addHighPriorityAction: true);
		}

		/// <inheritdoc/>
		public override IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange()
		{
			// Gathers layout-affecting attributes from both output-mode configurations, not only
			// the active one. It adds the source, alias, load impedance mode, trigger type and
			// trigger mode, and the pin-site configuration's attributes.
			return _configurationForFgenOutputMode.Values.SelectMany(configuration => configuration.GetAttributesCausingLayoutChange())
				.Concat(new List<IAttribute> { Source, Alias, LoadImpedanceMode, TriggerConfiguration.Type, TriggerConfiguration.Mode })
				.Concat(PinSiteConfiguration.GetAttributesCausingLayoutChange());
		}

		/// <inheritdoc/>
		public override IChannel Duplicate(IChannelCollection channelCollection)
		{
			return new Channel(this, channelCollection);
		}

		/// <inheritdoc/>
		public override bool MatchesPinMapConnection(IConnection connection)
		{
			// Extends the base match with a case-insensitive comparison of the connection's
			// instrument type against a fixed type name.
			return base.MatchesPinMapConnection(connection) && connection.Instrument.InstrumentType.Equals("NIFGenInstrument", StringComparison.OrdinalIgnoreCase);
		}

		public void AddTierOneSettingsPanelViewModelAttributesForChannel(ISettingsPanelViewModelAttributeBuilder builder, bool showBlockSeparator, InstrumentViewModel instrumentViewModel, ChannelViewModel channelViewModel)
		{
			// The block is tagged with DisplayColor, whose getter also refreshes the color from
			// the current operation mode.
			using (builder.AddBlock(showBlockSeparator, DisplayColor.CurrentValue))
			{
				ActiveConfiguration.BuildTierOneSettingsForSource(SourceIdInfo, builder, showBlockSeparator, DeviceCapabilities, this, channelViewModel);
			}
		}

		/// <summary>
		/// These are the attributes that UpdateInactiveInControllerModeAccess locks on a non-first
		/// channel in Dual engine mode. They are the active configuration's dual-channel set, the
		/// synchronized event destination terminals, and the synchronized trigger attributes.
		/// </summary>
		public IEnumerable<IAttribute> CollectDualChannelAttributes()
		{
			return ActiveConfiguration.CollectDualChannelAttributes()
				.Concat(EventsConfiguration.CollectSynchronizedEventDestinationTerminalAttributes())
				.Concat(TriggerConfiguration.CollectSynchronizedAttributes());
		}

		/// <summary>
		/// The returned item holds the creator delegate, which builds the settings list when it is
		/// invoked. ActiveConfiguration and the idle check are therefore read at build time, not
		/// when this method runs.
		/// </summary>
		public IInstrumentPanelsTierTwoListItem CreateTierTwoListItemForChannel(string displayName, InstrumentViewModel instrumentViewModel, ChannelViewModel channelViewModel)
		{
			Action<TierTwoViewModelAttributeBuilder> addTierTwoAttributes = attributeBuilder =>
			{
				AddDisplayPathAttributeForTierTwo(attributeBuilder, Alias.Name);

				ActiveConfiguration.BuildTierTwoSettingsForSource(SourceIdInfo, attributeBuilder, DeviceCapabilities, this, channelViewModel);
				// The groups separator is added only for a non-idle channel, since an idle
				// channel's list has no groups after it.
				var hasGroups = !ActiveConfiguration.OperationMode.CurrentValue.IsIdle();

				if (hasGroups)
					AddGroupsSeparatorForTierTwo(attributeBuilder);
				CreateTierTwoForChannelAttribute(attributeBuilder);
				AddEventsDestinationTerminalViewModelAttributesForTierTwo(attributeBuilder);
				// Trigger settings are shown only when the constant flag enables end-of-sequence
				// event export.
				if (Constants.IsFGenEndOfSequenceEventExportSupported)
				{
					CreateTierTwoForTriggerConfiguration(attributeBuilder, instrumentViewModel);
				}
			};
			ViewModelAttributeListCreatorDelegate creator = attributeBuilder =>
			{
				attributeBuilder.AddChannelTerminalNameViewModelAttributes(instrumentViewModel, channelViewModel);
				// The builder passed in must be a TierTwoViewModelAttributeBuilder, or the cast
				// throws InvalidCastException.
				addTierTwoAttributes((TierTwoViewModelAttributeBuilder)attributeBuilder);
			};

			return InstrumentPanelsTierTwoListItemFactory.CreateInstrumentPanelsTierTwoListItem(displayName, Name.CurrentValue, creator);
		}

		/// <summary>
		/// Writes changes that take effect without a full reconfigure, and does nothing while the
		/// channel is disabled. UpdateAttributes runs first, so the supported lists and can-set
		/// flags are current before the output parameters are gathered and passed to the active
		/// configuration.
		/// </summary>
		public void ConfigureImmediateAttributes(IDriverOperations driverOperations, IEnumerable<IAttribute> changedDriverAttributes)
		{
			if (!Enabled.CurrentValue)
				return;

			UpdateAttributes();

			var outputParameters = GetOutputParameters();
			ActiveConfiguration.ConfigureImmediateAttributes(SourceIdInfo, changedDriverAttributes, driverOperations, DeviceCapabilities, (InstrumentMemento)ChannelCollection, outputParameters);

			// The analog filter and output enable are written after the active configuration, so
			// the output state is applied last.
			if (CanSetAnalogFilter)
				driverOperations.ConfigureAnalogFilterEnabled(SourceIdInfo, AnalogFilterEnabled.CurrentValue);

			driverOperations.ConfigureOutputEnabled(SourceIdInfo, OutputEnabled.CurrentValue);
		}

		/// <summary>
		/// Writes the output impedance unconditionally. Each other setting is written only when the
		/// device allows it, using the can-set flags from the last UpdateAttributes and the
		/// filters' availability. Call UpdateAttributes first, or the flags may be stale.
		/// </summary>
		public void ConfigureOutputParameters(IDriverOperations driverOperations)
		{
			driverOperations.ConfigureOutputImpedance(SourceIdInfo, OutputImpedance.CurrentValue);

			if (_canSetLoadImpedance)
				driverOperations.ConfigureLoadImpedance(SourceIdInfo, LoadImpedance);

			if (CanSetAnalogFilter)
				driverOperations.ConfigureAnalogFilterEnabled(SourceIdInfo, AnalogFilterEnabled.CurrentValue);

			if (CanSetDigitalFilter)
				driverOperations.ConfigureDigitalFilterEnabled(SourceIdInfo, DigitalFilterEnabled.CurrentValue);

			if (_canSetTerminalConfiguration)
				driverOperations.ConfigureTerminalConfiguration(SourceIdInfo, TerminalConfiguration.CurrentValue);
		}

		/// <summary>
		/// Takes a snapshot of the current output settings. LoadImpedance is resolved here, so
		/// Custom mode yields CustomLoadImpedance and other modes yield the device's table value.
		/// </summary>
		public OutputParameters GetOutputParameters() => new OutputParameters
		{
			AnalogFilterEnabled = AnalogFilterEnabled.CurrentValue,
			DigitalFilterEnabled = DigitalFilterEnabled.CurrentValue,
			LoadImpedance = LoadImpedance,
			OutputImpedance = OutputImpedance.CurrentValue,
			TerminalConfiguration = TerminalConfiguration.CurrentValue,
			ArbEngineMode = ArbEngineMode.CurrentValue
		};

		/// <summary>
		/// Builds the ordered list of name and value rows for export. An idle channel yields only
		/// the alias row and the operation-mode row. Otherwise the rows follow the settings order,
		/// with conditional rows for engine mode, other channel alias, custom load and each
		/// available filter, before the function, output enable, trigger and event rows.
		/// </summary>
		public override IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport()
		{
			var source = Source.CurrentValueAsString;
			var results = new List<IAttributeDisplayInformation>
			{
				AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(Alias.CurrentValue, NationalInstruments.InstrumentFramework.Resources.Strings.Name, source)
			};

			if (ActiveConfiguration.OperationMode.CurrentValue == OperationMode.Idle)
			{
				results.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ActiveConfiguration.OperationMode.CurrentValueAsString,
					Resources.Strings.OperationMode, source));
				return results;
			}

			// Engine-mode rows apply only to arbitrary output on a device with several sources
			// under this device name. The other channel alias row is added only in Dual mode.
			if (ActiveConfiguration is ArbitraryWaveformConfiguration && DoesSourceHaveMultipleChannels(SourceIdInfo, DeviceCapabilities))
			{
				results.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ArbEngineMode.CurrentValueAsString, Resources.Strings.ArbEngineMode, source));

				if (ArbEngineMode.CurrentValue == NationalInstruments.InstrumentFramework.Fgen.ArbEngineMode.Dual)
					results.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(OtherChannelAlias.CurrentValue, Resources.Strings.OtherChannelAlias, source));
			}

			results.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(OutputImpedance.CurrentValueAsString, Resources.Strings.OutputImpedance, source));
			results.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(LoadImpedanceMode.CurrentValueAsString, Resources.Strings.LoadImpedanceMode, source));

			if (LoadImpedanceMode.CurrentValue == NationalInstruments.InstrumentFramework.Fgen.LoadImpedanceMode.Custom)
				results.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(CustomLoadImpedance.FormattedValueWithUnits, Resources.Strings.CustomLoadImpedance, source));

			if (DigitalFilterEnabled.Available)
				results.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(DigitalFilterEnabled.CurrentValueAsString, Resources.Strings.DigitalFilter, source));

			if (AnalogFilterEnabled.Available)
				results.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(AnalogFilterEnabled.CurrentValueAsString, Resources.Strings.AnalogFilter, source));

			results.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(TerminalConfiguration.CurrentValueAsString, Resources.Strings.TerminalConfigurationFullName, source));

			results.AddRange(ActiveConfiguration.CollectAttributesForTestStandExport(source));

			results.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(OutputEnabled.CurrentValueAsString, Resources.Strings.OutputEnable, source));

			results.AddRange(TriggerConfiguration.CollectAttributesForTestStandExport());
			results.AddRange(EventsConfiguration.CollectAttributesForTestStandExport(Constants.OrderedHardwareEvents, source));

			return results;
		}

		/// <summary>
		/// Re-evaluates access on every call. In control mode with Idle or List, the operation mode
		/// and alias get the idle-in-control-mode modifier; in every other state it is removed
		/// again.
		/// </summary>
		public void UpdateInactiveInControllerModeAccess(InstrumentMemento instrumentMemento)
		{
			// When the instrument is in Control Mode and the session is in "None" we want to prevent the user from changing the source because when
			// they leave the instruments panels they will be prompted to "Clear All Instrument Panels" to recover.
			if (instrumentMemento.MonitorMode.CurrentValue.IsControlMode(instrumentMemento.DebugStatus.CurrentValue) &&
				(ActiveConfiguration.OperationMode.CurrentValue == OperationMode.Idle || ActiveConfiguration.OperationMode.CurrentValue == OperationMode.List))
			{
				ActiveConfiguration.OperationMode.AddAccessModifier(AttributeAccessModifier.IdleInControlMode);
				Alias.AddAccessModifier(AttributeAccessModifier.IdleInControlMode);
			}
			else
			{
				ActiveConfiguration.OperationMode.RemoveAccessModifier(AttributeAccessModifier.IdleInControlMode);
				Alias.RemoveAccessModifier(AttributeAccessModifier.IdleInControlMode);
			}

			// The first channel number of dual-mode devices is left untouched. Every other
			// channel's dual-channel attributes become read-only in Dual engine mode and return to
			// the normal read/write rules in Independent mode.
			var isInDualEngineMode = ArbEngineMode.CurrentValue == Fgen.ArbEngineMode.Dual;

			if (StringExtensions.GetChannelNameFromChannelSource(Source.CurrentValue) != Constants.FirstChannelNumberInDualModeDevices)
			{
				foreach (var attribute in CollectDualChannelAttributes())
				{
					if (isInDualEngineMode)
						attribute.MarkReadOnly();
					else
						attribute.UpdateReadWriteAccess();
				}
			}
		}

		/// <summary>
		/// Enables or disables choices in the operation-mode list without changing the current
		/// value. ConfigureChannel passes true only when the debug state is Debugger.
		/// </summary>
		public void UpdateOperatingModeList(bool isEnabled)
		{
			// enables or disables idle
			var readOnlyDictionary = ActiveConfiguration.OperationMode.SupportedEnumValueInformationPairs;
			foreach (var pair in readOnlyDictionary)
			{
				if (pair.Key == OperationMode.Idle)
				{
					pair.Value.Enabled = isEnabled;
				}
			}

			// enables or disables list and sweep
			if (ActiveConfiguration.OperationMode.CurrentValue == OperationMode.List)
				return;

			foreach (var pair in readOnlyDictionary)
			{
				if (pair.Key == OperationMode.List || pair.Key == OperationMode.Sweep)
				{
					pair.Value.Enabled = isEnabled;
				}
			}
		}

		/// <summary>
		/// When the channel is waiting for sessions, both configurations are forced to an Idle-only
		/// list, the channel is disabled, and nothing else is updated. Otherwise the active
		/// configuration updates itself, and trigger modes are narrowed to those the active
		/// configuration supports.
		/// </summary>
		public void UpdateAttributesBasedOnDebugState(IDeviceCapabilities deviceCapabilities, MonitorMode monitorMode, DebugStatus debugStatus)
		{
			if (monitorMode.IsWaitingForSessions(debugStatus))
			{
				SetOperationModeToIdleForEachConfiguration();
				Enabled.CurrentValue = false;
				return;
			}

			ActiveConfiguration.UpdateAttributesBasedOnDebugState(SourceIdInfo, deviceCapabilities, monitorMode, debugStatus);

			// In monitor mode, Custom makes LoadImpedance return CustomLoadImpedance rather than a
			// table value. This happens only when the device allows setting the load impedance.
			if (monitorMode.IsMonitorMode(debugStatus) && _canSetLoadImpedance)
				LoadImpedanceMode.CurrentValue = NationalInstruments.InstrumentFramework.Fgen.LoadImpedanceMode.Custom;

			TriggerConfiguration.UpdateTriggerModeAttribute(ActiveConfiguration.SupportedTriggerModes);
		}
		#endregion Public Methods

		#region Protected Methods

		/// <inheritdoc/>
		protected override IEnumerable<string> GetSupportedSources()
		{
			return DeviceCapabilities.Sources;
		}

		/// <inheritdoc/>
		protected override void OnDiscoveredChannelsChanged()
			=> OnPinSiteAwarePreferencesChanged(this);

		/// <summary>
		/// Applies the channel's settings to the driver in a fixed order. An unsupported output
		/// mode first forces Idle, disabled and not generating, so the Enabled line below keeps the
		/// channel disabled and the idle branch runs. UpdateAttributes then refreshes the supported
		/// lists and can-set flags before any write.
		/// </summary>
		protected override void ConfigureChannel(IDriverOperations driverOperations, SourceSearchNotificationHandler handler, IUpdateInformation updateInformation, SessionType preferredSessionType)
		{
			if (!SupportsActiveFgenOutputMode)
			{
				ActiveConfiguration.OperationMode.CurrentValue = OperationMode.Idle;
				Enabled.CurrentValue = false;
				GenerationStatus.CurrentValue = Fgen.GenerationStatus.NotGenerating;
			}

			Enabled.CurrentValue = ActiveConfiguration.OperationMode.CurrentValue != OperationMode.Idle;
			UpdateAttributes();

			// Turn output off if the operation mode changes unless the OutputEnabled attribute changed
			if (updateInformation.ChangedDriverAttributes.Contains(ActiveConfiguration.OperationMode) && !updateInformation.ChangedDriverAttributes.Contains(OutputEnabled))
				OutputEnabled.CurrentValue = false;

			// An idle channel stops here. Its session is closed only when SupportsIdleMode holds,
			// and nothing else is configured.
			if (ActiveConfiguration.OperationMode.CurrentValue == OperationMode.Idle)
			{
				if (SupportsIdleMode(SourceIdInfo, DeviceCapabilities)) // Driver does not support Idle mode on multi-channel devices
					driverOperations.CloseSession(SourceIdInfo);
				return;
			}

			// A non-idle channel needs a session before any configuration. The offset is then
			// reset for the current output and operation modes before the active configuration is
			// written.
			driverOperations.CreateSessionForSource(SourceIdInfo, preferredSessionType);

			driverOperations.ResetOffset(SourceIdInfo, _fgenOutputMode.CurrentValue, ActiveConfiguration.OperationMode.CurrentValue);

			ActiveConfiguration.Configure(SourceIdInfo, preferredSessionType, updateInformation.ChangedDriverAttributes,
				driverOperations, (InstrumentMemento)ChannelCollection, this);

			UpdateOperatingModeList(((InstrumentMemento)ChannelCollection).DebugConfiguration.InstrumentDebugState.CurrentValue == InstrumentDebugState.Debugger);
			TriggerConfiguration.Configure(SourceIdInfo, driverOperations, DeviceCapabilities, ActiveConfiguration.SupportedTriggerModes);
			// Output enable is written after the function and trigger configuration, so the output
			// turns on only after they are set. Events are configured last.
			driverOperations.ConfigureOutputEnabled(SourceIdInfo, OutputEnabled.CurrentValue);
			EventsConfiguration.Configure(SourceIdInfo, driverOperations, updateInformation);
		}

		/// <inheritdoc/>
		protected override IEnumerable<IAttribute> CollectSynchronizedHardwareChannelAttributes()
		{
			// Includes both configurations' synchronized sets, not only the active one, together
			// with the trigger and event destination terminal sets.
			return new List<IAttribute>
			{
				LoadImpedanceMode,
				OutputImpedance,
				TerminalConfiguration,
				CustomLoadImpedance,
				OutputEnabled,
				AnalogFilterEnabled,
				DigitalFilterEnabled,
				ArbEngineMode,
				OtherChannelAlias,
				GenerationStatus
			}.Concat(_configurationForFgenOutputMode.Values.SelectMany(configuration => configuration.CollectSynchronizedAttributes()))
			 .Concat(TriggerConfiguration.CollectSynchronizedAttributes())
			 .Concat(EventsConfiguration.CollectSynchronizedEventDestinationTerminalAttributes());
		}

		/// <inheritdoc/>
		protected override void ExchangeHardwareChannelConfiguration(
			IConfigurationLexicon lexicon, JContainer container, bool export)
		{
			// The lexicon must be the concrete ConfigurationLexicon, whose keys name each entry.
			// Each call copies one attribute in the direction given by export. Both output-mode
			// configurations are exchanged under separate keys, whatever mode is active, and
			// CustomLoadImpedance is stored under the LoadImpedance key.
			var theLexicon = (ConfigurationLexicon)lexicon;
			lexicon.ExchangeConfiguration(container, theLexicon.OutputEnabled, OutputEnabled, export);
			lexicon.ExchangeConfiguration(container, theLexicon.OutputImpedance, OutputImpedance, export);
			lexicon.ExchangeConfiguration(container, theLexicon.LoadImpedanceMode, LoadImpedanceMode, export);
			lexicon.ExchangeConfiguration(container, theLexicon.LoadImpedance, CustomLoadImpedance, export);
			lexicon.ExchangeConfiguration(container, theLexicon.TerminalConfiguration, TerminalConfiguration, export);
			lexicon.ExchangeConfiguration(container, theLexicon.FunctionConfiguration, _configurationForFgenOutputMode[FGenOutputMode.StandardWaveform], export);
			lexicon.ExchangeConfiguration(container, theLexicon.ArbitraryWaveformConfiguration, _configurationForFgenOutputMode[FGenOutputMode.ArbitraryWaveform], export);
			lexicon.ExchangeConfiguration(container, theLexicon.AnalogFilterEnabled, AnalogFilterEnabled, export);
			lexicon.ExchangeConfiguration(container, theLexicon.DigitalFilterEnabled, DigitalFilterEnabled, export);
			lexicon.ExchangeConfiguration(container, theLexicon.TriggerConfiguration, TriggerConfiguration, export);
			lexicon.ExchangeConfiguration(container, theLexicon.ArbEngineMode, ArbEngineMode, export);
			lexicon.ExchangeConfiguration(container, theLexicon.OtherChannelAlias, OtherChannelAlias, export);
			lexicon.ExchangeConfiguration(container, theLexicon.EventsConfiguration, EventsConfiguration, export);
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Display strings for load impedance modes. UpdateLoadImpedanceAttribute keeps only the
		/// entries the device supports.
		/// </summary>
		private static readonly IDictionary<LoadImpedanceMode, string> _uIStringForLoadImpedanceMode =
			new Dictionary<LoadImpedanceMode, string> {
				[NationalInstruments.InstrumentFramework.Fgen.LoadImpedanceMode.SameAsOutput] = Resources.Strings.LoadImpedanceSameAsOutput,
				[NationalInstruments.InstrumentFramework.Fgen.LoadImpedanceMode.OneMegaOhm] = Resources.Strings.LoadImpedanceOpen,
				[NationalInstruments.InstrumentFramework.Fgen.LoadImpedanceMode.Open] = Resources.Strings.LoadImpedanceOpen,
				[NationalInstruments.InstrumentFramework.Fgen.LoadImpedanceMode.Custom] = Resources.Strings.LoadImpedanceCustom
		};

		/// <summary>
		/// Display strings for terminal configurations. UpdateTerminalConfigurationAttribute
		/// filters them to the device's supported set.
		/// </summary>
		private static readonly IDictionary<TerminalConfiguration, string> _uIStringForTerminalConfiguration =
			new Dictionary<TerminalConfiguration, string> {
				[NationalInstruments.InstrumentFramework.Fgen.TerminalConfiguration.SingleEnded] = Resources.Strings.SingleEndedTerminalConfiguration,
				[NationalInstruments.InstrumentFramework.Fgen.TerminalConfiguration.Differential] = Resources.Strings.DifferentialTerminalConfiguration
		};

		/// <summary>
		/// Display strings for the engine mode, an attribute that is always read-only.
		/// </summary>
		private static readonly IDictionary<ArbEngineMode, string> _uIStringForArbEngineMode = new Dictionary<ArbEngineMode, string>
		{
			[NationalInstruments.InstrumentFramework.Fgen.ArbEngineMode.Independent] = Resources.Strings.Independent,
			[NationalInstruments.InstrumentFramework.Fgen.ArbEngineMode.Dual] = Resources.Strings.Dual
		};

		/// <summary>
		/// Display strings for every generation status the channel can store, including Unknown.
		/// </summary>
		private static readonly IDictionary<GenerationStatus, string> _uIStringForGenerationStatus = new Dictionary<GenerationStatus, string>
		{
			[NationalInstruments.InstrumentFramework.Fgen.GenerationStatus.Generating] = Resources.Strings.Generating,
			[NationalInstruments.InstrumentFramework.Fgen.GenerationStatus.NotGenerating] = Resources.Strings.NotGenerating,
			[NationalInstruments.InstrumentFramework.Fgen.GenerationStatus.WaitingForTrigger] = Resources.Strings.WaitingForTrigger,
			[NationalInstruments.InstrumentFramework.Fgen.GenerationStatus.Unknown] = Resources.Strings.UnknownGenerationStatus
		};

		/// <summary>
		/// Formats the value with its unit in the current UI culture.
		/// </summary>
		private static string FormatDouble(double value, DoubleValueFormatter formatter)
		{
			return formatter.FormatValueWithUnit(value, new ValuePresenterArgs(null, CultureInfo.CurrentUICulture));
		}

		/// <summary>
		/// Formats an ohm value as text with metric units. For example, 50.0 is formatted by this
		/// thread's formatter, which is created on the first call.
		/// </summary>
		private static string FormatOhms(double ohms)
		{
			if (_ohmFormatter is null)
			{
				_ohmFormatter = new DoubleValueFormatter(DoubleFormattingMode.Unspecified,
				0, false, UnitsFactory.CreateMetricUnits(Units.Ohms), -1, MetricValueFormat.None);
			}

			return FormatDouble(ohms, _ohmFormatter);
		}

		/// <summary>
		/// Counts the sources that share this source's device name. For example, three sources with
		/// that device name give 3, so the result is true. Single throws InvalidOperationException
		/// when no source in the list has this device name.
		/// </summary>
		private static bool DoesSourceHaveMultipleChannels(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities)
		{
			var deviceCounts = deviceCapabilities.Sources
				.GroupBy(element => element.GetDeviceNameFromChannelSource())
				.Single(group => group.Key == sourceIdInfo.Source.GetDeviceNameFromChannelSource()).Count();

			return deviceCounts > 1;
		}

		/// <summary>
		/// Tier Two Trigger Configuration enables trigger type and trigger export specific configurations.
		/// </summary>
		private void CreateTierTwoForTriggerConfiguration(ITierTwoViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
		{
			using (builder.AddGroup(Resources.Strings.Triggers))
			{
				TriggerConfiguration.BuildTierTwoSettingsForSource(SourceIdInfo, instrumentViewModel, builder);
			}
		}

		/// <summary>
		/// Adds the event configuration to Tier Two.
		/// </summary>
		/// <param name="builder">ViewModelAttributeBuilder</param>
		private void AddEventsDestinationTerminalViewModelAttributesForTierTwo(TierTwoViewModelAttributeBuilder builder)
		{
			EventsConfiguration.AddEventsDestinationTerminalViewModelAttributesForTierTwo(builder, Constants.OrderedHardwareEvents);
		}

		/// <summary>
		/// Adds output impedance and load impedance mode, then custom load impedance only in Custom
		/// mode, then each filter only when available, and terminal configuration last, in that
		/// display order.
		/// </summary>
		private void CreateTierTwoForChannelAttribute(ITierTwoViewModelAttributeBuilder builder)
		{
			builder.AddItem(OutputImpedance.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.OutputImpedance, EnumControlType.ComboBoxList));
			builder.AddItem(LoadImpedanceMode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.LoadImpedance, EnumControlType.ComboBoxList));

			if (LoadImpedanceMode.CurrentValue == NationalInstruments.InstrumentFramework.Fgen.LoadImpedanceMode.Custom)
				builder.AddItem(CustomLoadImpedance.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, string.Empty,
					NumericTextBoxInteractionModes.ButtonClicks | NumericTextBoxInteractionModes.ArrowKeys | NumericTextBoxInteractionModes.TextInput));

			if (DigitalFilterEnabled.Available)
				builder.AddItem(DigitalFilterEnabled.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.DigitalFilter, EnumControlType.ComboBoxList));

			if (AnalogFilterEnabled.Available)
				builder.AddItem(AnalogFilterEnabled.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.AnalogFilter, EnumControlType.ComboBoxList));

			builder.AddItem(TerminalConfiguration.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.TerminalConfiguration, EnumControlType.ComboBoxList));
		}

		private IEnumAttribute<string> CreateActiveFunctionAttribute()
		{
			var sourceValueMap = new Dictionary<string, string>
			{
				[string.Empty] = string.Empty // Idle mode state
			};

			// The empty string is both the only allowed value and the initial value.
			return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.DoNotCoerceNewValue, new HelpSource("Fgen.Channel.ActiveFunction"), sourceValueMap, string.Empty);
		}

		private IEnumAttribute<double> CreateOutputImpedanceAttribute()
		{
			// Starts with 50 ohms as its only choice. UpdateOutputImpedanceAttribute later
			// replaces the list with the device's supported impedances.
			var attribute = AttributeFactory.CreateEnumCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.CoerceInitialValueOrNewValue, new HelpSource("Fgen.Channel.OutputImpedance"),
				new Dictionary<double, string>
				{
					[50.0] = FormatOhms(50.0)
				},
				50.0);
			attribute.Label = Resources.Strings.OutputImpedanceLabelForTierOne;

			return attribute;
		}

		private IDoubleAttribute CreateCustomLoadImpedanceAttribute()
		{
			var customImpedanceValueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
				UnitsFactory.CreateMetricUnits(Units.Ohms, new List<MetricPrefix>
				{
					MetricPrefix.Micro,
					MetricPrefix.Milli,
					MetricPrefix.Kilo,
					MetricPrefix.Mega
				}), significantDigits: Constants.NumberOfDigitsForInputAttributes, suppressTrailingZerosForFixedPoint: false, metricValueFormat: MetricValueFormat.FourDigitNoGaps);

			// The custom load ranges from 1e-13 to 1e100 ohms, with 50 as the initial value. The
			// formatter shows micro through mega prefixes with a fixed number of significant
			// digits.
			var attribute = AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.CoerceInitialValueOrNewValue,
				new HelpSource("Fgen.Channel.CustomLoadImpedance"), 1e-13, 1e100, 50.0, customImpedanceValueFormatter);

			attribute.Label = Resources.Strings.LoadImpedanceLabelForTierOne;

			return attribute;
		}

		private IEnumAttribute<LoadImpedanceMode> CreateLoadImpedanceModeAttribute()
		{
			// Defaults to SameAsOutput. UpdateLoadImpedanceAttribute narrows the list to the
			// supported modes.
			return AttributeFactory.CreateEnumAttribute(
				AttributeAccessBehavior.MonitorModeReadOnly,
				UpdateBehavior.CoerceInitialValueOrNewValue,
				new HelpSource("Fgen.Channel.LoadImpedance"),
				_uIStringForLoadImpedanceMode,
				NationalInstruments.InstrumentFramework.Fgen.LoadImpedanceMode.SameAsOutput);
		}

		private IEnumAttribute<TerminalConfiguration> CreateTerminalConfigurationAttribute()
		{
			return AttributeFactory.CreateEnumAttribute(
				AttributeAccessBehavior.MonitorModeReadOnly,
				UpdateBehavior.CoerceInitialValueOrNewValue,
				new HelpSource("Fgen.Channel.TerminalConfiguration"),
				_uIStringForTerminalConfiguration,
				NationalInstruments.InstrumentFramework.Fgen.TerminalConfiguration.SingleEnded);
		}

		private IEnumAttribute<GenerationStatus> CreateGenerationStatusAttribute()
		{
			// Always read-only. Its value is set by QueryGenerationStatus and ConfigureChannel,
			// not by the user.
			return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.DoNotCoerceNewValue,
				new HelpSource("Fgen.Channel.GenerationStatus"),
				_uIStringForGenerationStatus,
				NationalInstruments.InstrumentFramework.Fgen.GenerationStatus.NotGenerating);
		}

		private IBooleanAttribute CreateOutputEnabledAttribute()
		{
			return AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.CoerceInitialValueOrNewValue,
				new HelpSource("Fgen.Channel.OutputEnabled"), false,
				NationalInstruments.InstrumentFramework.Resources.Strings.On, NationalInstruments.InstrumentFramework.Resources.Strings.Off);
		}

		private IBooleanAttribute CreateAnalogFilterEnabledAttribute()
		{
			var attribute = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.DoNotCoerceNewValue,
				new HelpSource("Fgen.Channel.AnalogFilterEnabled"), false,
				NationalInstruments.InstrumentFramework.Resources.Strings.On, NationalInstruments.InstrumentFramework.Resources.Strings.Off);

			// Availability is fixed here from the device's analog filter support and gates every
			// later write, export and view of this filter. Unlike the digital filter, this
			// attribute does not coerce new values.
			if (DeviceCapabilities.SupportsAnalogFilter(SourceIdInfo))
				attribute.MarkAvailable();
			else
				attribute.MarkNotAvailable();

			return attribute;
		}

		private IBooleanAttribute CreateDigitalFilterEnabledAttribute()
		{
			var attribute = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.CoerceInitialValueOrNewValue,
				new HelpSource("Fgen.Channel.DigitalFilterEnabled"), false,
				NationalInstruments.InstrumentFramework.Resources.Strings.On, NationalInstruments.InstrumentFramework.Resources.Strings.Off);

			if (DeviceCapabilities.SupportsDigitalFilter(SourceIdInfo))
				attribute.MarkAvailable();
			else
				attribute.MarkNotAvailable();

			return attribute;
		}

		private IEnumAttribute<ArbEngineMode> CreateArbEngineModeAttribute()
		{
			// Independent when the device supports Idle mode, Dual otherwise. The attribute itself
			// is always read-only.
			var arbEngine = SupportsIdleMode(SourceIdInfo, DeviceCapabilities)
				? NationalInstruments.InstrumentFramework.Fgen.ArbEngineMode.Independent
				: NationalInstruments.InstrumentFramework.Fgen.ArbEngineMode.Dual;
			return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.DoNotCoerceNewValue, new HelpSource("Fgen.Channel.ArbEngineMode"), _uIStringForArbEngineMode, arbEngine);
		}

		private IStringAttribute CreateOtherChannelAliasAttribute()
		{
			return AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.DoNotCoerceNewValue, new HelpSource("Fgen.Channel.OtherChannelAlias"), string.Empty);
		}

		private EventsConfiguration<Event, IDriverOperations> CreateEventsConfiguration()
		{
			return new EventsConfiguration<Event, IDriverOperations>(DeviceCapabilities.SupportedBackplaneEvents(SourceIdInfo), DeviceCapabilities.SupportedEventExportDestinationTerminals(SourceIdInfo));
		}

		/// <summary>
		/// Refreshes the pinout help, source list, output impedance, load impedance and terminal
		/// configuration from the device capabilities. The last two also reset the can-set flags
		/// used by ConfigureOutputParameters.
		/// </summary>
		private void UpdateAttributes()
		{
			UpdatePinoutHelpSourceForChannelSource(SourceIdInfo.Source);
			UpdateSourceAttribute();
			UpdateOutputImpedanceAttribute();
			UpdateLoadImpedanceAttribute();
			UpdateTerminalConfigurationAttribute();
		}

		private void UpdateLoadImpedanceAttribute()
		{
			var supportedLoadImpedanceModes = DeviceCapabilities.SupportedLoadImpedanceModes(SourceIdInfo);

			// Joins the display-string map with the supported modes, keeping only supported
			// entries and the current value. For example, a device supporting SameAsOutput and
			// Custom leaves two entries, so the attribute is writable and the flag is true.
			// ToDictionary throws ArgumentException if the device lists a mode twice.
			var dictionary = _uIStringForLoadImpedanceMode.Join(supportedLoadImpedanceModes,
				kvp => kvp.Key, impedance => impedance, (outer, inner) => outer)
				.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

			LoadImpedanceMode.UpdateSupportedEnumValuePairsAndValue(dictionary, LoadImpedanceMode.CurrentValue);

			if (dictionary.Count <= 1)
			{
				LoadImpedanceMode.MarkReadOnly();
				_canSetLoadImpedance = false;
			}
			else
			{
				LoadImpedanceMode.UpdateReadWriteAccess();
				_canSetLoadImpedance = true;
			}
		}

		private void UpdateTerminalConfigurationAttribute()
		{
			var supportedTerminalConfigurations = DeviceCapabilities.SupportedTerminalConfigurations(SourceIdInfo);

			var dictionary = _uIStringForTerminalConfiguration.Join(supportedTerminalConfigurations,
				kvp => kvp.Key, configuration => configuration, (outer, inner) => outer)
				.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

			// A current value the device does not support is replaced by the first supported one
			// before the list is updated. First throws InvalidOperationException if the device
			// reports none.
			if (!supportedTerminalConfigurations.Contains(TerminalConfiguration.CurrentValue))
			{
				// It is either the first time or in a run mode so we don't have control over this attribute.
				TerminalConfiguration.CurrentValue = supportedTerminalConfigurations.First();
			}

			TerminalConfiguration.UpdateSupportedEnumValuePairsAndValue(dictionary, TerminalConfiguration.CurrentValue);

			if (dictionary.Count <= 1)
			{
				TerminalConfiguration.MarkReadOnly();
				_canSetTerminalConfiguration = false;
			}
			else
			{
				TerminalConfiguration.UpdateReadWriteAccess();
				_canSetTerminalConfiguration = true;
			}
		}

		private void UpdateOutputImpedanceAttribute()
		{
			// Rebuilds the choices from the device-supported impedances, each formatted in ohms,
			// keeping the current value. ToDictionary throws ArgumentException if an impedance is
			// reported twice.
			var supportedImpedancePairs = DeviceCapabilities.SupportedOutputImpedances(SourceIdInfo).ToDictionary(impedance => impedance, impedance => FormatOhms(impedance));
			OutputImpedance.UpdateSupportedEnumValuePairsAndValue(supportedImpedancePairs, OutputImpedance.CurrentValue);

			// Keep Output Impedance read only when it cannot be set.
			if (supportedImpedancePairs.Count <= 1)
			{
				OutputImpedance.MarkReadOnly();
			}
			else
			{
				OutputImpedance.UpdateReadWriteAccess();
			}
		}

		/// <summary>
		/// Adds read-only engine-mode rows for arbitrary output on a multi-channel device, plus the
		/// other channel alias in Dual mode.
		/// </summary>
		private void AddArbEngineModeAttributesToTierTwo(ITierTwoViewModelAttributeBuilder builder)
		{
			if (ActiveConfiguration is ArbitraryWaveformConfiguration && DoesSourceHaveMultipleChannels(SourceIdInfo, DeviceCapabilities))
			{
				builder.AddItem(ArbEngineMode.CreateReadOnlyEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.ArbEngineMode));
				if (ArbEngineMode.CurrentValue == NationalInstruments.InstrumentFramework.Fgen.ArbEngineMode.Dual)
					builder.AddItem(OtherChannelAlias.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.OtherChannelAlias));
			}
		}

		/// <summary>
		/// Restricts each configuration's operation-mode list to Idle alone and selects Idle. This
		/// covers both configurations, not only the active one, so a later output-mode switch also
		/// lands on Idle.
		/// </summary>
		private void SetOperationModeToIdleForEachConfiguration()
		{
			var idleDictionary = new Dictionary<OperationMode, string>
			{
				[OperationMode.Idle] = Resources.Strings.Idle
			};

			foreach (var configuration in _configurationForFgenOutputMode.Values)
			{
				configuration.OperationMode.UpdateSupportedEnumValuePairsAndValue(idleDictionary, OperationMode.Idle);
			}
		}

		#endregion Private Methods
	}
}
