/*
 * Registers the unified function generator document-and-file type with the .sfp extension, and
 * names the soft front panel it opens by default. The attribute is built from the constants below,
 * so a renamed resource key or image path must still match an entry in the plugin's resources.
 */
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.InstrumentFramework.Fgen.SourceModel
{
	[ExportDocumentAndFileType(ModelIdentifier, typeof(Resources.Strings), NameResourceKey, typeof(Resources.Strings), FileNameResourceKey, typeof(Document.Resources.Strings), "FileExtensionName", "WaveformGenerator", ".sfp", null, false, "{1}", 0.144, "", true, true, "openDocument {0}", SmallImageUri, LargeImageUri, "", true, UserAddableState.NoRestrictions, true, true, SmallImageUri, LargeImageUri, false, false, CodeReadiness.Release, null, CodeReadiness.Release, true, false)]
	public sealed class UnifiedTaskDocumentType : BaseUnifiedTaskDocumentType
	{
		/// <summary>
		/// The unified initialize-envoy and project-item factories bind through this constant too,
		/// so changing it moves all three together.
		/// </summary>
		public const string ModelIdentifier = "NationalInstruments.InstrumentFramework.Fgen.SourceModel.UnifiedTaskDocumentType";

		private const string NameResourceKey = "WaveformGenerator";

		private const string FileNameResourceKey = "FgenDefaultFileName";

		private const string SmallImageUri = "pack://application:,,,/NationalInstruments.InstrumentFramework.Fgen.Plugin;component/resources/images/fgen_16x16.png";

		private const string LargeImageUri = "pack://application:,,,/NationalInstruments.InstrumentFramework.Fgen.Plugin;component/resources/images/fgen_32x32.png";

		/// <summary>
		/// Equals the identifier that SoftFrontPanel passes to its base class.
		/// </summary>
		protected override string DefaultSoftFrontPanel => "NationalInstruments.InstrumentFramework.Fgen";
	}
}
