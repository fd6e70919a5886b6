/*
 * Registers a non-file-backed task document type for the function generator purely through its
 * export attribute, and all behavior comes from the base class. The attribute repeats the
 * instrument identifier, the 0.144 importance value and the image pack URIs as literals instead of
 * reusing the InstrumentFactory or UnifiedTaskDocumentType constants. Editing those constants
 * therefore does not update this registration.
 */
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.InstrumentFramework.Fgen.Resources;

namespace NationalInstruments.InstrumentFramework.Fgen.SourceModel
{
	[ExportDocumentType(typeof(Strings), "NationalInstruments.InstrumentFramework.Fgen", null, "pack://application:,,,/NationalInstruments.InstrumentFramework.Fgen.Plugin;component/resources/images/fgen_16x16.png", "pack://application:,,,/NationalInstruments.InstrumentFramework.Fgen.Plugin;component/resources/images/fgen_32x32.png", "pack://application:,,,/NationalInstruments.InstrumentFramework.Fgen.Plugin;component/resources/ninegridimages/fgen_40x40.xml", false, UserAddableState.NoRestrictions, true, 0.144, true, "pack://application:,,,/NationalInstruments.InstrumentFramework.Fgen.Plugin;component/resources/images/fgen_16x16.png", "pack://application:,,,/NationalInstruments.InstrumentFramework.Fgen.Plugin;component/resources/images/fgen_32x32.png", false, CodeReadiness.Release, null, false, CodeReadiness.Release)]
	public sealed class TaskDocumentType : BaseNonFileBackedTaskDocumentType
	{
	}
}
