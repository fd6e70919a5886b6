/*
 * Reads the device's output settings back into the channel's attributes, queuing each update on
 * the batched setter instead of applying it at once. Settings the channel cannot set are not read.
 */
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
	internal sealed partial class Channel
	{
		/// <summary>
		/// Reads back the output settings the device holds; a load impedance no mode gives is shown as a custom one.
		/// </summary>
		private void QueryOutputParameters(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
		{
			attributeSetter.QueryAndAddAction(driverOperations.QueryOutputImpedance, SourceIdInfo, OutputImpedance);

			if (_canSetLoadImpedance)
			{
				var loadImpedance = driverOperations.QueryLoadImpedance(SourceIdInfo);
				// The load impedance is read now, but matching it to a mode happens when the batch
				// runs.
				attributeSetter.AddAction(() =>
				{
					// An unchanged value leaves the mode and custom value untouched.
					if (LoadImpedance == loadImpedance)
						return;

					// Exact equality is used, so the first mode whose value equals the queried
					// number wins.
					var matchingModes = DeviceCapabilities.ValueForLoadImpedanceMode(SourceIdInfo).Where(modeValue => modeValue.Value == loadImpedance).ToList();
					if (matchingModes.Any())
					{
						LoadImpedanceMode.CurrentValue = matchingModes.First().Key;
						return;
					}

					// With no matching mode, the raw value is kept as a custom load impedance.
					LoadImpedanceMode.CurrentValue = NationalInstruments.InstrumentFramework.Fgen.LoadImpedanceMode.Custom;
					CustomLoadImpedance.CurrentValue = loadImpedance;
				});
			}

			if (CanSetAnalogFilter)
				attributeSetter.QueryAndAddAction(driverOperations.QueryAnalogFilterEnabled, SourceIdInfo, AnalogFilterEnabled);

			if (CanSetDigitalFilter)
				attributeSetter.QueryAndAddAction(driverOperations.QueryDigitalFilterEnabled, SourceIdInfo, DigitalFilterEnabled);

			if (_canSetTerminalConfiguration)
				attributeSetter.QueryAndAddAction(driverOperations.QueryTerminalConfiguration, SourceIdInfo, TerminalConfiguration);
		}
	}
}
