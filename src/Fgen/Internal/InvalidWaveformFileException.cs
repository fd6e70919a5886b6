/*
 * Exception for rejected waveform files or pasted waveform content, carrying a FileErrorType that
 * defaults to Unknown when no details are given.
 */
using NationalInstruments.Semiconductor.Specifications;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class InvalidWaveformFileException : InstrumentFrameworkException
    {
        public InvalidWaveformFileException()
        {
            FileErrorType = FileErrorType.Unknown;
        }

        public InvalidWaveformFileException(string message, FileErrorType fileErrorType) : base(message)
        {
            FileErrorType = fileErrorType;
        }

        public FileErrorType FileErrorType { get; }
    }
}
