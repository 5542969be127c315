/*
 * Builds the departure board content from ControllerMain's departure and special-text caches,
 * serializes it to UTF-8 XML and pushes it over a TCP connection to a display server. Initialize
 * prepares an endless Rx timer whose ticks fall on the times returned by
 * ControllerMain.GetNextDisplayUpdateTime. StartEventTrigger sends once at once and then
 * subscribes, and Deinitialize disposes that subscription. Each send first checks for a local
 * listener on the display port. ProcessDisplayDaten then filters, sorts, trims and formats the
 * departures into minute countdown texts. One TcpClient instance is shared by all sends.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using syroto.Logging;
using syroto.DesignPattern;
using syroto.Extensions;
using syroto.Garlador.Common.DisplayData;
using syroto.Utils;
using RemObjects.InternetPack;
using log4net;
using System.Reflection;

namespace syroto.Garlador.JalbeVan.DataServer
{
    /// <summary>
    /// Controller für GARLADOR-Anzeige über XML-Daten
    /// </summary>
    public partial class ControllerGarladorDisplay : Singleton<ControllerGarladorDisplay>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Scheduler on which the display timer waits and fires, so ticks run on its threads rather
        /// than on the thread that subscribed.
        /// </summary>
        private IScheduler scheduler = NewThreadScheduler.Default;
        private IObservable<int> timerDisplay;
        private IDisposable timerSubscriber;

        /// <summary>
        /// Reused for every send; SendDisplayDaten(host, port, data) overwrites its Port and
        /// HostName before each connect.
        /// </summary>
        private TcpClient tcpClientDisplay;

        #region Konstruktion, Destruktion und Initialisierung

        /// <summary>
        /// Constructor
        /// </summary>
        private ControllerGarladorDisplay()
        {
            tcpClientDisplay = new TcpClient();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ControllerGarladorDisplay()
        {
        }

        /// <summary>
        /// Ruft die einzige Instanz des Controller für GARLADOR-Anzeigen-Steuerung ab
        /// </summary>
        /// <returns>Instanz des Controller für GARLADOR-Anzeigen-Steuerung</returns>
        public static ControllerGarladorDisplay GetInstance()
        {
            return Singleton<ControllerGarladorDisplay>.Instance;
        }

        /// <summary>
        /// Initialisiert den Controller
        /// </summary>
        public void Initialize()
        {
            // Endless ticks, each due at the next display update second; nothing runs until
            // StartEventTrigger subscribes.
            timerDisplay = Observable.Generate<int, int>(
               initialState: 0,
               condition: i => true,
               iterate: i => i += 1,
               resultSelector: i => i,
               timeSelector: i => ControllerMain.Instance.GetNextDisplayUpdateTime(0),
               scheduler: scheduler
               );
        }

        /// <summary>
        /// Needs timerDisplay to be set first. Every tick rebuilds and sends the whole
        /// display content.
        /// </summary>
        private void InitializeTimerSubscription()
        {
            timerSubscriber = timerDisplay.Subscribe(x =>
            {
                CommonLogger.LogDebug(log, "Processing {0} => DISPLAY-UPDATE @{1} on Thread: {2}", x, DateTime.Now, Thread.CurrentThread.ManagedThreadId);
                SendDisplayDaten();
            });
        }

        /// <summary>
        /// Deinitialisiert den Controller
        /// </summary>
        public void Deinitialize()
        {
            // Null when StartEventTrigger never ran. Disposing ends the endless Generate sequence,
            // so no further display sends are scheduled.
            if (timerSubscriber != null)
            {
                timerSubscriber.Dispose();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Seconds threshold from configuration. ProcessDisplayDaten uses it to round minute
        /// counts, and ControllerPulsWebservice derives its fetch second from it.
        /// </summary>
        public static int DisplayCounterDownSecond
        {
            get { return ConfigurationParameter.DisplayCounterDownSecond; }
        }

        #endregion

        private bool IsDisplayServerAlive()
        {
            // Looks only at TCP listeners in this machine's own table whose port equals
            // DisplayServerPort; the configured DisplayServerHost plays no part in the check.
            var endpoint = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners()
                .Where(x => x.Port == ConfigurationParameter.DisplayServerPort)
                .FirstOrDefault();

            return (endpoint != null);
        }

        /// <summary>
        /// Sendet Daten zum GARLADOR-Display
        /// </summary>
        public void SendDisplayDaten(string host, int port, string data)
        {
            // Each call opens a fresh connection, writes the data as a single line and closes the
            // connection in finally, even when the write throws.
            tcpClientDisplay.Port = port;
            tcpClientDisplay.HostName = host;

            // Stellt die Verbindung her
            Connection connection = null;
            try
            {
                connection = tcpClientDisplay.Connect();
                connection.WriteLine(data);
            }
            catch (Exception e)
            {
                // Connect and write failures are only logged and not retried; the next timer tick
                // sends a newly built snapshot.
                CommonLogger.LogError("SendDisplayData Error: {0}", e.Message);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        private DisplayInhalt ProcessDisplayDaten()
        {
            //Tausch der gelesenen Abfahrtsdaten in das ausgehende Abfahrtsarray
            DateTime timestamp = DateTime.Now;
            // Departures stay listed until DisplayDelaySeconds after their predicted time. With
            // 60, one predicted at 12:00:00 is still shown at 12:00:59 and dropped at 12:01:00,
            // because the comparison is strictly greater.
            int anzeigeDelay = ConfigurationParameter.DisplayDelaySeconds;
            int displayDepartureCount = ConfigurationParameter.DisplayDeparturesCount;

            DisplayInhalt displayContent = new DisplayInhalt
            {
                Titel = ConfigurationParameter.DisplayTitle,
                DisplayLevel = 0,
                DisplayLevelSpecified = false,
                ShowAbfahrtenFooter = false
            };

            // If the last PULS fetch failed or the cache is empty, the departure list stays empty
            // and only the title and special texts go out.
            if (ControllerMain.Instance.IsAbfahrtenReady)
            {
                int abfahrtIndex = 0;
                var origAbfahrten =
                    ControllerMain.Instance.Abfahrten.Values.Where(
                        x => x.AbfahrtszeitPrognose > timestamp.AddSeconds(-anzeigeDelay));
                // Sort key comes from configuration: predicted or scheduled time. Take then keeps
                // the first DisplayDeparturesCount entries, which abfahrtIndex numbers from 1.
                origAbfahrten =
                    (ConfigurationParameter.IsDeparturesPrognoseOrder)
                        ? origAbfahrten.OrderBy(x => x.AbfahrtszeitPrognose)
                        : origAbfahrten.OrderBy(x => x.AbfahrtszeitSoll);

                foreach (AbfahrtsdatenPuls awi in origAbfahrten.Take(displayDepartureCount))
                {
                    var abfahrt = new DisplayInhalt.Abfahrt
                    {
                        AbfahrtID = ++abfahrtIndex,
                        Fahrzeugtyp = awi.Fahrzeugtyp.ToString(),
                        Liniennummer = awi.Liniennummer,
                        LinienText = awi.Linientext,
                        RichtungsText = awi.RichtungsText,
                        Steig = awi.Steig,
                        AbfahrtszeitSoll = awi.AbfahrtszeitSoll,
                        AbfahrtszeitPrognose = awi.AbfahrtszeitPrognose,
                    };

                    // Remaining time is measured from one second ahead of now.
                    TimeSpan abfahrtRestzeit = awi.AbfahrtszeitPrognose - timestamp.AddSeconds(1);  // TimeSpan
                    int sign = (abfahrtRestzeit < TimeSpan.Zero) ? -1 : 1;
                    // TimeSpan.Seconds is only the seconds part (negative for past times), and the
                    // int cast truncates toward zero. When that part reaches
                    // DisplayCounterDownSecond, the count moves one minute further from zero. With
                    // a threshold of 30, 3 min 40 s gives 3 + 1 = 4, 3 min 20 s gives 3, and −2
                    // min −45 s gives −2 − 1 = −3.
                    int abfahrtRestzeitInMin = (Math.Abs(abfahrtRestzeit.Seconds) < ConfigurationParameter.DisplayCounterDownSecond) ? (int)abfahrtRestzeit.TotalMinutes : (int)abfahrtRestzeit.TotalMinutes + sign;

                    // Under a minute left, or already past, gives an empty text; otherwise the
                    // result is a text such as "4 Min.".
                    abfahrt.AbfahrtszeitText = (abfahrtRestzeit.TotalSeconds >= 60) ? string.Format("{0} Min.", abfahrtRestzeitInMin) : string.Empty;
                    // A departure without a live forecast gets its text in parentheses, such as
                    // "(4 Min.)"; an empty text stays empty.
                    abfahrt.AbfahrtszeitText = (awi.Prognose == false && !string.IsNullOrEmpty(abfahrt.AbfahrtszeitText)) ? string.Format("({0})", abfahrt.AbfahrtszeitText) : abfahrt.AbfahrtszeitText;

                    CommonLogger.Log(log, "Abfahrt => Fahrt: {0}, Linie {1}, Fahrzeug {2}, Soll {3}, Prognose {4}, Richtung {5}, Abfahrt in {6}/{7} Min.",
                        awi.FahrtID, abfahrt.Liniennummer, abfahrt.Fahrzeugtyp, abfahrt.AbfahrtszeitSoll, abfahrt.AbfahrtszeitPrognose, abfahrt.RichtungsText, abfahrtRestzeitInMin, abfahrtRestzeit.TotalMinutes);

                    displayContent.ShowAbfahrtenHeader = true;
                    displayContent.ShowAbfahrtenFooter = false;
                    displayContent.Abfahrten.Add(abfahrt);
                }
            }
            // Special texts are added whether or not departures are ready, in the cache's
            // enumeration order, and each gets the Information type.
            foreach (var sondertext in ControllerMain.Instance.Sondertexte.Values)
            {
                displayContent.Sonderinformationen.Add(new DisplayInhalt.Sonderinformation()
                {
                    Text = sondertext,
                    Informationstyp = DisplayInhalt.Sonderinformationstyp.Information
                });
            }
            displayContent.ShowAbfahrtenSondertext = displayContent.Sonderinformationen.Count > 0;

            return displayContent;
        }

        public void SendDisplayDaten()
        {
            // When no local listener is found, nothing is built or serialized and the skip is only
            // logged at debug level.
            if (IsDisplayServerAlive())
            {

                DisplayInhalt displayContent = ProcessDisplayDaten();
                string displayData = XmlSerializing.SerializeToXml(displayContent, Encoding.UTF8, false, true);

                // Übertragen der XML-Daten an den Anzeigenserver
                SendDisplayDaten(ConfigurationParameter.DisplayServerHost, ConfigurationParameter.DisplayServerPort, displayData);
            }
            else
            {
                CommonLogger.LogDebug(log, "DisplayServer auf Port {0} nicht verfügbar", ConfigurationParameter.DisplayServerPort);
            }
        }

        public void StartEventTrigger()
        {
            // Sends once straight away so the board need not wait for the first scheduled second,
            // then starts the ticks. Initialize must have run first, or timerDisplay is still null
            // when subscribed.
            SendDisplayDaten();

            InitializeTimerSubscription();
        }
    }
}
