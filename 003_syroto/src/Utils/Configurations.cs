using System;
using System.Configuration;
using syroto.Logging;
using System.Collections.Generic;
using System.IO;

namespace syroto.Utils
{
    /// <summary>
    /// Hilfsklasse zum vereinfachten Zugriff auf die Konfigurationsdateien, welche von der .NET-Laufzeitumgebung erstellt werden (App.config bzw. Web.config).
    /// </summary>
    public static class Configurations
    {
        /// <summary>
        /// Each cached configuration is loaded once on first access and then reused for the life of
        /// the process, so changes made to the file on disk by other processes are not picked up.
        /// </summary>
        private static Configuration exeConfig;
        private static Configuration machineConfig;
        private static Configuration localConfig;

        /// <summary>
        /// Gibt die aktuelle Konfigurationsdatei des Programmes zurück.
        /// </summary>
        public static Configuration ExeConfig
        {
            get
            {
                if (exeConfig == null)
                {
                    // Web applications have no exe configuration to open, so ExeConfig must be
                    // assigned through the setter before any member that reads it runs.
                    if ((Tools.IsWebApplication()))
                        throw new Exception("In web applications Configurations.ExeConfig must be defined before first use");
                    else
                        exeConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                }
                return exeConfig;
            }
            set
            {
                // Assigning a new configuration does not reset the cached "Default" connection
                // settings or the ConnectionStrings dictionary if they were already read.
                exeConfig = value;
            }
        }
        
        public static Configuration GetConfiguration(string configFilename)
        {
            // Opens an arbitrary config file by path, independent of the cached ExeConfig.
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = configFilename;
            return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
        }

        /// <summary>
        /// Gibt die aktuelle allgemeine Konfigurationsdatei zurück (machine.config).
        /// </summary>
        public static Configuration MachineConfig
        {
            get
            {
                if (machineConfig == null)
                {
                    machineConfig = ConfigurationManager.OpenMachineConfiguration();
                }
                return machineConfig;
            }
        }

        /// <summary>
        /// Gibt die Lokale Konfigurationsdatei des aktuellen Benutzers zurück.
        /// </summary>
        public static Configuration LocalConfig
        {
            get
            {
                if (localConfig == null)
                {
                    // PerUserRoamingAndLocal resolves to the user.config of the current Windows
                    // user, so different users see different values.
                    localConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                }
                return localConfig;
            }
        }

        private static ConnectionStringSettings settings;
        private static ConnectionStringSettings Settings
        {
            get
            {
                if (settings == null)
                {
                    // Returns null when no connection string named "Default" exists; the
                    // properties that use it then return null.
                    settings = ExeConfig.ConnectionStrings.ConnectionStrings["Default"];
                }
                return settings;
            }
        }
        
        /// <summary>
        ///  Liefert den Wert des angegebenen AppSetting aus der aktuellen Konfigurationsdatei.
        /// </summary>
        /// <param name="key">Name des AppSettings in der Konfigurationsdatei.</param>
        /// <returns>Wert des AppSettings.</returns>
        public static string GetAppSetting(string key)
        {
            return GetAppSetting(key, ExeConfig);
        }
        
        /// <summary>
        ///  Liefert den Wert des angegebenen AppSetting aus der angegebenen Konfigurationsdatei.
        /// </summary>
        /// <param name="key">Name des AppSettings in der Konfigurationsdatei.</param>
        /// <param name="config">Konfigurationsdatei</param>
        /// <returns>Wert des AppSettings</returns>
        public static string GetAppSetting(string key, Configuration config)
        {
            // Returns null both for a missing key and for a missing or null configuration, so
            // callers cannot tell these cases apart.
            if (config != null && config.AppSettings != null && config.AppSettings.Settings[key] != null)
                return config.AppSettings.Settings[key].Value;
            else
                return null;
        }

        /// <summary>
        ///  Liefert den Wert des angegebenen AppSetting aus der in fileNameExecutable angegebenen Konfigurationsdatei.
        /// </summary>
        /// <param name="key">Name des AppSettings in der Konfigurationsdatei.</param>
        /// <param name="fileNameExecutable">Dateiname der ausführbaren Datei.</param>
        /// <returns>Wert des AppSettings</returns>
        public static string GetAppSetting(string key, string fileNameExecutable)
        {
            // OpenExeConfiguration takes the path of the executable, not of its .config file.
            Configuration config = ConfigurationManager.OpenExeConfiguration(fileNameExecutable);
            return GetAppSetting(key, config);
        }

        /// <summary>
        ///  Setzt den Wert des angegebenen AppSettings in die aktuellen Konfigurationsdatei.
        /// </summary>
        /// <param name="key">Name des AppSettings in der Konfigurationsdatei.</param>
        /// <param name="value">Wert des AppSettings.</param>
        /// <returns></returns>
        public static bool SetAppSetting(string key, string value)
        {
            return SetAppSetting(key, value, ExeConfig);
        }
        
