/*
 * Flag tests on FileErrorType using HasFlag, so a value combining InvalidPath and InvalidContents
 * makes both methods return true.
 */
namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal static class FileErrorTypeExtensionMethods
    {
        public static bool IsPathInvalid(this FileErrorType fileErrorType)
        {
            return fileErrorType.HasFlag(FileErrorType.InvalidPath);
        }

        public static bool IsContentInvalid(this FileErrorType fileErrorType)
        {
            return fileErrorType.HasFlag(FileErrorType.InvalidContents);
        }
    }
}
