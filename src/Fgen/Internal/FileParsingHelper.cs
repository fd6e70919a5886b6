using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.Core.IO;
using NationalInstruments.InstrumentFramework.Fgen.Resources;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// Every load method checks that the file exists and is not empty before reading it. Parse
    /// failures become an InvalidWaveformFileException: InvalidPath when the file is missing,
    /// otherwise InvalidContents.
    /// </summary>
    internal static class FileParsingHelper
    {
        /// <summary>
        /// Parse a <see paramref="fileToLoad"/> given the <see paramref="supportedSizeRange"/>, the file has a maximum of
        /// <see cref="UserDefinedFunctionSourceSettingsFields.MaximumWaveformSamples"/>.
        /// </summary>
        /// <param name="fileToLoad">File to generate waveform from. Only used for generating error messages</param>
        /// <param name="fileToLoadFullPath">Filepath to the file to parse</param>
        /// <param name="supportedSizeRange">The supported data size range for the session</param>
        /// <returns>Native double array for a full expected waveform, or null on error</returns>
        public static double[] GetValuesFromFileForUserDefinedFunction(string fileToLoad, string fileToLoadFullPath, IRange supportedSizeRange)
        {
            // The checks and the read both use this converted path, so they always look at the
            // same file.
            var longCompatiblePath = LongPath.EnsureLongPathCompatible(fileToLoadFullPath);
            ThrowIfFileIsInvalid(longCompatiblePath, fileToLoad, Strings.LoadWaveformErrorDescription);

            var parsedValues = GetWaveformSamples(fileToLoad, LongPathFile.ReadAllText(longCompatiblePath), 0);

            // A range with Minimum equal to Maximum means the session needs an exact sample count.
            // For example, range 1000..1000 with 998 parsed samples reports both counts. This
            // check runs before the general one, which would otherwise report this case with a
            // less specific message.
            if (supportedSizeRange.Minimum == supportedSizeRange.Maximum && parsedValues.Length != supportedSizeRange.Minimum)
            {
                throw new InvalidWaveformFileException(string.Format(Strings.LoadWaveformErrorDescription, fileToLoad)
                    + string.Format(Strings.FileFixedSampleSizeError, (int)supportedSizeRange.Minimum, parsedValues.Length), FileErrorType.InvalidContents);
            }
            // Both bounds are inclusive.
            if (parsedValues.Length < supportedSizeRange.Minimum || parsedValues.Length > supportedSizeRange.Maximum)
            {
                throw new InvalidWaveformFileException(string.Format(Strings.LoadWaveformErrorDescription, fileToLoad)
                    + string.Format(Strings.FileSampleSizeError, (int)supportedSizeRange.Minimum, (int)supportedSizeRange.Maximum), FileErrorType.InvalidContents);
            }

            return parsedValues;
        }

        /// <summary>
        /// Get the double array of values from a file for arbitrary waveform mode
        /// </summary>
        /// <param name="fileToLoad">File to generate waveform from. Only used for generating error messages</param>
        /// <param name="fileToLoadFullPath">Filepath to the file to parse</param>
        /// <param name="columnToRetrieve">Number of the column containing values to return; if multiple columns of data are in a file</param>
        /// <returns>Native double array for a full expected waveform, or null on error</returns>
        public static double[] GetValuesFromFileForArbitraryWaveformMode(string fileToLoad, string fileToLoadFullPath, int columnToRetrieve = 0)
        {
            var longCompatiblePath = LongPath.EnsureLongPathCompatible(fileToLoadFullPath);
            ThrowIfFileIsInvalid(longCompatiblePath, fileToLoad, Strings.LoadWaveformErrorDescription);

            // A line with fewer fields than columnToRetrieve throws inside parsing.
            // GetWaveformSamples reports it as InvalidContents.
            return GetWaveformSamples(fileToLoad, LongPathFile.ReadAllText(longCompatiblePath), columnToRetrieve);
        }

        /// <summary>
        /// Gets the two double arrays of values from a file for list mode
        /// </summary>
        /// <param name="fileToLoad">File to generate waveform from. Only used for generating error messages</param>
        /// <param name="fileToLoadFullPath">Filepath to the file to parse</param>
        /// <param name="frequencyArray">populated by method with frequency values in the user's file</param>
        /// <param name="durationArray">populated by method with duration values in the user's file</param>
        public static void GetValuesFromFileForListMode(string fileToLoad, string fileToLoadFullPath, out double[] frequencyArray, out double[] durationArray)
        {
            var longCompatiblePath = LongPath.EnsureLongPathCompatible(fileToLoadFullPath);
            ThrowIfFileIsInvalid(longCompatiblePath, fileToLoad, Strings.LoadWaveformErrorDescription);

            var fileContents = LongPathFile.ReadAllText(longCompatiblePath);
            // Row-major reading is off here, so even a single-line file is read as columns:
            // frequency in column 0, duration in column 1.
            frequencyArray = GetWaveformSamples(fileToLoad, fileContents, 0, null, false);
            durationArray = GetWaveformSamples(fileToLoad, fileContents, 1, null, false);

            // Each frequency pairs with the duration at the same index, so the counts must match.
            if (frequencyArray.Length != durationArray.Length)
            {
                throw new InvalidWaveformFileException(string.Format(Strings.LoadWaveformErrorDescription, fileToLoad), FileErrorType.InvalidContents);
            }
        }

        /// <summary>
        /// Get the byte[] of values from a file for segment mode
        /// </summary>
        /// <param name="fileToLoad">File to generate byte[] from. Only used for generating error messages</param>
        /// <param name="fileToLoadFullPath">Filepath to the file to parse</param>
        /// <returns>Native byte[] for the waveform</returns>
        public static byte[] GetBytesFromFile(string fileToLoad, string fileToLoadFullPath)
        {
            var longCompatiblePath = LongPath.EnsureLongPathCompatible(fileToLoadFullPath);
            ThrowIfFileIsInvalid(longCompatiblePath, fileToLoad, Strings.LoadWaveformErrorDescription);

            // Binary files are returned as raw bytes. They are not parsed, only checked to exist
            // and be non-empty.
            return LongPathFile.ReadAllBytes(longCompatiblePath);
        }

        /// <summary>
        /// Checks whether the file path is null or is empty.
        /// </summary>
        /// <param name="fileToLoadFullPath">Filepath to the file to check.</param>
        /// <returns>True if it is null or empty, false otherwise.</returns>
        public static bool IsFilePathEmpty(string fileToLoadFullPath)
        {
            return string.IsNullOrEmpty(fileToLoadFullPath);
        }

        /// <summary>
        /// Gets the waveform file type from the extension of a file path.
        /// </summary>
        /// <param name="fileToLoadFullPath">Filepath to the file to check.</param>
        /// <returns>CSV for .csv and .txt files, Binary for .bin files, None otherwise.</returns>
        public static WaveformFileType GetWaveformFileType(string fileToLoadFullPath)
        {
            if (IsFilePathEmpty(fileToLoadFullPath))
            {
                return WaveformFileType.None;
            }

            // The comparison ignores case, so ".CSV" is CSV. A path with no extension gives an
            // empty string and falls to None.
            switch (System.IO.Path.GetExtension(fileToLoadFullPath).ToLowerInvariant())
            {
                case ".csv":
                case ".txt":
                    return WaveformFileType.CSV;
                case ".bin":
                    return WaveformFileType.Binary;
                default:
                    return WaveformFileType.None;
            }
        }


        /// <summary>
        /// Parse samples from file contents and convert them to doubles.
        /// </summary>
        /// <param name="fileName">The file to the read the data from. This is used for error reporting purposes.</param>
        /// <param name="fileContents">The file contents to parse and convert to doubles.</param>
        /// <param name="columnToRetrieve">The column to retrieve the data from sources that support file data.</param>
        /// <param name="customDelimiters">Optional parameter containing any custom delimiters to use.</param>
        /// <param name="supportsRowMajorFormat">Indicates whether to support reading the file in row-major format where data is separated by a delimiter on a single line.</param>
        /// <returns>An array of doubles containing the values parsed from the file.</returns>
        public static double[] GetWaveformSamples(
            string fileName,
            string fileContents,
            int columnToRetrieve,
            IEnumerable<string> customDelimiters = null,
            bool supportsRowMajorFormat = true)
        {
            // Any exception during parsing, including an out-of-range column or an empty result,
            // is reported as one InvalidContents exception carrying the file name.
            try
            {
                if (!TryParseValuesToDouble(ParseSamplesFromFile(fileContents, columnToRetrieve, customDelimiters, supportsRowMajorFormat), out var parsedSamples))
                {
                    throw new InvalidWaveformFileException(string.Format(Strings.LoadWaveformErrorDescription, fileName), FileErrorType.InvalidContents);
                }

                return parsedSamples;
            }
            catch (Exception)
            {
                throw new InvalidWaveformFileException(string.Format(Strings.LoadWaveformErrorDescription, fileName), FileErrorType.InvalidContents);
            }
        }

        /// <summary>
        /// Parses samples from a csv file where the values are separated by a defined delimiter.
        /// </summary>
        /// <param name="fileContents">String representing the contents of a file.</param>
        /// <param name="columnToRetrieve">Integer (zero-based) corresponding to the column in the csv file to retrieve.</param>
        /// <param name="customDelimiters"> an optional custom set of file delimiters for InstrumentStudio or its plugins to use </param>
        /// <param name="supportsRowMajorFormat">Indicates whether to support reading the file in row-major format where data is separated by a delimiter on a single line.</param>
        /// <returns>Array of strings in invariant culture format corresponding to the doubles in the csv; otherwise, null for invalid fileContents.</returns>
        public static string[] ParseSamplesFromFile(string fileContents, int columnToRetrieve, IEnumerable<string> customDelimiters = null, bool supportsRowMajorFormat = true)
        {
            // "\r\n" is listed first so a Windows line break splits once, not twice. Empty lines
            // are dropped, so a trailing newline adds no row. Whitespace-only lines stay and are
            // skipped later.
            var rawLineContents = fileContents.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // The current culture's list separator always applies, for example "," in en-US or ";"
            // in many European cultures. Custom delimiters are added to it, not used instead of
            // it.
            var delimiters = new[] { CultureInfo.CurrentCulture.TextInfo.ListSeparator };
            if (customDelimiters != null)
            {
                delimiters = delimiters.Concat(customDelimiters).ToArray();
            }

            // Support handling rows that are comma seperated so rows that have characters in the first column can be separated.
            if (rawLineContents.Length == 1 && supportsRowMajorFormat)
            {
                return ParseRowMajorCsvFile(rawLineContents.First(), delimiters);
            }

            // Search the lines for a double. This can allow users to insert non-numeric headers into their data files.
            // Note: other characters will also be parsed into doubles.
            int startIndex;
            // Leading lines are skipped until one whose first field parses as a double. If none
            // does, startIndex ends at Length, no data is collected, and the file fails as
            // InvalidContents.
            for (startIndex = 0; startIndex < rawLineContents.Length; startIndex++)
            {
                // Only the first field is tested, using the current culture's number format.
                if (double.TryParse(rawLineContents[startIndex].Split(delimiters, StringSplitOptions.None).First(), out _))
                {
                    break;
                }
            }

            var linesOfData = rawLineContents.Length - startIndex;

            // In this case, since the output driver doesn't support two rows and the rows aren't comma seperated,
            // assume that users inserted a numeric label into their data file. Parse from the zero-indexed column.
            if (linesOfData == 1 && supportsRowMajorFormat)
            {
                return ParseRowMajorCsvFile(rawLineContents[startIndex], delimiters);
            }

            var data = new List<string>();

            // Begin splitting the file's contents
            for (int i = 0; i < linesOfData; i++)
            {
                // Whitespace-only lines are kept by the split above, so they are skipped here.
                if (string.IsNullOrWhiteSpace(rawLineContents[i + startIndex]))
                {
                    continue;
                }

                // Empty fields are kept so column positions stay aligned; for example, in "1,,3"
                // column 2 is "3".
                data.Add(rawLineContents[i + startIndex].Split(delimiters, StringSplitOptions.None)[columnToRetrieve]);
            }

            return data.ToArray();
        }

        /// <summary>
        /// Parses data from a single line using convention when the API does not support two rows of data.
        /// </summary>
        private static string[] ParseRowMajorCsvFile(string rowMajorCsvContent, string[] delimiters)
        {
            // Row-major values drop empty and whitespace-only fields, so "1, ,2" gives two values,
            // not three.
            var parsedData = rowMajorCsvContent.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            return parsedData.Where(item => !string.IsNullOrWhiteSpace(item)).ToArray();
        }

        /// <summary>
        /// Attempts to convert each string from an array into doubles.
        /// </summary>
        /// <param name="rawSamples">Array containing parsed strings.</param>
        /// <param name="parsedSamples">Resulting consolidated data as doubles; null if fails.</param>
        /// <returns>False if function was unable to parse doubles; otherwise, true.</returns>
        private static bool TryParseValuesToDouble(string[] rawSamples, out double[] parsedSamples)
        {
            // A null or empty sample list fails, so a file with no data never yields an empty
            // waveform.
            if (rawSamples == null || rawSamples.Length == 0)
            {
                parsedSamples = null;
                return false;
            }

            parsedSamples = new double[rawSamples.Length];

            // Convert earlier parsed raw strings into doubles.
            for (int i = 0; i < rawSamples.Length; i++)
            {
                // One unparsable value fails the whole file. Parsing uses the current culture, as
                // the header search does.
                if (!double.TryParse(rawSamples[i], out double parsedDouble))
                {
                    parsedSamples = null;
                    return false;
                }

                parsedSamples[i] = parsedDouble;
            }

            return true;
        }

        /// <summary>
        /// Throws an exception if the file given is invalid, giving a reason as to why or with what.
        /// This method takes into account file read errors (existence).
        /// </summary>
        /// <param name="longCompatiblePath">Long compatible file path of the file.</param>
        /// <param name="fileToLoad">File name of the file given.</param>
        /// <param name="errorFormat">Error prefix to append to the thrown exception.</param>
        private static void ThrowIfFileIsInvalid(string longCompatiblePath, string fileToLoad, string errorFormat)
        {
            // A missing file is reported as InvalidPath, kept apart from content errors so the
            // path and content flags can be set separately.
            if (!LongPathFile.Exists(longCompatiblePath))
            {
                throw new InvalidWaveformFileException(string.Format(Strings.LoadWaveformErrorDescription, fileToLoad)
                    + Strings.NonExistentFile, FileErrorType.InvalidPath);
            }

            // A zero-byte file exists but has nothing to parse, so it counts as a contents error.
            if (LongPathFile.GetFileSize(longCompatiblePath) <= 0)
            {
                throw new InvalidWaveformFileException(string.Format(errorFormat, fileToLoad), FileErrorType.InvalidContents);
            }
        }
    }
}
