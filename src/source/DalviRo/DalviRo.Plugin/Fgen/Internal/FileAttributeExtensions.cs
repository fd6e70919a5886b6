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
            return !attribute.IsContentValid || !attribute.IsPathValid;
        }
    }
}
