/*
 * Polls the PULS departure web API over HTTP once per minute, at a second derived from the
 * display's countdown threshold, and feeds the results into ControllerMain's caches. Initialize
 * builds the endless Rx timer from GetNextUpdateTime. StartEventTrigger fetches once immediately
 * and then subscribes, and Deinitialize disposes that subscription. Each fetch downloads the XML,
 * decodes it as UTF-8 and deserializes it. It then takes over the stop name as display title, maps
 * each departure into an AbfahrtsdatenPuls keyed by trip number and replaces the special texts.
 * Whether the last download succeeded is kept in a flag that ControllerMain reads before showing
 * departures.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Text;
using System.Xml.Serialization;
using RemObjects.InternetPack;
using RemObjects.InternetPack.Http;
using syroto.Utils;
using syroto.Logging;
using syroto.DesignPattern;
using syroto.Extensions;
using syroto.Garlador.JalbeVan.DataServer.PulsWebservice;
using System.Reflection;
using log4net;

namespace syroto.Garlador.JalbeVan.DataServer
{
    /// <summary>
    /// Controller für die Abholung der Informationen der Puls-Abfahrts-API
    /// </summary>
    public class ControllerPulsWebservice : Singleton<ControllerPulsWebservice>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private HttpClient pulsWebserviceClient;

        private IObservable<int> timerPulsWebservice;
        private IDisposable timerSubscriber;
        /// <summary>
        /// Set by each download attempt: true once a response arrives, false after an exception.
        /// Because it starts false, departures stay hidden until the first successful fetch.
        /// </summary>
        private bool isPulsWebserviceAvailable = false;

        #region Properties

        /// <summary>
        /// Ruft ab, ob der PULS-WEB-API verfügbar ist
        /// </summary>
        public bool IsPulsWebserviceReady
        {
            get { return isPulsWebserviceAvailable; }
        }

        #endregion

        #region Konstruktion, Destruktion und Initialisierung

        /// <summary>
        /// Constructor
        /// </summary>
        private ControllerPulsWebservice()
        {
            // Asks for XML and, with keep-alive off, does not keep the connection open between
            // requests.
            pulsWebserviceClient = new HttpClient();
            pulsWebserviceClient.UserAgent = "PULS-Web-API Client";
            pulsWebserviceClient.Accept = "text/xml";
            pulsWebserviceClient.KeepAlive = false;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ControllerPulsWebservice()
        {
        }

        /// <summary>
        /// Ruft die einzige Instanz dieser Klasse ab
        /// </summary>
        /// <returns>Instanz des Controller für den Zugriff auf den PULS-Webservice</returns>
        public static ControllerPulsWebservice GetInstance()
        {
            return Singleton<ControllerPulsWebservice>.Instance;
        }

        /// <summary>
        /// Initialisiert den Controller
        /// </summary>
        public void Initialize()
        {
            // Nothing runs until StartEventTrigger subscribes; each tick is scheduled at the
            // absolute time GetNextUpdateTime returns.
            timerPulsWebservice = Observable.Generate<int, int>(
               initialState: 0,
               condition: i => true,
               iterate: i => i += 1,
               resultSelector: i => i,
               timeSelector: i => GetNextUpdateTime()
               );
        }

        private void InitializeTimerSubscription()
        {
            timerSubscriber = timerPulsWebservice.Subscribe(x =>
            {
                CommonLogger.Log(log, "==> Processing {0} PULS-WEB-API @{1} on Thread: {2}", x, DateTime.Now, Thread.CurrentThread.ManagedThreadId);
                ProcessPulsAbfahrtsdaten();
                CommonLogger.Log(log, "<== PULS-WEB-API", x);
            });
        }

        /// <summary>
        /// Deinitialisiert den Controller
        /// </summary>
        public void Deinitialize()
        {
            if (timerSubscriber != null)
            {
                timerSubscriber.Dispose();
            }
        }

        private DateTime GetNextUpdateTime()
        {
             int delay = ControllerGarladorDisplay.DisplayCounterDownSecond;

            // Rundet die Zeit auf den angegeben Wert
            int updateSek = delay - 10;
            DateTime now = DateTime.Now;
            if (now.Second >= updateSek)
            {
                // Variante 1
                // (Sekunden wird zuerst auf 0 gesetzt)
                DateTime rMin = now.RoundMinute();
                return rMin.AddSeconds(updateSek + 60);
            }
            else
            {
                // Variante 2
                return now.RoundMinute().AddSeconds(updateSek);
            }
        }

        private string GetPulsWebserviceData(string url)
        {
            
            HttpClientRequest request = new HttpClientRequest { RequestType = RequestType.Get };
            request.Url.Parse(url);

            try
            {
                // Any exception from Dispatch clears the availability flag and yields an empty
                // string instead of propagating.
                using (HttpClientResponse response = pulsWebserviceClient.Dispatch(request))
                {
				    isPulsWebserviceAvailable = true;
                    return Encoding.UTF8.GetString(response.ContentBytes);
                }
            }
            catch(Exception e)
            {
                isPulsWebserviceAvailable = false;
                CommonLogger.LogError(log, "Error retrieving response: {0}", e.Message);
            }
            return string.Empty;
        }

        #endregion

        public void ProcessPulsAbfahrtsdaten()
        {
            string url = ConfigurationParameter.WebServiceUrl;
            CommonLogger.LogInfo(log, "[PULS-Web-API] http-get: {0}", url);

            // Abfrage der Informationen vom Puls-Webservice
            try
            {
                string xml = GetPulsWebserviceData(url);
                // Any exception from fetching, parsing or mapping lands in the catch below. Trips
                // added before the exception stay cached, and the special texts keep their old
                // values.
                AbfahrtenAPIResponse abfahrtenInfo = XmlSerializing.DeserializeFromXml<AbfahrtenAPIResponse>(xml);

                // Übernahme des Haltestellennamen
                ConfigurationParameter.DefaultDisplayTitle = abfahrtenInfo.Haltestellenname;

                // Tausche die Abfahrtsdaten im dafür vorgesehenen Cache aus
                foreach (var abfahrt in abfahrtenInfo.Abfahrten)
                {

                    // Fahrzeugtyp und Liniennamen aus Puls-API entnehmen
                    AbfahrtsdatenPuls daten = new AbfahrtsdatenPuls
                    {
                        FahrtID = abfahrt.Fahrtnummer.ToString(),
                        Fahrzeugtyp = AbfahrtsdatenPuls.ToFahrzeugtyp(abfahrt.Produkt),
                        Linientext = abfahrt.Linienname,
                        Liniennummer = abfahrt.Linienname,
                        RichtungsText = abfahrt.Richtungstext,
                        Steig = (string.IsNullOrEmpty(abfahrt.Haltepunkt)) ? null : abfahrt.Haltepunkt.Split(':').Last(),
                        AbfahrtszeitSoll = abfahrt.AbfahrtszeitSoll,
                        AbfahrtszeitPrognose = abfahrt.AbfahrtszeitPrognose,
                        Prognose = abfahrt.Prognose
                    };

                    CommonLogger.LogDebug(log, "[PULS-Web-API] Fahrt: {0}, Linie: {1}, Fahrzeugtyp: {2}, Soll: {3}, Ist: {4}, Richtung {5}, PrognoseMöglich: {6}",
                        daten.FahrtID, daten.Linientext, daten.Fahrzeugtyp, daten.AbfahrtszeitSoll, daten.AbfahrtszeitPrognose, daten.RichtungsText, daten.Prognose);

                    // The line name fills both line text and line number. The platform is the last
                    // ':'-separated part of the stop point, so "a:b:2" gives "2", and no stop
                    // point gives null. A cached trip with the same trip number is replaced.
                    ControllerMain.Instance.AddOrUpdateAbfahrt(daten);
                }

                // Runs only after every departure was stored without an exception.
                ControllerMain.Instance.AddOrUpdateSondertexte(abfahrtenInfo.Sonderinformationen);
            }
            catch (Exception e)
            {
                CommonLogger.LogError(log,e.Message);
            }
        }

        public void StartEventTrigger()
        {
            // Lese Abfahrtsdaten beim Start einmalig aus dem Puls-Webservice aus
            ProcessPulsAbfahrtsdaten();

            // Initialize must have run first so the timer exists to subscribe to; the immediate
            // fetch above fills the cache before the display controller's first send during
            // startup.
            InitializeTimerSubscription();
        }
    }
}
