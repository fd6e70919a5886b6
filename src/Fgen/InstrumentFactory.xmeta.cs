/*
 * Registers the function generator with the plugin framework through its export attribute, and
 * builds a new internal instrument on each CreateInstrument call.
 */
using System.ComponentModel.Composition;
using NationalInstruments.InstrumentFramework.Plugins;

namespace NationalInstruments.InstrumentFramework.Fgen
{
	[ExportInstrumentFactory(UnlocalizedInstrumentName, typeof(Resources.Strings), "WaveformGenerator", "WaveformGeneratorDescription", "AnalogOutput", typeof(Resources.NineGridImages), "resources/ninegridimages/fgen_16x16.xml", "resources/ninegridimages/fgen_255x100.xml", false, true, RelativeImportance, PanelPresentation.Default, ExpansionSupportType.PerHardware, true, true)]
	public sealed class InstrumentFactory : IInstrumentFactory
	{
		/// <summary>
		/// Matches identifier literals repeated in the soft front panel and task document types,
		/// which do not reference this constant, so they must be edited together.
		/// </summary>
		public const string UnlocalizedInstrumentName = "NationalInstruments.InstrumentFramework.Fgen";

		public const double RelativeImportance = 0.144;

		public IInstrument CreateInstrument(InstrumentConstructorParameters parameters)
		{
			return new Internal.Instrument(parameters);
		}
	}
}
