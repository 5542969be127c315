using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using syroto.Garlador.JalbeVan.Common;
using System.Linq;
using syroto.Utils;
using syroto.Logging;

namespace syroto.Garlador.JalbeVan.DataServer
{
    /// <summary>
    ///   Zentraler Zugriff auf alle Konfigurationsparameter.
    /// </summary>
    public static class ConfigurationParameter
    {
        /// <summary>
        /// Zugriff auf alle App-Settings
        /// </summary>
        private static readonly NameValueCollection appSettings = ConfigurationManager.AppSettings;

        /// <summary>
        /// Stays null until Initialize has loaded it successfully; every property reading StopPoint
        /// or Display throws a NullReferenceException before that or after a failed load.
        /// </summary>
        private static WidgetSettings widgetSettings = null;

        /// <summary>
        /// Standardwert für Display/DisplayTitle
        /// </summary>
        public static string DefaultDisplayTitle { get; set; }

        /// <summary>
        /// Must run before any widget-based property is read. A failed load is logged and the
        /// built-in defaults are used, so callers get no exception here.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                widgetSettings = GetWidgetSettings();
            }
            catch (Exception ex)
            {
                CommonLogger.LogError("Fehler beim Laden der Systemkonfiguration: {0}", ex.Message);
                widgetSettings = WidgetSettings.DefaultSettings;
            }
        }

        private static WidgetSettings GetWidgetSettings()
        {
            // A missing file is not an error; the built-in defaults are used instead, with a
            // warning. So they are for a file that FromXmlFile can't read.
            if(File.Exists(WidgetSettingsFilename))
            {
                return WidgetSettings.FromXmlFile(WidgetSettingsFilename) ?? WidgetSettings.DefaultSettings;
            }

            CommonLogger.LogWarn("Fehler beim Laden der Systemkonfiguration: Datei nicht vorhanden!");
            return WidgetSettings.DefaultSettings;
        }

        /// <summary>
        /// NameValueCollection : Property, um einen Wert zu Lesen; falls dass nicht geht, dann default zurück geben
        /// </summary>
        private static string GetValueOrDefault(this NameValueCollection nameValueCollection, string key,
                                                string defaultValue)
        {
            string value = nameValueCollection[key];
            // An empty value counts as missing, so an empty app setting cannot override the
            // default.
            if (string.IsNullOrEmpty(value)) return defaultValue;
            return value;
        }

        #region private members mit direktem Bezug auf den Konfigurations-Wert

        /// <summary>
        /// URI der Dynamischen Fahrgast-Information (DFI)
        /// </summary>
        private static string PulsWebApiUri
        {
           get { return GetValueOrDefault(appSettings, "PulsWebApiUriBase", "http://departures.example/dm/api/"); }
        }

        /// <summary>
        /// Kennung der Haltestelle
        /// </summary>
        private static string PulsWebApiStopPoint
        {
            get { return widgetSettings.StopPoint.Identifier; }
        }

        /// <summary>
        /// Zeitfenster: Defines a time window based on the current time. If there are no departures within this time window (e.g. timespan=15 for 15 minutes), the station's "night status" is TRUE; otherwise it is FALSE.
        /// </summary>
        private static int PulsWebApiTimeWindow
        {
            get { return widgetSettings.StopPoint.TimeWindow; }
        }

        /// <summary>
        /// Defines a time delay - intended for screen displays lagging behind the current time -
        /// in seconds from the API server's 'current' time
        /// (e.g. timedelay=20 if a screen's current time is 10:10:40 and the API server's timestamp is 10:11:00):
        /// this time delay is subtracted from any reference to the server's 'current' time or date.
        /// </summary>
        private static int PulsWebApiTimeDelay
        {
            get { return widgetSettings.StopPoint.TimeDelay; }
        }

        /// <summary>
        ///   Transport-Typ (z. B. Strassenbahn, U-Bahn, Bus)
        /// </summary>
        private static string PulsWebApiProduct
        {
            get { return widgetSettings.StopPoint.Product; }
        }

        /// <summary>
        ///   Maximale Anzahl abgefragter Abfahrten
        /// </summary>
        private static int PulsWebApiLimitCount
        {
            // Two more departures are requested than the display shows; with DepartureCount 5 the
            // query asks for 7.
            get { return DisplayDeparturesCount + 2; }
        }
        
        #endregion

        /// <summary>
        ///   REST-Schnittstelle für DFI-Abfrage; wenn nicht im Webconfig, dann aus den Widget-Einstellungen zusammengesetzt
        /// </summary>
        public static string WebServiceUrl
        {
            get
            {
                // Only a missing key switches to the built query; a key present with an empty
                // value falls through to the fixed fallback address below.
                if (appSettings["WebServiceUrl"] == null)  
                {
                    // Port -1 makes UriBuilder leave the port out of the address, so the default
                    // port of the scheme is used.
                    var uriBuilder = new UriBuilder(PulsWebApiUri) { Port = -1};  // -1 : Ohne Port!
                    // The stop identifier is appended as a path segment after the base path, so
                    // the base address should end with a slash; "…/api/" gives
                    // "…/api/abfahrten.xml/<stop>".
                    uriBuilder.Path = uriBuilder.Path + "abfahrten.xml/" + PulsWebApiStopPoint;  // Ort und Haltestelle des Geraetes

                    // Dynamische Parameter des URI
                    string parameters = String.Format("timespan={0}&LimitCount={1}", PulsWebApiTimeWindow, PulsWebApiLimitCount);
                    // Timedelay is sent only when positive; zero or negative values leave the
                    // parameter out.
                    if (PulsWebApiTimeDelay > 0)
                        parameters += "&timedelay=" + PulsWebApiTimeDelay;
                    if (!string.IsNullOrEmpty(PulsWebApiProduct))   // optionaler Parameter
                        parameters += "&product=" + PulsWebApiProduct;

                    // Product is added unencoded, so the value must already be valid in a query
                    // string. Example result: "timespan=15&LimitCount=7&timedelay=20&product=Bus".
                    uriBuilder.Query = parameters;
                    return uriBuilder.ToString();
                }
                
                return GetValueOrDefault(appSettings, "WebServiceUrl", "http://departures.example/dm/api/abfahrten.xml/transit/doku-z/");
            }
        }


        /// <summary>
        ///   Titel des Widgets.
        /// </summary>
        public static string DisplayTitle
        {
            // An empty or missing title in the widget file falls back to DefaultDisplayTitle,
            // which itself may still be null.
            get { return string.IsNullOrEmpty(widgetSettings.Display.Title) ? DefaultDisplayTitle : widgetSettings.Display.Title; }
        }


        /// <summary>
        ///   Ausgestellter Zeitraum auf dem Display in Sekunden.
        /// </summary>
        public static int DisplayCounterDownSecond
        {
            get
            {
                // The default string is passed so a missing key yields 30; ConvertTo supplies 30
                // as well for a value that is not a number.
                return GetValueOrDefault(ConfigurationManager.AppSettings, "Display.CounterDownSecond", "30").ConvertTo(30);
            }
        }

        public static int DisplayDeparturesCount
        {
            get { return widgetSettings.Display.DepartureCount; }
        }

        /// <summary>
        /// Reihungsfolge der Fahrtenanzeige
        /// </summary>
        private static string DisplayDeparturesOrder
        {
            get
            {
                string value = GetValueOrDefault(appSettings, "Display.DeparturesOrder", "Prognose");
                // The comparison ignores case, and any value other than "Fahrplan", including
                // typos, selects "Prognose".
                return (string.Compare(value, "Fahrplan", true) == 0 ? "Fahrplan" : "Prognose"); // Default = 'Prognose'
            }
        }

        /// <summary>
        /// Bool: Um an verschiedenen stellen die Prognosen-reiehungen auszulesen
        /// </summary>
        public static bool IsDeparturesPrognoseOrder
        {
            get { return DisplayDeparturesOrder == "Prognose"; }
        }

        /// <summary>
        ///   REST-Schnittstelle für DFI-Abfrage.
        /// </summary>
        private static string DisplayServiceEndpoint
        {
            get { return widgetSettings.Display.ServiceEndpoint; }
        }

        /// <summary>
        /// Refresh Sequenz um denn Timer in der Activity.Table neu zu starten.
        /// Default ist 2 STunden.
        /// </summary>
        public static int DisplayRefreshSequence
        {
            get { return GetValueOrDefault(appSettings, "Display.RefreshSequence", "2").ConvertTo(2); }
        }

        /// <summary>
        ///   IP-Adresse oder Host-Name des SignageServers (GarladorSignageServer).
        /// </summary>
        public static string DisplayServerHost
        {
            get { return widgetSettings.Display.ServerHost; }
        }

        /// <summary>
        ///   Port-Nummer des SignageServers (GarladorSignageServer).
        /// </summary>
        public static int DisplayServerPort
        {
            get { return widgetSettings.Display.ServerPort; }
        }

        /// <summary>
        ///   Alter (in Sekunden bezogen auf die aktuell vom Server gelieferten Daten), ab der eine Abfahrt darf.
        /// </summary>
        public static int DisplayDelaySeconds
        {
            get { return GetValueOrDefault(appSettings, "Display.DelaySeconds", "0").ConvertTo(0); }
        }

        /// <summary>
        ///   Alter (in Sekunden)
        /// </summary>
        public static int ClearDepartureCache
        {
            get { return GetValueOrDefault(appSettings, "Departure.DropCache", "60").ConvertTo(60); }
        }

        /// <summary>
        /// Dateipfad der XML mit den Widget Einstellungen
        /// </summary>
        private static string WidgetSettingsFilename
        {
            // The file path may contain environment variables such as %ProgramData%. If the key is
            // absent, ExpandEnvironmentVariables throws ArgumentNullException, which Initialize
            // catches and logs.
            get { return Environment.ExpandEnvironmentVariables(ConfigurationManager.AppSettings["WidgetSettingsFile"]); }
        }
    }
}
