namespace syroto.Logging
{
    /// <summary>
    /// The levels rise with severity, so comparing the numeric values gives a threshold check,
    /// where Warning (2) passes Warning, Error and Fatal.
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// Logs everything even additional debug information used in development.
        /// </summary>
        Debug = 0,
        
        /// <summary>
        /// Default setting, logs all messages, but no debug information.
        /// </summary>
        Info = 1,
        
        /// <summary>
        /// Logs all warnings, but no info as well as no exceptions.
        /// </summary>
        Warning = 2,
        
        /// <summary>
        /// Logs only exceptions.
        /// </summary>
        Error = 3,
        
        /// <summary>
        /// The most severe level.
        /// </summary>
        Fatal = 4
    }
}
