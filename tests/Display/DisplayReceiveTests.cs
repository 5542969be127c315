/*
 * Runs the display side against the data server. The display's HttpServer listens on the data
 * server's configured display port, ControllerGarladorDisplay sends one XML document to it, and
 * the text raised through ProcessPostData is read back with the Deserialize extension, which
 * reports failures through Serialization.LastError. The other tests cover a malformed document and
 * a second server on a port already in use.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using syroto.Garlador.Common;
using syroto.Garlador.Common.DisplayData;
using syroto.Garlador.JalbeVan.DataServer;
using syroto.Garlador.JalbeVan.Display;
using syroto.Garlador.JalbeVan.Display.Helpers;
using Xunit;
using DataServerConfiguration = syroto.Garlador.JalbeVan.DataServer.ConfigurationParameter;

namespace syroto.Tests.Display
{
  /// <summary>
  /// The display's TCP line server and its deserialization, fed by the data server as in operation.
  /// </summary>
  public class DisplayReceiveTests
  {
    [Fact]
    public void HttpServerReceivesWhatTheDataServerSendsAndDeserializesIt()
    {
      SystemConstants.Instance.Initialize();
      // The display port comes from the data server's configuration, so the sender and the
      // listening server below agree on it.
      DataServerConfiguration.Initialize();
      ControllerMain.Instance.Abfahrten.Clear();
      ControllerMain.Instance.AddOrUpdateAbfahrt(new AbfahrtsdatenPuls
      {
        FahrtID = "7", Fahrzeugtyp = Fahrzeugtyp.Tram, Liniennummer = "8", Linientext = "8", RichtungsText = "Erlenstegen",
        Steig = "2", AbfahrtszeitSoll = DateTime.Now.AddMinutes(4), AbfahrtszeitPrognose = DateTime.Now.AddMinutes(6), Prognose = true
      });
      ControllerMain.Instance.AddOrUpdateSondertexte(new[] { "Aufzug defekt", "Umleitung über Rathenauplatz" });
      // Borrows the data server tests' reflection helper so the send proceeds without fetching
      // from the API first.
      DataServer.DataServerTests.MarkWebserviceReady();

      var server = new HttpServer(DataServerConfiguration.DisplayServerPort, IPAddress.Loopback);
      string received = null;
      // ProcessPostData is raised on the server's side, so the test waits up to five seconds on
      // this event before it reads received.
      var done = new ManualResetEvent(false);
      server.ProcessPostData += (sender, e) => { received = e.Text; done.Set(); };
      server.HttpServerStart();
      try
      {
        // If the port could not be bound, LastErrorText carries the reason into the failure
        // message.
        Assert.True(server.IsRunning, server.LastErrorText);
        ControllerGarladorDisplay.Instance.SendDisplayDaten();
        Assert.True(done.WaitOne(5000));
      }
      finally
      {
        server.HttpServerStop();
      }

      // On success Deserialize returns the object and leaves LastError empty.
      DisplayInhalt inhalt = received.Deserialize<DisplayInhalt>();
      Assert.Equal("", Serialization.LastError);
      DisplayInhalt.Abfahrt abfahrt = inhalt.Abfahrten.Single();
      Assert.Equal("Tram", abfahrt.Fahrzeugtyp);
      Assert.Equal("Erlenstegen", abfahrt.RichtungsText);
      Assert.Equal("2", abfahrt.Steig);
      // The forecast is six minutes out, so the text follows the forecast rather than the planned
      // four minutes.
      Assert.Equal("6 Min.", abfahrt.AbfahrtszeitText);
      Assert.Equal(new[] { "Aufzug defekt", "Umleitung über Rathenauplatz" }, inhalt.Sonderinformationen.Select(s => s.Text));
      Assert.True(inhalt.ShowAbfahrtenSondertext);
    }

    [Fact]
    public void DeserializeOfAMalformedTextGivesNullAndSetsLastError()
    {
      Assert.Null("<DisplayInhalt><Abfahrten>".Deserialize<DisplayInhalt>());
      Assert.StartsWith("Serialisation Error:", Serialization.LastError);
    }

    [Fact]
    public void HttpServerStartReportsAPortInUse()
    {
      // Both servers use the same port. The second start must fail without throwing and leave its
      // reason in LastErrorText.
      var first = new HttpServer(55601);
      var second = new HttpServer(55601);
      first.HttpServerStart();
      try
      {
        second.HttpServerStart();
        Assert.False(second.IsRunning);
        Assert.StartsWith("HttpServerStart:", second.LastErrorText);
      }
      finally
      {
        first.HttpServerStop();
      }
    }
  }
}
