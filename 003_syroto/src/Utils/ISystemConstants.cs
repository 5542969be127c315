namespace syroto.Utils
{
    using System.Collections.Generic;
    using Logging;

    /// <summary>
    /// A compound of logger and debug box constants.  
    /// </summary>
    public interface ISystemConstants
    {        
        #region Applicaiton

        /// <summary>
        /// Unique application key used for encryption/decryption.
        /// </summary>
        string PasswordKey { get; }

        /// <summary>
        /// Global debug location to write info, warnings and errors to.
        /// </summary>
        System.Windows.Forms.TextBoxBase DebugBox { get; }

        /// <summary>
        /// Global log limit for writing to the <see cref="DebugBox"/>. To omit real overflows of the debug
        /// most important in endless loops and similar, where the error could be hard to find.
        /// </summary>
        int DebugBoxLineLimit { get; }


        /// <summary>
        /// Provides the main form of the application.
        /// </summary>
        System.Windows.Forms.Form MainForm { get; }

        /// <summary>
        /// Gets a value indicating whether the application runs as a Windows service.
        /// </summary>
        bool IsService { get; }

        #endregion

        #region Logging
        /// <summary>
        /// Log any information as text.
        /// </summary>
        log4net.ILog LogInLog4net { get; }
        
        /// <summary>
        /// Provides one of the severity <see cref="LogType"/>.
        /// </summary>
        LogType LogType { get; }

        #endregion

        #region Application Path

        /// <summary>
        /// The directory from which the business assemblies are loaded.
        /// </summary>
        string BusinessAssembliesPath { get; }
        /// <summary>
        /// The base file name that business assembly files share.
        /// </summary>
        string BusinessAssembliesBasename { get; }
        /// <summary>
        /// The business assemblies once they are loaded.
        /// </summary>
        List<System.Reflection.Assembly> BusinessAssemblies { get; }

        /// <summary>
        /// When true, file logging is used only when logging to the database is not.
        /// </summary>
        bool FileLogOnlyIfNotDbLog { get; }
        string ApplicationName { get; }
        /// <summary>
        /// The folder under the user's application data that holds this application's files.
        /// </summary>
        string UserApplicationDataPath { get; }
        #endregion

        /// <summary>
        /// A slot for data specific to the application that the framework itself does not
        /// interpret.
        /// </summary>
        object CustomData { get; }
    }
}
