/*
 * Checks the shared settings and display content models. WidgetSettings goes to XML and back, its
 * host and port properties read and write one endpoint string, a broken settings file loads as
 * null, and an optional display level is written only when flagged. The constructor registers the
 * test system constants again, because xUnit builds a new class instance for each test.
 */
using System.IO;
using syroto.Garlador.Common.DisplayData;
using syroto.Garlador.JalbeVan.Common;
using syroto.Utils;
using Xunit;

namespace syroto.Tests.Common
{
  public class CommonModelTests
  {
    public CommonModelTests()
    {
      TestSystemConstants.Register();
    }

    [Fact]
    public void WidgetSettingsRoundTripThroughXml()
    {
      var settings = WidgetSettings.DefaultSettings;
      settings.StopPoint.Product = "Bus";
      settings.StopPoint.TimeDelay = 5;

      string xml = settings.ToXml();
      var back = WidgetSettings.FromXml(xml);

      // Product, delay and time window are written as attributes and the identifier as element
      // text. ServerPort must not appear, so the port travels only inside the endpoint string,
      // which comes back with the defaults along with the 11 departures.
      Assert.Contains("<StopPoint product=\"Bus\" delay=\"5\" timewindow=\"60\">telbevo/doku-z</StopPoint>", xml);
      Assert.DoesNotContain("ServerPort", xml);
      Assert.Equal("telbevo/doku-z", back.StopPoint.Identifier);
      Assert.Equal(5, back.StopPoint.TimeDelay);
      Assert.Equal(11, back.Display.DepartureCount);
      Assert.Equal("127.0.0.1:55555", back.Display.ServiceEndpoint);
    }

    [Fact]
    public void ServerHostAndPortAreViewsOverTheServiceEndpoint()
    {
      var display = new WidgetSettings.DisplaySettings { ServiceEndpoint = "anzeige:4000" };

      Assert.Equal("anzeige", display.ServerHost);
      Assert.Equal(4000, display.ServerPort);
      display.ServerPort = 4001;
      display.ServerHost = "localhost";
      Assert.Equal("localhost:4001", display.ServiceEndpoint);
      // When the port part is not a number, ServerPort falls back to 55555 instead of throwing.
      display.ServiceEndpoint = "localhost:keinport";
      Assert.Equal(55555, display.ServerPort);
    }

    [Fact]
    public void FromXmlFileOfABrokenFileGivesNull()
    {
      string file = Path.GetTempFileName();
      // The elements are never closed, so the XML is invalid, and FromXmlFile is expected to
      // report that as null rather than as an exception.
      File.WriteAllText(file, "<WidgetSettings><Display>");
      try
      {
        Assert.Null(WidgetSettings.FromXmlFile(file));
      }
      finally
      {
        File.Delete(file);
      }
    }

    [Fact]
    public void DisplayLevelIsWrittenOnlyWhenSpecified()
    {
      var inhalt = new DisplayInhalt { Titel = "Markt", DisplayLevel = 2 };

      // Setting DisplayLevel alone is not enough. Under the XmlSerializer convention, the
      // companion Specified flag decides whether the element is emitted at all.
      Assert.DoesNotContain("<DisplayLevel>", XmlSerializing.SerializeToXml(inhalt));
      inhalt.DisplayLevelSpecified = true;
      string xml = XmlSerializing.SerializeToXml(inhalt);
      Assert.Contains("<DisplayLevel>2</DisplayLevel>", xml);
      Assert.Contains("Version=\"1.1\"", xml);
    }
  }
}
