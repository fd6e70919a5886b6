using System;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// Specifies what is wrong with a waveform file; values combine.
    /// </summary>
    [Flags]
    internal enum FileErrorType
    {
        /// <summary>
        /// The error is not known.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The path does not lead to a file.
        /// </summary>
        InvalidPath = 1,

        /// <summary>
        /// The file's contents cannot be used.
        /// </summary>
        InvalidContents = 2
    }
}
