namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// Contains extension methods for <see cref="IFilePathAttribute" />
    /// </summary>
    internal static class FileAttributeExtensions
    {
        /// <summary>
        /// Used to determine if a file is valid.
        /// </summary>
        /// <param name="attribute">This file attribute.</param>
        /// <returns><see langword="true"/> If the <see cref="IFilePathAttribute.IsContentValid"/> or <see cref="IFilePathAttribute.IsPathValid"/> properties are <see langword="false"/>
        /// <see langword="false"/> Otherwise.</returns>
        public static bool HasError(this IFilePathAttribute attribute)
        {
            // A file counts as in error when either its path or its contents is invalid, not only
            // when both are.
            return !attribute.IsContentValid || !attribute.IsPathValid;
        }

        /// <summary>
        /// Gets the waveform file type from the extension of the file path.
        /// </summary>
        /// <param name="attribute">This file attribute.</param>
        /// <returns>The <see cref="WaveformFileType"/> of the file.</returns>
        public static WaveformFileType GetWaveformFileType(this IFilePathAttribute attribute)
        {
            // The file type comes only from the path's extension; an empty path gives None.
            return FileParsingHelper.GetWaveformFileType(attribute.CurrentValue);
        }
    }
}
