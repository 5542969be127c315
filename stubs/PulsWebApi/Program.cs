// Stand-in for the departure web API that the data server (005) polls; the real API can't be
// reached from these machines. It answers GET <prefix>abfahrten.xml/<stop>?timespan=&LimitCount=
// [&timedelay=][&product=] from the file <data>/<stop>.xml, which holds an AbfahrtenResponse, and
// does the query's filtering on that data.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace PulsWebApi
{
    public static class Program
    {
        static readonly XNamespace ns = "TELBEVO.PULS.WEB-API";

        /// <summary>
        /// PulsWebApi.exe [data folder] [prefix]; defaults: "data" and http://127.0.0.1:80/dm/api/.
        /// </summary>
        public static void Main(string[] args)
        {
            string dataFolder = args.Length > 0 ? args[0] : "data";
            string prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:80/dm/api/";

            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); listener.Stop(); };
            Console.WriteLine("PulsWebApi: {0} serves {1} (Ctrl+C ends)", prefix, Path.GetFullPath(dataFolder));

            while (!stopped.WaitOne(0))
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (stopped.WaitOne(0))
                {
                    break;
                }
                Answer(context, new Uri(prefix).AbsolutePath, dataFolder);
            }
        }

        static void Answer(HttpListenerContext context, string basePath, string dataFolder)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                string stop = path.StartsWith(basePath + "abfahrten.xml/") ? path.Substring(basePath.Length + "abfahrten.xml/".Length) : null;
                string file = stop == null ? null : Path.Combine(dataFolder, stop + ".xml");
                if (context.Request.HttpMethod != "GET" || file == null || !File.Exists(file))
                {
                    response.StatusCode = 404;
                    return;
                }

                XDocument document = XDocument.Load(file);
                Filter(document, context.Request.QueryString.Get("timespan"), context.Request.QueryString.Get("LimitCount"),
                    context.Request.QueryString.Get("timedelay"), context.Request.QueryString.Get("product"));

                byte[] content = Encoding.UTF8.GetBytes(document.Declaration == null ? document.ToString() : document.Declaration + Environment.NewLine + document);
                response.ContentType = "text/xml; charset=utf-8";
                response.ContentLength64 = content.Length;
                response.OutputStream.Write(content, 0, content.Length);
            }
            catch (Exception e)
            {
                Console.WriteLine("PulsWebApi: {0}", e.Message);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// Keeps the departures (AbfahrtszeitIst, else AbfahrtszeitSoll) from now less timedelay
        /// seconds up to timespan minutes ahead, of the product if one is given, in time order and
        /// at most LimitCount of them.
        /// </summary>
        static void Filter(XDocument document, string timespan, string limitCount, string timedelay, string product)
        {
            XElement abfahrten = document.Root.Element(ns + "Abfahrten");
            if (abfahrten == null)
                return;

            DateTime now = DateTime.Now;
            DateTime from = now.AddSeconds(-(timedelay == null ? 0 : int.Parse(timedelay)));
            DateTime to = timespan == null ? DateTime.MaxValue : now.AddMinutes(int.Parse(timespan));

            var kept = abfahrten.Elements(ns + "Abfahrt")
                .Select(a => new { Abfahrt = a, Zeit = (DateTime)(a.Element(ns + "AbfahrtszeitIst") ?? a.Element(ns + "AbfahrtszeitSoll")) })
                .Where(a => a.Zeit >= from && a.Zeit <= to)
                .Where(a => string.IsNullOrEmpty(product) || (string)a.Abfahrt.Element(ns + "Produkt") == product)
                .OrderBy(a => a.Zeit)
                .Take(limitCount == null ? int.MaxValue : int.Parse(limitCount))
                .Select(a => a.Abfahrt)
                .ToList();

            abfahrten.ReplaceNodes(kept);
        }
    }
}