        /// <summary>
        ///  Setzt den Wert des angegebenen AppSettings in die angegebene Konfigurationsdatei.
        /// </summary>
        /// <param name="key">Name des AppSettings in der Konfigurationsdatei.</param>
        /// <param name="value">Wert des AppSettings.</param>
        /// <param name="config">Konfigurationsdatei</param>
        /// <returns></returns>
        public static bool SetAppSetting(string key, string value, Configuration config)
        {
            if (config != null && config.AppSettings != null){
                // Adds the key when it does not exist yet, so this method both inserts and
                // updates.
                if (config.AppSettings.Settings[key] == null)
                    config.AppSettings.Settings.Add(key, value);
                else
                    config.AppSettings.Settings[key].Value = value;
                // Writes the file immediately on every call; setting several keys means several
                // writes.
                config.Save(ConfigurationSaveMode.Modified);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gibt den ConnectionString ("Default") aus der Konfigurationsdatei zurück, in welchem enthaltene Passwords entschl&#252;sselt und direkt im ConnectionString vorliegen.
        /// </summary>
        public static string DefaultConnectionString
        {
            get
            {
                if (Settings != null)
                    return AddDecryptedPasswordToConnectionString(Settings.ConnectionString);
                else
                    return null;
            }
        }


        /// <summary>
        /// Enth&#228;lt Passwords (in dekodierter Form) zu einem bestehenden ConnectionString. 
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static string AddDecryptedPasswordToConnectionString(string connectionString)
        {
            // Without a password in the string, the encrypted password is taken from the
            // DbPassword app setting and appended after decryption.
            if (CommonConstants.PasswordKey != null && !connectionString.ToLower().Contains("password="))
            {
                return connectionString + ";password=" + Tools.DecryptString(GetAppSetting("DbPassword"), CommonConstants.PasswordKey);
            }
            else if (connectionString.ToLower().Contains("password="))
            {
                try
                {
                    // The pairs keep the value's casing; the StringDictionary looks the key
                    // "password" up regardless of the casing used in the configuration.
                    var keyValues = TextUtils.ExtractKeyValuePairs(connectionString, ";", "=");
                    var pwHash = keyValues["password"].Trim();
                    var password = Tools.DecryptString(pwHash, CommonConstants.PasswordKey);
                    return connectionString.Replace(pwHash, password);
                }
                catch
                {
                }
            }
            // If parsing or decryption throws, the exception is swallowed and the string is
            // returned as it was, including any encrypted password.
            return connectionString;
        }

        private static Dictionary<string, string> connectionStrings;
        /// <summary>
        /// Gibt alle ConnectionStrings aus der Konfigurationsdatei zurück, in welchem enthaltene Passwords entschl&#252;sselt und direkt im ConnectionString vorliegen.
        /// </summary>
        public static Dictionary<string, string> ConnectionStrings
        {
            get
            {
                if (connectionStrings == null)
                {
                    connectionStrings = new Dictionary<string, string>();
                    // The dictionary is built once and cached; connection strings added to the
                    // configuration later are not included.
                    foreach (ConnectionStringSettings setting in ExeConfig.ConnectionStrings.ConnectionStrings)
                    {
                        // Entries using Windows authentication are left out entirely, and the
                        // check is case-sensitive on "Integrated Security=SSPI". A duplicate name
                        // would make Add throw.
                        if (!setting.ConnectionString.Contains("Integrated Security=SSPI"))
                            connectionStrings.Add(setting.Name, AddDecryptedPasswordToConnectionString(setting.ConnectionString));
                    }
                }
                return connectionStrings;
            }
        }

        /// <summary>
        /// Gibt den ConnectionString ("Default") aus der Konfigurationsdatei zurück, in welchem enthaltene Passwords verschl&#252;sselt sind.
        /// </summary>
        public static string DefaultConnectionStringWithEncryptedPw
        {
            get
            {
                // The DbPassword value is appended as stored, without decryption.
                if (Settings != null && !Settings.ConnectionString.ToLower().Contains("password="))
                    return Settings.ConnectionString + ";password=" + Configurations.GetAppSetting("DbPassword");
                else if (Settings != null)
                    return Settings.ConnectionString;
                else
                    return null;
            }
        }


        /// <summary>
        ///  Gibt das Verzeichins der aktuelle Konfigurationsdatei zurück.
        /// </summary>
        /// <returns>Verzeichnis der Konfigurationsdatei.</returns>
        public static String GetConfigurationPath()
        {
            return Path.GetDirectoryName(ExeConfig.FilePath);
        }



    }
}
