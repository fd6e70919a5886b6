/*
 * Exports the function generator's soft front panel through MEF. It passes the instrument
 * identifier string to the base class and adds nothing else.
 */
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.SoftFrontPanel.Design;
using System.ComponentModel.Composition;

namespace NationalInstruments.InstrumentFramework.Fgen.SourceModel
{
	[Export(typeof(ISoftFrontPanel))]
	public sealed class SoftFrontPanel : BaseSoftFrontPanel
	{
		public SoftFrontPanel()
			: base("NationalInstruments.InstrumentFramework.Fgen")
		{
		}
	}
}
