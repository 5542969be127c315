/*
 * Drives the data server's controllers against local sockets. An HttpListener answers the
 * departures API request, a TcpListener receives what is sent to the display, and reflection
 * reaches private state and the maintenance step. ControllerMain and ConfigurationParameter hold
 * shared static state, so the constructor resets constants, reloads the configuration and clears
 * departures and special texts. Dispose deletes any written WidgetSettings.xml and reloads again,
 * so later tests see the defaults. Tests change the configuration only through UseWidgetSettings,
 * relying on Initialize rereading that file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using syroto.Garlador.Common;
using syroto.Garlador.Common.DisplayData;
using syroto.Garlador.JalbeVan.Common;
using syroto.Garlador.JalbeVan.DataServer;
using syroto.Utils;
using Xunit;

namespace syroto.Tests.DataServer
{
  /// <summary>
  /// The data server's controllers, joined as its Main joins them.
  /// </summary>
  public class DataServerTests : IDisposable
  {
    const string WidgetSettingsFile = "WidgetSettings.xml";

    public DataServerTests()
    {
      SystemConstants.Instance.Initialize();
      ConfigurationParameter.Initialize();
      ControllerMain.Instance.Abfahrten.Clear();
      ControllerMain.Instance.Sondertexte.Clear();
    }

    public void Dispose()
    {
      File.Delete(WidgetSettingsFile);
      ConfigurationParameter.Initialize();
    }

    /// <summary>
    /// Starts from the default settings so that only the fields the test changes differ, then
    /// writes the file and reinitializes so the configuration reflects it.
    /// </summary>
    static void UseWidgetSettings(Action<WidgetSettings> change)
    {
      var settings = WidgetSettings.DefaultSettings;
      change(settings);
      settings.ToXmlFile(WidgetSettingsFile);
      ConfigurationParameter.Initialize();
    }

    static string Iso(DateTime time)
    {
      // Gives the sortable local form, such as T14:05:30 after the date, with no zone or fraction
      // of a second, matching what the API response carries.
      return time.ToString("yyyy-MM-ddTHH:mm:ss");
    }

    /// <summary>
    /// Answers one request on the API's address with the given status and body.
    /// </summary>
    static Thread ServeOnce(HttpListener listener, int status, string body)
    {
      // GetContext blocks, so the answer runs on its own thread while the test thread makes the
      // request. Callers Join the thread afterwards so the response is fully written before they
      // assert.
      var thread = new Thread(() =>
      {
        var context = listener.GetContext();
        context.Response.StatusCode = status;
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
      });
      thread.Start();
      return thread;
    }

    [Fact]
    public void ProcessPulsAbfahrtsdatenFillsTheDeparturesFromTheApi()
    {
      // Times are relative to now, so the departures lie in the future whenever the test runs.
      DateTime soll = DateTime.Now.AddMinutes(10);
      // The first departure has a Haltepunkt ending in :3, a forecast time and product Tram. The
      // second has no Haltepunkt, no forecast and product 1, and the asserts below expect it as a
      // Bus with no Steig.
      string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><AbfahrtenResponse xmlns=\"TELBEVO.PULS.WEB-API\">"
        + "<Haltestellenname>Doku-Zentrum</Haltestellenname><Abfahrten>"
        + "<Abfahrt><Linienname>8</Linienname><Haltepunkt>telbevo:doku-z:3</Haltepunkt><Richtungstext>Erlenstegen</Richtungstext>"
        + "<AbfahrtszeitSoll>" + Iso(soll) + "</AbfahrtszeitSoll><AbfahrtszeitIst>" + Iso(soll.AddMinutes(2)) + "</AbfahrtszeitIst>"
        + "<Produkt>Tram</Produkt><Fahrtnummer>4711</Fahrtnummer><Prognose>true</Prognose></Abfahrt>"
        + "<Abfahrt><Linienname>36</Linienname><Richtungstext>Nordring</Richtungstext><AbfahrtszeitSoll>" + Iso(soll) + "</AbfahrtszeitSoll>"
        + "<Produkt>1</Produkt><Fahrtnummer>4712</Fahrtnummer></Abfahrt>"
        + "</Abfahrten><Sonderinformationen><Text>Aufzug defekt</Text><Text>Umleitung</Text></Sonderinformationen></AbfahrtenResponse>";

      var listener = new HttpListener();
      // Port 80 and this path match the default API URL that the configuration builds (see the
      // WebServiceUrl test), so the controller's request arrives here.
      listener.Prefixes.Add("http://127.0.0.1:80/dm/api/");
      listener.Start();
      try
      {
        Thread server = ServeOnce(listener, 200, xml);
        ControllerPulsWebservice.Instance.ProcessPulsAbfahrtsdaten();
        server.Join();

        Assert.True(ControllerMain.Instance.IsAbfahrtenReady);
        Assert.Equal(new[] { "4711", "4712" }, ControllerMain.Instance.Abfahrten.Keys.OrderBy(k => k));
        AbfahrtsdatenPuls tram = ControllerMain.Instance.Abfahrten["4711"];
        Assert.Equal(Fahrzeugtyp.Tram, tram.Fahrzeugtyp);
        Assert.Equal("3", tram.Steig);
        Assert.Equal("8", tram.Liniennummer);
        // Compared through the 'g' format, which has no seconds, so the sub-second part of
        // DateTime.Now that Iso drops cannot fail the check.
        Assert.Equal(soll.AddMinutes(2).ToString("g"), tram.AbfahrtszeitPrognose.ToString("g"));
        Assert.Equal(Fahrzeugtyp.Bus, ControllerMain.Instance.Abfahrten["4712"].Fahrzeugtyp);
        Assert.Null(ControllerMain.Instance.Abfahrten["4712"].Steig);
        // The stop name from the response becomes the display title.
        Assert.Equal("Doku-Zentrum", ConfigurationParameter.DisplayTitle);
        Assert.Equal(new[] { "Aufzug defekt", "Umleitung" }, ControllerMain.Instance.Sondertexte.OrderBy(s => s.Key).Select(s => s.Value));

        // On a 500 answer readiness turns false, but the two departures from the first fetch are
        // expected to stay, so a failed fetch does not clear the data.
        server = ServeOnce(listener, 500, "");
        ControllerPulsWebservice.Instance.ProcessPulsAbfahrtsdaten();
        server.Join();

        Assert.False(ControllerMain.Instance.IsAbfahrtenReady);
        Assert.Equal(2, ControllerMain.Instance.Abfahrten.Count);
      }
      finally
      {
        listener.Close();
      }
    }

    /// <summary>
    /// Builds a bus departure whose planned and forecast times are equal, with line and destination
    /// derived from the id; for example, id 3 gives line L3 and destination Ziel 3.
    /// </summary>
    static AbfahrtsdatenPuls Abfahrt(string fahrtId, DateTime prognose, bool prognoseMoeglich)
    {
      return new AbfahrtsdatenPuls
      {
        FahrtID = fahrtId, Fahrzeugtyp = Fahrzeugtyp.Bus, Liniennummer = "L" + fahrtId, Linientext = "L" + fahrtId,
        RichtungsText = "Ziel " + fahrtId, Steig = "1", AbfahrtszeitSoll = prognose, AbfahrtszeitPrognose = prognose, Prognose = prognoseMoeglich
      };
    }

    /// <summary>
    /// Makes the last request count as successful, as after a fetch.
    /// </summary>
    internal static void MarkWebserviceReady()
    {
      // Reaches the private instance field by its name, so renaming the field breaks every test
      // that calls this helper.
      typeof(ControllerPulsWebservice).GetField("isPulsWebserviceAvailable", BindingFlags.NonPublic | BindingFlags.Instance)
        .SetValue(ControllerPulsWebservice.Instance, true);
    }

    [Fact]
    public void SendDisplayDatenSendsTheDisplayContentToTheDisplayPort()
    {
      // Only three departures may be shown. Of the five added below, the one already past and the
      // one 20 minutes out are expected to be left off.
      UseWidgetSettings(s => s.Display.DepartureCount = 3);
      DateTime now = DateTime.Now;
      ControllerMain.Instance.AddOrUpdateAbfahrt(Abfahrt("4", now.AddMinutes(20), true));
      // The extra 15 seconds keep the minute count at 5 and 12 even if a few seconds pass before
      // the text is built.
      ControllerMain.Instance.AddOrUpdateAbfahrt(Abfahrt("1", now.AddMinutes(5).AddSeconds(15), true));
      ControllerMain.Instance.AddOrUpdateAbfahrt(Abfahrt("3", now.AddMinutes(12).AddSeconds(15), false));
      ControllerMain.Instance.AddOrUpdateAbfahrt(Abfahrt("2", now.AddSeconds(20), true));
      // Already departed, so it is expected to be filtered out rather than count toward the three.
      ControllerMain.Instance.AddOrUpdateAbfahrt(Abfahrt("0", now.AddMinutes(-5), true));
      ControllerMain.Instance.AddOrUpdateSondertexte(new[] { "Aufzug defekt" });
      ConfigurationParameter.DefaultDisplayTitle = "Doku-Zentrum";
      MarkWebserviceReady();

      // The controller connects to the configured display port as a client, so the listener has to
      // be running before the send.
      var listener = new TcpListener(IPAddress.Loopback, ConfigurationParameter.DisplayServerPort);
      listener.Start();
      string received;
      try
      {
        // Accepting starts before the send so SendDisplayDaten finds a waiting listener. ReadToEnd
        // returns once the sender closes the connection, so the whole XML document is read.
        var accept = listener.AcceptTcpClientAsync();
        ControllerGarladorDisplay.Instance.SendDisplayDaten();
        using (TcpClient client = accept.Result)
        using (var reader = new StreamReader(client.GetStream(), Encoding.UTF8))
          received = reader.ReadToEnd();
      }
      finally
      {
        listener.Stop();
      }

      var inhalt = XmlSerializing.DeserializeFromXml<DisplayInhalt>(received);
      Assert.Equal("Doku-Zentrum", inhalt.Titel);
      // AbfahrtID numbers the shown rows from 1 in time order: departure 2 (20 s) first, then 1 (5
      // min 15 s), then 3 (12 min 15 s).
      Assert.Equal(new[] { 1, 2, 3 }, inhalt.Abfahrten.Select(a => a.AbfahrtID));
      Assert.Equal(new[] { "L2", "L1", "L3" }, inhalt.Abfahrten.Select(a => a.Liniennummer));
      // Under a minute gives an empty text, a forecast gives whole minutes, and a departure
      // without a forecast shows its minutes in parentheses.
      Assert.Equal(new[] { "", "5 Min.", "(12 Min.)" }, inhalt.Abfahrten.Select(a => a.AbfahrtszeitText));
      Assert.Equal("Bus", inhalt.Abfahrten[0].Fahrzeugtyp);
      Assert.True(inhalt.ShowAbfahrtenHeader);
      Assert.True(inhalt.ShowAbfahrtenSondertext);
      Assert.Equal("Aufzug defekt", inhalt.Sonderinformationen.Single().Text);
      Assert.Equal(DisplayInhalt.Sonderinformationstyp.Information, inhalt.Sonderinformationen.Single().Informationstyp);
    }

    [Fact]
    public void SendDisplayDatenSendsNothingWithoutAListener()
    {
      // No listener is opened here, so the connection to the default display port 55555 is
      // expected to fail and be reported on the console rather than thrown.
      ControllerMain.Instance.AddOrUpdateAbfahrt(Abfahrt("1", DateTime.Now.AddMinutes(5), true));
      MarkWebserviceReady();
      // Console output is captured and restored in the finally block so that later tests write to
      // the real console again.
      var output = new StringWriter();
      var previous = Console.Out;
      Console.SetOut(output);
      try
      {
        ControllerGarladorDisplay.Instance.SendDisplayDaten();
      }
      finally
      {
        Console.SetOut(previous);
      }

      Assert.Contains("DisplayServer auf Port 55555 nicht verfügbar", output.ToString());
      // The departure log lines are expected only once a connection has succeeded.
      Assert.DoesNotContain("Abfahrt =>", output.ToString());
    }

    [Fact]
    public void MaintenanceDropsDeparturesOlderThanTheDropCache()
    {
      DateTime now = DateTime.Now;
      // Entries 61 and 59 minutes in the past lie on either side of the drop limit, so maintenance
      // should remove only the older one.
      ControllerMain.Instance.AddOrUpdateAbfahrt(Abfahrt("alt", now.AddMinutes(-61), true));
      ControllerMain.Instance.AddOrUpdateAbfahrt(Abfahrt("jung", now.AddMinutes(-59), true));
      ControllerMain.Instance.AddOrUpdateAbfahrt(Abfahrt("kommt", now.AddMinutes(3), true));

      // ExecuteMaintenance is private and invoked by reflection, so its name and its parameterless
      // signature are bound into this test.
      typeof(ControllerMain).GetMethod("ExecuteMaintenance", BindingFlags.NonPublic | BindingFlags.Instance)
        .Invoke(ControllerMain.Instance, null);

      Assert.Equal(new[] { "jung", "kommt" }, ControllerMain.Instance.Abfahrten.Keys.OrderBy(k => k));
    }

    [Fact]
    public void WebServiceUrlBuildsTheQueryFromTheWidgetSettings()
    {
      // With the defaults, timespan is 60 and LimitCount is 13, two more than the default 11
      // departures, and delay and product are left out of the query.
      Assert.Equal("http://127.0.0.1/dm/api/abfahrten.xml/telbevo/doku-z?timespan=60&LimitCount=13", ConfigurationParameter.WebServiceUrl);

      UseWidgetSettings(s => { s.StopPoint.TimeDelay = 20; s.StopPoint.Product = "Bus"; s.StopPoint.TimeWindow = 15; s.Display.DepartureCount = 5; });

      // With 5 departures LimitCount becomes 7, again two more. The non-default delay and product
      // are appended after it.
      Assert.Equal("http://127.0.0.1/dm/api/abfahrten.xml/telbevo/doku-z?timespan=15&LimitCount=7&timedelay=20&product=Bus", ConfigurationParameter.WebServiceUrl);
    }
  }
}
