/*
 * Exports an initialize-envoy factory bound to the function generator's model definition string,
 * and the base class supplies its behavior.
 */
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.InstrumentFramework.Fgen.SourceModel
{
	[ExportEnvoyServiceFactory(typeof(IInitializeEnvoy))]
	[BindsToModelDefinitionType("NationalInstruments.InstrumentFramework.Fgen")]
	public sealed class TaskInitializeEnvoyFactory : BaseTaskInitializeEnvoyFactory
	{
	}
}
