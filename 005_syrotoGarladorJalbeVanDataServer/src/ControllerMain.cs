/*
 * Central singleton that owns the in-memory departure cache, keyed by trip ID, and the numbered
 * special texts. ControllerPulsWebservice fills both, and ControllerGarladorDisplay reads them.
 * Initialize loads the configuration and starts a periodic cache cleanup. It then initializes the
 * PULS and display controllers in that order and hands both StartEventTrigger calls to
 * Tools.ExecuteMethodAsync. It also supplies the display timer's schedule through
 * GetNextDisplayUpdateTime, and Deinitialize stops the cleanup and both controllers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using syroto.Logging;
using syroto.DesignPattern;
using syroto.Extensions;
using syroto.Utils;
using log4net;

namespace syroto.Garlador.JalbeVan.DataServer
{
    public class ControllerMain : Singleton<ControllerMain>
    {
        /// <summary>
        /// Assigned only in Initialize, so members that log through it rely on Initialize having
        /// run first.
        /// </summary>
        private static ILog log;

        private IObservable<long> intervalMaintenance;
        private IDisposable subscriptionMaintenance;

        // Hold our database of departures
        private ConcurrentDictionary<string, AbfahrtsdatenPuls> abfahrtsInformationen = new ConcurrentDictionary<string, AbfahrtsdatenPuls>();
        /// <summary>
        /// Special texts keyed 1..n in the order received, replaced as a whole by
        /// AddOrUpdateSondertexte.
        /// </summary>
        private ConcurrentDictionary<int, string> sonderInformationen = new ConcurrentDictionary<int, string>();


        public ConcurrentDictionary<string, AbfahrtsdatenPuls> Abfahrten
        {
            get { return abfahrtsInformationen; }
        }

        public ConcurrentDictionary<int, string> Sondertexte
        {
            get { return sonderInformationen; }
        }

        public bool IsAbfahrtenReady
        {
            // Departures are offered for display only when the last PULS fetch succeeded and at
            // least one trip is cached. After a failed fetch, cached trips remain stored but are
            // not shown.
            get { return (ControllerPulsWebservice.Instance.IsPulsWebserviceReady && abfahrtsInformationen.Count > 0); }
        }

        #region Konstruktion, Destruktion und Initialisierung
        /// <summary>
        /// Constructor
        /// </summary>
        private ControllerMain()
        {
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ControllerMain()
        {
        }

        public void Initialize()
        {
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            CommonLogger.LogInfo(log, "Profi-Widget-Data-Server wird gestartet...");

            // Lies Konfiguration für den ServerStart ein
            ConfigurationParameter.Initialize();

            // Cleanup runs every ClearDepartureCache minutes, the same value ExecuteMaintenance
            // uses as its age limit. With 10, a check runs every 10 minutes for trips predicted
            // more than 10 minutes ago, so a stale trip can stay cached for up to about 20
            // minutes.
            intervalMaintenance = Observable.Interval(TimeSpan.FromMinutes(ConfigurationParameter.ClearDepartureCache));
            subscriptionMaintenance = intervalMaintenance.Subscribe(_ => ExecuteMaintenance());


            // Initialisiere den PULS-Webservice-Controller
            try
            {   
                // Each controller is initialized in its own try block, so a failure in one is only
                // logged and does not stop the other or the rest of startup.
                ControllerPulsWebservice.Instance.Initialize();
                CommonLogger.Log("Controller für den PULS-Webservice initalisiert");
			}
            catch (Exception e)
            {
					CommonLogger.LogError("Fehler beim Initialisieren des Controller PULS Webservice: {0}", e.Message);
			}
            // Initialisiere den GARLADOR-Anzeigen-Controller
            try
            {
                ControllerGarladorDisplay.Instance.Initialize();
                CommonLogger.Log("Controller für die Anzeigensteuerung initalisiert");
            }
            catch (Exception e)
            {
                CommonLogger.LogError("Fehler beim Initialisieren des Controller für die Anzeigensteuerung: {0}", e.Message);
            }

            CommonLogger.LogInfo(log, "Profi-Widget-Data-Server wurde gestartet");

            StartupControllerEventsAsync();
        }

        public void Deinitialize()
        {
            try
            {
                if(subscriptionMaintenance != null)
                {
                    // A single try covers every step, so an exception while shutting down the PULS
                    // controller skips the display controller's Deinitialize.
                    subscriptionMaintenance.Dispose();
                }

                ControllerPulsWebservice.Instance.Deinitialize();
                ControllerGarladorDisplay.Instance.Deinitialize();

                CommonLogger.LogInfo(log, "Profi-Widget-Data-Server wurde beendet");
            }
            catch (Exception e)
            {
                CommonLogger.LogError(log, "Fehler beim Beenden: {0}", e.Message);
            }
        }
        #endregion

        #region weitere Ereignisse behandeln

        private void StartupControllerEventsAsync()
        {
            CommonLogger.LogInfo(log, "Starte Verarbeitung der Abfahrtsdaten...");
            Tools.ExecuteMethodAsync(() =>
            {
                // PULS first, then display: the initial fetch completes before the first display
                // send, so that send can already show departures.
                ControllerPulsWebservice.Instance.StartEventTrigger();

                ControllerGarladorDisplay.Instance.StartEventTrigger();
            });
        }

        #endregion

        public DateTime GetNextDisplayUpdateTime(int offsetSeconds)
        {
            // Target second within the minute is 30 minus offsetSeconds. Take RoundMinute as
            // dropping the seconds, as the comment below says. With offset 0 at 12:05:40, second
            // 30 has passed, so the result is 12:06:30; at 12:05:10 it is 12:05:30. Ticks thus
            // fall once per minute on the same second.
            int updateSek = 30;

            // Rundet die Zeit auf den angegeben Wert
            int delay = updateSek - offsetSeconds;
            DateTime now = DateTime.Now;
            if (now.Second >= delay)
            {
                // Variante 1
                // (Sekunden wird zuerst auf 0 gesetzt)
                DateTime rMin = now.RoundMinute();
                return rMin.AddSeconds(delay + 60);
            }
            else
            {
                // Variante 2
                return now.RoundMinute().AddSeconds(delay);
            }
        }

        public void AddOrUpdateAbfahrt(AbfahrtsdatenPuls abfahrt)
        {
            // An existing entry for the same trip is removed and the new one added. Trips missing
            // from later responses are not removed here; only ExecuteMaintenance removes them.
            if (abfahrtsInformationen.ContainsKey(abfahrt.FahrtID))
            {
                ((IDictionary<string, AbfahrtsdatenPuls>)abfahrtsInformationen).Remove(abfahrt.FahrtID);
            }
            abfahrtsInformationen.TryAdd(abfahrt.FahrtID, abfahrt);
        }

        public void RemoveAbfahrt(AbfahrtsdatenPuls abfahrt)
        {
            if (abfahrtsInformationen.ContainsKey(abfahrt.FahrtID))
            {
                ((IDictionary<string, AbfahrtsdatenPuls>)abfahrtsInformationen).Remove(abfahrt.FahrtID);
            }
        }

        private void ExecuteMaintenance()
        {
            CommonLogger.LogDebug(log, "=> ExecuteMaintenance - {0}",  ControllerMain.Instance.Abfahrten.Count());
            try
            {
                // Removes trips whose predicted departure lies more than ClearDepartureCache
                // minutes in the past. Any exception is logged without details and ends that pass
                // early.
                foreach(AbfahrtsdatenPuls abfahrt in Abfahrten.Values.Where( x=> x.AbfahrtszeitPrognose < DateTime.Now.AddMinutes(-ConfigurationParameter.ClearDepartureCache)))
                {
                    this.RemoveAbfahrt(abfahrt);
                }
            }
            catch
            {
                CommonLogger.LogError(log, "Fehler bei Entfernen der Abfahrtsdaten aus dem Cache.");
            }

            CommonLogger.LogDebug(log, "<= ExecuteMaintenance - {0}", ControllerMain.Instance.Abfahrten.Count());
        }

        public void AddOrUpdateSondertexte(IEnumerable<string> sondertexte)
        {
            // Old texts are cleared first, then each new one is stored under its 1-based position.
            // An empty sequence leaves no texts, so the display turns its special-text area off.
            sonderInformationen.Clear();
            for (int i = 0; i < sondertexte.Count(); i++ )
            {
               sonderInformationen.TryAdd(i + 1, sondertexte.ElementAt(i));
            }
        }


        /// <summary>
        /// Test-Methode-01 
        /// </summary>
        public void Testfkt_01()
        {
            // Only writes a start and a finish marker to the log.
            try
            {
                CommonLogger.Log("==> Start Test-01...");
                
            }
            catch (Exception exc)
            {
                CommonLogger.LogError(exc.Message);
            }
            CommonLogger.Log("==> Finished Test-01...");
        }

        /// <summary>
        /// Test-Methode-02 
        /// </summary>
        public void Testfkt_02()
        {
            try
            {
                CommonLogger.Log("==> Start Test-02...");
            }
            catch (Exception exc)
            {
                CommonLogger.LogError(exc.Message);
            }
            CommonLogger.Log("==> Finished Test-02...");
        }

    }
}
