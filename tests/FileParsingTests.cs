/*
 * Tests the waveform parsing and preview helpers directly, with no device involved. Text contents
 * go through Parse into FileParsingHelper.GetWaveformSamples, the file-based entry points read
 * files written into a temporary directory, and the byte and sawtooth checks call
 * WaveformPreviewHelper. xUnit builds a new instance for each test, so each test gets its own
 * directory, which Dispose deletes. The culture test replaces the current culture and restores it
 * in finally, because column splitting follows the culture's list separator.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using NationalInstruments.InstrumentFramework.Fgen.Internal;
using Xunit;

namespace NationalInstruments.InstrumentFramework.Fgen.Tests
{
    /// <summary>The rules the waveform files and previews rest on: waveform file parsing, byte conversion, the sawtooth phase shift.</summary>
    public sealed class FileParsingTests : IDisposable
    {
        /// <summary>
        /// Lines joins rows with this string, so the line-ending loop in the header test replaces
        /// exactly this sequence.
        /// </summary>
        private static readonly string NewLine = Environment.NewLine;
        /// <summary>
        /// Created when the instance is built, so tests never share files.
        /// </summary>
        private readonly string _directory = Directory.CreateTempSubdirectory("fgen-file-tests").FullName;

        /// <summary>
        /// The recursive delete also removes every file the test wrote.
        /// </summary>
        public void Dispose() => Directory.Delete(_directory, true);

        private string Write(string name, string contents)
        {
            var path = Path.Combine(_directory, name);
            File.WriteAllText(path, contents);
            return path;
        }

        private static string Lines(params string[] lines) => string.Join(NewLine, lines);

        /// <summary>
        /// The file name is only a label here; the contents are passed directly. With no
        /// delimiters, columns split on the culture's list separator, as the culture test shows.
        /// </summary>
        private static double[] Parse(string contents, int column = 0, bool rowMajor = true, string[] delimiters = null)
            => FileParsingHelper.GetWaveformSamples("f.csv", contents, column, delimiters, rowMajor);

        [Fact]
        public void HeaderLinesAreSkippedAndTheColumnIsTaken()
        {
            // Two non-numeric header rows come before three data rows, and only the data rows are
            // expected back.
            var contents = Lines("Time,Voltage", "s,V", "0,0.5", "1,-0.5", "2,0.25");

            Assert.Equal(new[] { 0.5, -0.5, 0.25 }, Parse(contents, column: 1));
            Assert.Equal(new[] { 0.0, 1.0, 2.0 }, Parse(contents, column: 0));
            foreach (var newLine in new[] { "\n", "\r\n", "\r" }) // a file's line endings need not be the host's
            {
                // On a host whose newline is already "\r\n", that pass of the loop leaves the
                // contents unchanged.
                Assert.Equal(new[] { 0.5, -0.5, 0.25 }, Parse(contents.Replace(NewLine, newLine), column: 1));
            }
        }

        [Fact]
        public void OneLineIsReadRowMajorUnlessTheCallerTakesColumns()
        {
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Parse("1,2,,3"));                        // one line: every value, empty ones dropped
            Assert.Equal(new[] { 4.0, 5.0 }, Parse(Lines("Samples", "4,5")));              // one line of data under a header
            Assert.Equal(new[] { 1.0 }, Parse("1,2", column: 0, rowMajor: false));        // list mode: column 0 of the one row
            Assert.Equal(new[] { 2.0 }, Parse("1,2", column: 1, rowMajor: false));
        }

        [Fact]
        public void TheCultureListSeparatorAndCustomDelimitersSplitColumns()
        {
            var previous = CultureInfo.CurrentCulture;
            // The clone is writable, while InvariantCulture itself is read-only, so setting
            // ListSeparator on it would throw.
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.TextInfo.ListSeparator = ";";
            try
            {
                // This is set inside try so that finally restores the culture even when an
                // assertion fails; otherwise ";" would stay the separator for later code on this
                // thread.
                CultureInfo.CurrentCulture = culture;
                Assert.Equal(new[] { 10.0, 20.0 }, Parse(Lines("1;10", "2;20"), column: 1));
                // Explicit delimiters override the list separator, so a tab splits the rows even
                // though the culture says ";".
                Assert.Equal(new[] { 10.0, 20.0 }, Parse(Lines("1\t10", "2\t20"), column: 1, rowMajor: false, delimiters: new[] { "\t" })); // pasted list
                Assert.Throws<InvalidWaveformFileException>(() => Parse(Lines("1,10", "2,20"), column: 1)); // a comma no longer splits
            }
            finally
            {
                CultureInfo.CurrentCulture = previous;
            }
        }

        [Theory]
        [InlineData("1\n?\n3", 0)]        // a non-numeric sample
        [InlineData("Samples\nVolts", 0)]  // headers only
        [InlineData("1,2\n3", 1)]          // the column missing in a row
        public void NonNumericContentIsInvalidContents(string contents, int column)
        {
            // The inline data uses "\n", which is turned into the host newline to match what Lines
            // produces. In the third case the row "3" has no column 1.
            var error = Assert.Throws<InvalidWaveformFileException>(() => Parse(contents.Replace("\n", NewLine), column));
            Assert.Equal(FileErrorType.InvalidContents, error.FileErrorType);
        }

        [Fact]
        public void EmptyAndMissingFilesAreRejectedWithTheirErrorType()
        {
            var empty = Write("empty.csv", string.Empty);
            var missing = Path.Combine(_directory, "missing.csv");

            // An empty file counts as bad contents, while a path that does not exist is reported
            // as InvalidPath, whichever entry point reads it.
            Assert.Equal(FileErrorType.InvalidContents, Assert.Throws<InvalidWaveformFileException>(() => FileParsingHelper.GetValuesFromFileForArbitraryWaveformMode("empty.csv", empty)).FileErrorType);
            Assert.Equal(FileErrorType.InvalidContents, Assert.Throws<InvalidWaveformFileException>(() => FileParsingHelper.GetBytesFromFile("empty.csv", empty)).FileErrorType);
            Assert.Equal(FileErrorType.InvalidPath, Assert.Throws<InvalidWaveformFileException>(() => FileParsingHelper.GetValuesFromFileForArbitraryWaveformMode("missing.csv", missing)).FileErrorType);
            Assert.Equal(FileErrorType.InvalidPath, Assert.Throws<InvalidWaveformFileException>(() => FileParsingHelper.GetValuesFromFileForListMode("missing.csv", missing, out _, out _)).FileErrorType);
        }

        [Fact]
        public void UserDefinedFileOfTheWrongFixedSizeIsInvalidContents()
        {
            // A device that takes exactly 8 samples (FileFixedSampleSizeError is formatted with both sizes).
            var path = Write("four.csv", Lines("1", "2", "3", "4"));

            // Four rows are checked against a range whose bounds are both 8.
            var error = Assert.Throws<InvalidWaveformFileException>(() => FileParsingHelper.GetValuesFromFileForUserDefinedFunction("four.csv", path, new Range<double>(8, 8)));
            Assert.Equal(FileErrorType.InvalidContents, error.FileErrorType);
        }

        [Theory]
        [InlineData(WaveformDataType.Double, ByteOrder.LittleEndian)]
        [InlineData(WaveformDataType.Double, ByteOrder.BigEndian)]
        [InlineData(WaveformDataType.Short, ByteOrder.LittleEndian)]
        [InlineData(WaveformDataType.Short, ByteOrder.BigEndian)]
        public void BytesBecomeSamplesInBothByteOrders(WaveformDataType dataType, ByteOrder byteOrder)
        {
            var expected = new[] { 0.5, -1.0, 0.25 };
            var bytes = expected.SelectMany(value =>
            {
                // Shorts are the value times 32768: 0.5 gives 16384, -1.0 gives -32768, 0.25 gives
                // 8192. These convert back exactly, so an exact comparison holds.
                var item = dataType == WaveformDataType.Double ? BitConverter.GetBytes(value) : BitConverter.GetBytes((short)(value * 32768));
                // BitConverter writes in host order, so the bytes are reversed when the requested
                // order differs from it.
                return BitConverter.IsLittleEndian == (byteOrder == ByteOrder.LittleEndian) ? item : item.Reverse().ToArray();
            }).Concat(new byte[] { 0x7f }).ToArray(); // a trailing partial sample is dropped

            // The extra 0x7f is one byte, shorter than either sample size (2 or 8), so only the
            // three samples are expected.
            Assert.Equal(expected, WaveformPreviewHelper.GenerateWaveformFromBytes(bytes, dataType, byteOrder));
        }

        [Theory]
        [InlineData(90.0, 2)]     // a quarter of the 8-sample cycle
        [InlineData(-270.0, 2)]   // the same phase
        [InlineData(360.0, 0)]    // a whole cycle: no shift
        [InlineData(100.0, 2)]    // rounded to the nearest sample (2.22)
        public void SawtoothStartsAtItsPhase(double phase, int shift)
        {
            // Amplitude 1, phase 0, not inverted: this is the reference ramp that the asserts
            // below fix at -1 at index 0 and 1 at index 7.
            var ramp = new double[9];
            WaveformPreviewHelper.GenerateSawtoothWaveform(ramp, 1.0, 0.0, false);
            var shifted = new double[9];
            WaveformPreviewHelper.GenerateSawtoothWaveform(shifted, 1.0, phase, false);
            var inverted = new double[9];
            WaveformPreviewHelper.GenerateSawtoothWaveform(inverted, 1.0, phase, true);

            Assert.Equal(-1.0, ramp[0], 12);
            Assert.Equal(1.0, ramp[7], 12);
            // One sample is 360/8 = 45 degrees. For 90 degrees the shift is 2, so shifted[0]
            // equals ramp[2]. For 100 degrees, 100/45 = 2.22 rounds to 2. For -270 degrees the
            // phase wraps to 90, and 360 wraps to 0.
            Assert.Equal(Enumerable.Range(0, 8).Select(i => ramp[(i + shift) % 8]), shifted.Take(8));
            Assert.Equal(shifted[0], shifted[8]);                 // the last point closes the cycle
            // Inversion negates every point, the closing one included.
            Assert.Equal(shifted.Select(value => -value), inverted);
        }
    }
}
