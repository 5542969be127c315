using log4net;
using System;
using System.Configuration;
using System.Collections.Specialized;
using System.Windows;
using System.Net;
using System.Reflection;

using syroto.Garlador.JalbeVan.Common;

namespace syroto.Garlador.JalbeVan.Display
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Runs before the StartupUri window is created, so the settings are loaded before any view
        /// reads them.
        /// </summary>
        private void GARLADOR_Profi_Widget_Display_Startup(object sender, StartupEventArgs e)
        {
            ConfigurationParameter.Initialize();
        }
    }

    public static class ConfigurationParameter
    {
        #region private
        private static readonly NameValueCollection appSettings = System.Configuration.ConfigurationManager.AppSettings;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static WidgetSettings widgetSettings = null;

        /// <summary>
        /// Any failure while loading is logged, and the built-in defaults are used, as for a
        /// missing file.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                widgetSettings = GetWidgetSettings();
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Fehler beim Laden der Systemkonfiguration: {0}", ex.Message);
                widgetSettings = WidgetSettings.DefaultSettings;
            }
        }

        private static WidgetSettings GetWidgetSettings()
        {
            // A missing file is not an error: built-in defaults are used and only a warning is
            // logged. A file that exists but cannot be parsed is logged by FromXmlFile, and the
            // defaults are used as well.
            if(System.IO.File.Exists(WidgetSettingsFilename))
                return WidgetSettings.FromXmlFile(WidgetSettingsFilename) ?? WidgetSettings.DefaultSettings;

            log.Warn("Fehler beim Laden der Systemkonfiguration: Datei nicht vorhanden!");
            return WidgetSettings.DefaultSettings;
        }

        /// <summary>
        /// Helper method to prevent the null values in parameters.
        /// </summary>
        /// <param name="nameValueCollection">configuration parameters</param>
        /// <param name="key">the key in the configuration parameters</param>
        /// <param name="defaultValue">the default value</param>
        /// <returns>the prescribed value if set otherwise the default. </returns>
        private static string GetValueOrDefault(this NameValueCollection nameValueCollection, string key, string defaultValue)
        {
            string value = nameValueCollection[key];
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            else
            {
                return value;
            }
        }
        #endregion

        #region DisplayConfiguration
        /// <summary>
        /// All Display properties read widgetSettings on every access, so they reflect whatever
        /// Initialize last stored.
        /// </summary>
        public static int DisplayDeparturesCount { get { return widgetSettings.Display.DepartureCount; } }
        public static IPAddress DisplayServerHost
        {
            get
            {
                IPAddress ipAddress = null;
                // An unparsable host falls back to loopback and logs an error on every read, not
                // just once.
                if(!IPAddress.TryParse(widgetSettings.Display.ServerHost, out ipAddress))
                {
                    ipAddress = IPAddress.Parse("127.0.0.1");
                    log.ErrorFormat("IP-Address is not correct formated: '{0}'", widgetSettings.Display.ServerHost);
                }
                return (ipAddress);
            }
        }
        public static int DisplayServerPort { get { return widgetSettings.Display.ServerPort; } }
        public static string DisplayServiceEndpoint { get { return widgetSettings.Display.ServiceEndpoint; } }
        public static string DisplayFallbackText1 { get { return widgetSettings.Display.FallbackText1; } }
        public static string DisplayFallbackText2 { get { return widgetSettings.Display.FallbackText2; } }
        public static string DisplayFallbackText3 { get { return widgetSettings.Display.FallbackText3; } }
        /// <summary>
        /// Environment variables in the path are expanded on each read, e.g. "%TEMP%\x" becomes the
        /// current user's temp folder.
        /// </summary>
        public static string DisplayContentPath { get { return Environment.ExpandEnvironmentVariables(widgetSettings.Display.ContentPath); } }
        #endregion

        #region AppSettings
        private static string WidgetSettingsFilename
        {
            get
            {
                // If the WidgetSettingsFile key is absent, the value passed on is null, and
                // ExpandEnvironmentVariables throws ArgumentNullException; Initialize catches and
                // logs it.
                return Environment.ExpandEnvironmentVariables(appSettings["WidgetSettingsFile"]);
            }
        }
        #endregion
    }
}
