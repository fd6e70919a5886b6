/*
 * Exports project-item information for the unified document type, bound through the shared
 * ModelIdentifier constant and declared to also provide the context-menu interface. The base class
 * supplies all members.
 */
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.InstrumentFramework.Fgen.SourceModel
{
	[ProvidedInterface(typeof(IProjectItemProvideContextMenuItems))]
	[ExportEnvoyServiceFactory(typeof(IProjectItemInfo))]
	[BindsToModelDefinitionType(UnifiedTaskDocumentType.ModelIdentifier)]
	public sealed class UnifiedTaskProjectItemInfoFactory : BaseUnifiedTaskProjectItemInfoFactory
	{
	}
}
