/*
 * Initializes the system constants and then the main controller, blocks until Ctrl+C, and then
 * deinitializes the controller.
 */
using System;
using System.Threading;

namespace syroto.Garlador.JalbeVan.DataServer
{
    public static class Program
    {
        /// <summary>
        /// Startet den Data-Server und läuft bis Strg+C.
        /// </summary>
        public static void Main(string[] args)
        {
            SystemConstants.Instance.Initialize();
            ControllerMain.Instance.Initialize();

            var beendet = new ManualResetEvent(false);
            // Setting e.Cancel keeps the process alive after Ctrl+C, so Deinitialize still runs.
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; beendet.Set(); };
            beendet.WaitOne();

            ControllerMain.Instance.Deinitialize();
        }
    }
}
