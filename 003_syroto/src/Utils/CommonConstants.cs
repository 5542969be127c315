/*
 * Serves program-wide settings through static properties. Most values are forwarded to an
 * ISystemConstants instance registered at startup, and built-in defaults are used while none is
 * registered. LogInLog4net, BusinessAssemblies and CustomData have no default and throw until
 * registration. Culture objects are created lazily and cached. DoDbUpdate combines the command
 * line with a one-time confirmation dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using System.Text;
using syroto.Logging;
using log4net;

namespace syroto.Utils {
  /// <summary>
  /// Konstanten. 
  /// Die Werte von nicht const-Konstanten (readonly, static) müssen zuerst durch 
  /// Aufruf von CommonConstants.RegisterSystemConstants gesetzt werden.
  /// </summary>
  public static class CommonConstants {
    /// <summary>
    /// Stays null until RegisterSystemConstants runs; every forwarding property checks it through
    /// CheckSystemConstantsInstance.
    /// </summary>
    static ISystemConstants systemConstants = null;

    #region Culture
    static CultureInfo englishCultureInfo = null;
    public static CultureInfo EnglishCultureInfo {
      get {
        if (englishCultureInfo == null) {
          // Created on first read and reused afterwards, like the German culture below.
          englishCultureInfo = CultureInfo.GetCultureInfo("en-US");
        }
        return englishCultureInfo;
      }
    }

    static CultureInfo germanCultureInfo = null;
    public static CultureInfo GermanCultureInfo {
      get {
        if (germanCultureInfo == null) {
          germanCultureInfo = CultureInfo.GetCultureInfo("de-DE");
        }
        return germanCultureInfo;
      }
    }

    public static NumberFormatInfo EnglishNumberFormat {
      get { return EnglishCultureInfo.NumberFormat; }
    }

    public static NumberFormatInfo GermanNumberFormat {
      get { return GermanCultureInfo.NumberFormat; }
    }

    public static DateTimeFormatInfo EnglishDateTimeFormat {
      get {
        return EnglishCultureInfo.DateTimeFormat;
      }
    }

    public static DateTimeFormatInfo GermanDateTimeFormat {
      get { return GermanCultureInfo.DateTimeFormat; }
    }


    #endregion

    private static readonly string defaultPasswortKey = "PLACEHOLDER_DEFAULT_PASSWORD_KEY";
    internal static string DefaultPasswordKey {
      get {
        return defaultPasswortKey;
      }
    }

    internal static int DefaultDebugBoxLineLimit {
      get {
        return 2000;
      }
    }
    internal static string DefaultApplicationName {
      get {
        return "Development";
      }
    }
    /// <summary>
    /// Combines the local application data folder, "syroto" and ApplicationName, so it follows the
    /// registered application name.
    /// </summary>
    public static string DefaultUserApplicationDataPath {
      get {
        return FileUtils.MultiPathCombine(
          Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
          "syroto",
          ApplicationName);
      }
    }
    /// <summary>
    /// Parsed with the current culture when the class is first used; NullDateTimeString holds the
    /// same text.
    /// </summary>
    public static readonly DateTime NullDateTime = DateTime.Parse("1/1/0001 12:00:00 AM");
    public const string NullDateTimeString = "1/1/0001 12:00:00 AM";

    public static readonly System.Text.Encoding ISO8859_15 = System.Text.Encoding.GetEncoding(28605);

    /// <summary>
    /// Returns whether an instance is registered. With throwExceptionWhenNull true it throws
    /// instead of returning false.
    /// </summary>
    static bool CheckSystemConstantsInstance(bool throwExceptionWhenNull) {
      if (throwExceptionWhenNull && systemConstants == null) {
        throw new Exception("syroto.Core: SystemConstants Instanz nicht registriert!");
      }
      return systemConstants != null;
    }

    public static string PasswordKey {
      get {
        if (CheckSystemConstantsInstance(false)) {
          return systemConstants.PasswordKey;
        }
        return DefaultPasswordKey;
      }
    }

    public static TextBoxBase DebugBox {
      get {
        if (CheckSystemConstantsInstance(false)) {
          return systemConstants.DebugBox;
        }
        return null;
      }
    }

    public static int DebugBoxLineLimit {
      get {
        if (CheckSystemConstantsInstance(false)) {
          return systemConstants.DebugBoxLineLimit;
        }
        return DefaultDebugBoxLineLimit;
      }
    }

    public static Form MainForm {
      get {
        if (CheckSystemConstantsInstance(false)) {
          return systemConstants.MainForm;
        }
        return null;
      }
    }

    public static bool IsService {
      get {
        // Short-circuits to false while nothing is registered, as FileLogOnlyIfNotDbLog does too.
        return CheckSystemConstantsInstance(false) && systemConstants.IsService;
      }
    }

    public static ILog LogInLog4net {
      get {
        // Throws when unregistered, since there is no fallback logger.
        CheckSystemConstantsInstance(true);
        return systemConstants.LogInLog4net;
      }
    }

    public static LogType LogType {
      get {
        if (CheckSystemConstantsInstance(false)) {
          return systemConstants.LogType;
        }
        return LogType.Debug;
      }
    }

    public static List<Assembly> BusinessAssemblies {
      get {
        CheckSystemConstantsInstance(true);
        return systemConstants.BusinessAssemblies;
      }
    }

    public static bool FileLogOnlyIfNotDbLog {
      get {
        return CheckSystemConstantsInstance(false) && systemConstants.FileLogOnlyIfNotDbLog;
      }
    }

    public static object CustomData {
      get {
        CheckSystemConstantsInstance(true);
        return systemConstants.CustomData;
      }
    }

    public static string ApplicationName {
      get {
        if (CheckSystemConstantsInstance(false)) {
          return systemConstants.ApplicationName;
        }
        return DefaultApplicationName;
      }
    }

    public static string UserApplicationDataPath {
      get {
        if (CheckSystemConstantsInstance(false)) {
          return systemConstants.UserApplicationDataPath;
        }
        return DefaultUserApplicationDataPath;
      }
    }

    private static bool doDbUpdate = false;
    private static bool checkedForDoDbUpdate = false;
    public static bool DoDbUpdate {
      get {
        // While CommandLineParams is still null the check is skipped and false is returned, so
        // arguments assigned later are still honored. After the first check the answer is cached.
        if (!checkedForDoDbUpdate && CommandLineParams != null) {
          foreach (string param in CommandLineParams) {
            if (param.CompareTo("dbupdate") == 0) {
              doDbUpdate = true;
            }
          }

          // Shows a modal Yes/No box once; answering No turns the flag off for the rest of the
          // run.
          if (doDbUpdate) {
            DialogResult result = MessageBox.Show("Soll die Datenbank modifiziert und auf eine neue Version gesetzt werden?",
              "Datenbank-Update",
              MessageBoxButtons.YesNo);
            doDbUpdate = result == DialogResult.Yes;
          }
          checkedForDoDbUpdate = true;
        }
        return doDbUpdate;
      }
    }

    public static string[] CommandLineParams = null;
    /// <summary>
    /// Replaces any earlier instance. Passing null makes the properties fall back to their defaults
    /// again.
    /// </summary>
    public static void RegisterSystemConstants(ISystemConstants constants) {
      systemConstants = constants;
    }

  }
}
