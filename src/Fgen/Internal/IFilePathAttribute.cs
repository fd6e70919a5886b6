namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// The interface of a composite attribute that represents our 'write' to attribute (a string attribute) 
    /// and the <see cref="IsPathValid"/> and <see cref="IsContentValid"/> properties.
    /// </summary>
    internal interface IFilePathAttribute : IStringAttribute
    {
        /// <summary>
        /// Gets a value that specifies whether the file path is valid.
        /// </summary>
        bool IsPathValid { get; }

        /// <summary>
        /// Gets a value that specifies whether the contents of the file path are valid.
        /// </summary>
        bool IsContentValid { get; }

        /// <summary>
        /// Gets the file name from the full file path.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// Sets the attributes that this attribute controls.
        /// </summary>
        /// <param name="isPathValid">A <see langword="bool"/> value that specifies whether the file path is valid.</param>
        /// <param name="isContentValid">A <see langword="bool"/> value that specifies whether the contents of the file path are valid.</param>
        void UpdateFilePathInformationAttribute(bool isPathValid, bool isContentValid);
    }
}
