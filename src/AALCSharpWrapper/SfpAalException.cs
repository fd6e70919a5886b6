using System;

namespace NationalInstruments.InstrumentFramework.AALCSharpWrapper
{
    /// <summary>
    /// The error an analysis library function returned.
    /// </summary>
    internal sealed class SfpAalException : Exception
    {
        /// <summary>
        /// ErrorCode keeps the numeric code the library returned, separate from the message text.
        /// </summary>
        public SfpAalException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
