/*
 * Exports an initialize-envoy factory for the unified document type. It binds through
 * UnifiedTaskDocumentType.ModelIdentifier, so the identifier stays in step, and the base class
 * supplies its behavior.
 */
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.InstrumentFramework.Fgen.SourceModel
{
	[ExportEnvoyServiceFactory(typeof(IInitializeEnvoy))]
	[BindsToModelDefinitionType(UnifiedTaskDocumentType.ModelIdentifier)]
	public sealed class UnifiedTaskInitializeEnvoyFactory : BaseUnifiedTaskInitializeEnvoyFactory
	{
	}
}
