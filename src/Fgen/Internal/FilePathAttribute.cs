namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// This class represents a string attribute that obtains its value from a file on disk. 
    /// </summary>
    internal sealed class FilePathAttribute : StringAttribute, IFilePathAttribute
    {
        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        /// <param name="accessBehavior">The attribute's default access behavior. </param>
        /// <param name="updateBehavior">The attribute's default update behavior.</param>
        /// <param name="helpSource">The attribute's default <see cref="IHelpSource" />.</param>
        /// <param name="value">The attribute's initial value.</param>
        public FilePathAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, string value) : base(accessBehavior, updateBehavior, helpSource, value)
        {
            // IsContentValid starts false and FileName is not set by this constructor.
            IsPathValid = !FileParsingHelper.IsFilePathEmpty(value);
        }

        /// <summary>
        /// Creates a new instance that exactly matches the current instance.
        /// </summary>
        /// <param name="other">The attribute to duplicate.</param>
        public FilePathAttribute(FilePathAttribute other) : base(other)
        {
            // The flags are copied rather than recomputed, since content validity cannot be
            // derived from the path string.
            IsPathValid = other.IsPathValid;
            IsContentValid = other.IsContentValid;
            FileName = other.FileName;
        }

        /// <inheritdoc/>
        public bool IsPathValid { get; private set; }

        /// <inheritdoc/>
        public bool IsContentValid { get; private set; }

        /// <inheritdoc/>
        public string FileName { get; private set; }

        /// <inheritdoc />
        public override IStringAttribute Duplicate()
        {
            return new FilePathAttribute(this);
        }

        /// <inheritdoc />
        public void UpdateFilePathInformationAttribute(bool isPathValid, bool isContentValid)
        {
            IsPathValid = isPathValid;
            IsContentValid = isContentValid;
            // This runs even when both flags are unchanged.
            MarkDirty();
        }

        /// <inheritdoc/>
        protected override void DeepCopyAttribute(Attribute<string> other)
        {
            base.DeepCopyAttribute(other);
            // The cast throws InvalidCastException unless other implements IFilePathAttribute; the
            // flags and file name are copied as they are, not recomputed from the copied value.
            IFilePathAttribute filePathOther = (IFilePathAttribute)other;
            IsContentValid = filePathOther.IsContentValid;
            IsPathValid = filePathOther.IsPathValid;
            FileName = filePathOther.FileName;
        }

        /// <inheritdoc />
        protected override void ReformatFromValue(string value)
        {
            base.ReformatFromValue(value);
            // Only an empty path clears IsPathValid here; IsContentValid keeps its previous value
            // until UpdateFilePathInformationAttribute sets it.
            IsPathValid = !FileParsingHelper.IsFilePathEmpty(value);
            FileName = Core.IO.LongPath.GetFileName(value);
        }
    }
}
