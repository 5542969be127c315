using System;

namespace syroto.Logging
{
    /// <summary>
    /// Provides optional logging properties.
    /// </summary>
    [Flags]
    public enum LogOptions : short
    {
        /// <summary>
        /// These are bit flags, so the options combine; for example 3 means both time and date.
        /// </summary>
        None = 0,

        /*
         * The logger should log the time with date in its string representation.
         */
        LogTimeInText = 1,

        /*
         * The logger should log the date in its string representation.
         */
        LogDateInText = 2,

        /*
         * Logs the execution thread
         */
        LogThreadInText = 4
    }
}
