using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.InstrumentFramework.Fgen.SourceModel
{
	[ProvidedInterface(typeof(IProjectItemProvideContextMenuItems))]
	[ExportEnvoyServiceFactory(typeof(IProjectItemInfo))]
	[BindsToModelDefinitionType("NationalInstruments.InstrumentFramework.Fgen.SourceModel.UnifiedTaskDocumentType")]
	public sealed class UnifiedTaskProjectItemInfoFactory : BaseUnifiedTaskProjectItemInfoFactory
	{
	}
}
