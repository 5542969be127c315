/*
 * Base for application-specific constants that derives from Singleton<T> and implements
 * ISystemConstants. Initialize registers the instance with CommonConstants, so that later property
 * reads there are answered by this object. The virtual properties return the same defaults
 * CommonConstants uses while unregistered, and subclasses override the ones they need.
 * BusinessAssemblies loads matching assembly files on first read and keeps the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using syroto.DesignPattern;
using syroto.Logging;
using log4net;

namespace syroto.Utils {
  /// <summary>
  /// Konstanten, die beim Systemstart gesetzt werden, und darauf auch nicht mehr verändert werden dürfen.
  /// 
  /// Instanz:
  ///  Singleton
  /// </summary>
  public abstract class SystemConstantsBase<T> : Singleton<T>, ISystemConstants where T : class {
    /// <summary>
    /// Must run before CommonConstants sees any overridden value.
    /// </summary>
    public void Initialize() {
      CommonConstants.RegisterSystemConstants(this);
    }

    protected SystemConstantsBase() {
    }

    public virtual string PasswordKey {
      get {
        return CommonConstants.DefaultPasswordKey;
      }
    }

    public virtual TextBoxBase DebugBox {
      get {
        return null;
      }
    }

    public virtual int DebugBoxLineLimit {
      get {
        return CommonConstants.DefaultDebugBoxLineLimit;
      }
    }

    public virtual Form MainForm {
      get {
        return null;
      }
    }

    public virtual bool IsService {
      get {
        return false;
      }
    }

    public virtual ILog LogInLog4net {
      get {
        return null;
      }
    }

    public virtual LogType LogType {
      get {
        return LogType.Debug;
      }
    }

    /// <summary>
    /// "." means the executable's own folder, since the path is combined with Tools.GetExePath().
    /// </summary>
    public virtual string BusinessAssembliesPath {
      get {
        return ".";
      }
    }

    /// <summary>
    /// Files matching this prefix followed by "*.dll" are loaded.
    /// </summary>
    public virtual string BusinessAssembliesBasename {
      get {
        return "Business";
      }
    }

    /// <summary>
    /// Static, so one list is shared per closed generic type. Whichever instance reads it first
    /// decides the path used.
    /// </summary>
    private static List<Assembly> businessAssemblies;
    public virtual List<Assembly> BusinessAssemblies {
      get {
        if (businessAssemblies == null) {
          try {
            businessAssemblies = new List<Assembly>();
            // Searches BusinessAssembliesPath, relative to the exe folder. The entry assembly is
            // added last.
            string[] dllfiles = Directory.GetFiles(
              Path.Combine(Tools.GetExePath(), BusinessAssembliesPath),
              string.Format("{0}*.dll", BusinessAssembliesBasename));
            Assembly assembly;
            foreach (string dllfile in dllfiles) {
              assembly = Assembly.LoadFile(dllfile);
              businessAssemblies.Add(assembly);
            }
            businessAssemblies.Add(Assembly.GetEntryAssembly());
          }
          catch (Exception e) {
            // Any load failure is rethrown with only the message; the list is dropped, so the next
            // read loads it again.
            businessAssemblies = null;
            throw new Exception(string.Format("Failed to load assembly: {0}", e.Message));
          }
        }
        return businessAssemblies;
      }
    }

    /// <summary>
    /// Not virtual, and it reads the app setting on every call. "true" or "wahr" in any case, or
    /// "1", count as on.
    /// </summary>
    public bool FileLogOnlyIfNotDbLog {
      get {
        string value = Configurations.GetAppSetting("FileLogOnlyIfNotDbLog");
        return value != null && (value.ToLower() == "true" || value == "1" || value.ToLower() == "wahr");
      }
    }

    public virtual object CustomData {
      get {
        return null;
      }
    }

    public virtual string ApplicationName {
      get {
        return CommonConstants.DefaultApplicationName;
      }
    }

    public virtual string UserApplicationDataPath {
      get {
        return CommonConstants.DefaultUserApplicationDataPath;
      }
    }
  }
}
