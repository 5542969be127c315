/*
 * Checks the Converting and TextUtils helpers one group per test. The groups are the twelve-digit
 * query timestamp, joining and splitting lists, exact XML value round trips with each type's
 * empty-value marker, ConvertTo with a fallback, unit formulas, key-value and URI query parsing,
 * substring counting and width-based ellipsis. Each test feeds fixed inputs and compares exact
 * results, so the expected strings define the formats.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using syroto.Utils;
using Xunit;

namespace syroto.Tests.Syroto
{
  public class ConvertingAndTextTests
  {
    [Fact]
    public void QueryDateTimeParsesAndCreatesTwelveDigits()
    {
      var time = new DateTime(2024, 1, 31, 23, 58, 7);
      // The format uses two digits each for year, month, day, hour, minute and second, so 23:58:07
      // ends the string as 235807.
      Assert.Equal("240131235807", Converting.CreateQueryDateTime(time));
      Assert.Equal(time, Converting.ParseQueryDateTime("240131235807"));
      // A string shorter than twelve digits is rejected with a FormatException.
      Assert.Throws<FormatException>(() => Converting.ParseQueryDateTime("2401"));
    }

    [Fact]
    public void ListsAndSeparatedStrings()
    {
      Assert.Equal("a,b", Converting.ListToString(new List<string> { "a", "b" }, ","));
      Assert.Equal("ab", Converting.ListToString(new List<string> { "a", "b" }));
      Assert.Equal("", Converting.ListToString(new List<string>(), ","));
      Assert.Equal(new[] { "a", "b", "c" }, Converting.StringArrayToSortedList(new[] { "c", "a", "b" }));
      Assert.Equal("1,2", Converting.ValuesToCommaSeparatedString(new[] { 1, 2 }));
      Assert.Equal("1; 2", Converting.ValuesToSeparatedString(new[] { 1, 2 }, "; "));
      // An empty array gives null here, unlike ListToString, which gives an empty string.
      Assert.Null(Converting.ValuesToCommaSeparatedString(new int[0]));
      // The empty item between the commas is skipped and the space before 2 is tolerated.
      Assert.Equal(new[] { 1, 2 }, Converting.CommaSeparatedStringToValues<int>("1,, 2"));
    }

    [Fact]
    public void XmlValuesRoundTripExactly()
    {
      // Doubles are written as the decimal form of their 64-bit pattern, so reading back yields
      // the identical value with no rounding.
      Assert.Equal(BitConverter.DoubleToInt64Bits(0.1).ToString(), Converting.ObjectToXmlValue(0.1));
      Assert.Equal(0.1, Converting.XmlValueToObject(Converting.ObjectToXmlValue(0.1), typeof(double)));
      Assert.Equal(0.3f, Converting.XmlValueToObject(Converting.ObjectToXmlValue(0.3f), typeof(float)));
      var time = new DateTime(2024, 1, 31, 12, 30, 15);
      Assert.Equal(time, Converting.XmlValueToObject(Converting.ObjectToXmlValue(time), typeof(DateTime)));
      Assert.Equal(new byte[] { 1, 2, 255 }, Converting.XmlValueToObject(Converting.ObjectToXmlValue(new byte[] { 1, 2, 255 }), typeof(byte[])));
      Assert.Equal((ushort)7, Converting.XmlValueToObject("7", typeof(ushort)));
      // For a type it does not convert, such as Uri, the text comes back unchanged as a string.
      Assert.Equal("frei", Converting.XmlValueToObject("frei", typeof(Uri)));
      // NaN and null both map to null, meaning no value is written.
      Assert.Null(Converting.ObjectToXmlValue(double.NaN));
      Assert.Null(Converting.ObjectToXmlValue(null));
    }

    [Fact]
    public void EmptyXmlValuesGiveTheMarkerOfTheirType()
    {
      // With the third argument true, an empty or null text gives a per-type marker: MinValue for
      // int and DateTime, MaxValue for uint, NaN for double, null for byte arrays and an empty
      // string for strings. Uri throws, and with false the parse is attempted and fails.
      Assert.Equal(int.MinValue, Converting.XmlValueToObject("", typeof(int), true));
      Assert.Equal(uint.MaxValue, Converting.XmlValueToObject("", typeof(uint), true));
      Assert.Equal(double.NaN, Converting.XmlValueToObject("", typeof(double), true));
      Assert.Equal(DateTime.MinValue, Converting.XmlValueToObject(null, typeof(DateTime), true));
      Assert.Null(Converting.XmlValueToObject("", typeof(byte[]), true));
      Assert.Equal("", Converting.XmlValueToObject("", typeof(string), true));
      Assert.Throws<Exception>(() => Converting.XmlValueToObject("", typeof(Uri), true));
      Assert.Throws<FormatException>(() => Converting.XmlValueToObject("", typeof(int), false));
    }

    [Fact]
    public void ConvertToFallsBackToTheDefault()
    {
      Assert.Equal(7, "7".ConvertTo(30));
      Assert.Equal(30, "sieben".ConvertTo(30));
      Assert.Equal(30, ((string)null).ConvertTo(30));
    }

    [Fact]
    public void UnitFormulas()
    {
      // One knot is 1.852 km/h, so 18.52 km/h is 10 knots. The third argument is the number of
      // decimal places compared.
      Assert.Equal(10.0, Converting.KmhToKnoten(18.52), 10);
      Assert.Equal(18.52, Converting.KnotenToKmh(10), 10);
      Assert.Equal(273.15, Converting.CToK(0), 10);
      Assert.Equal(0.0, Converting.Hoehe_dp(15, 1013.25, 1013.25), 10);
      // The expected values follow T·R/g·ln(p1/p2), with T in kelvin (15 °C is 288.15), R 287 and
      // g 9.81. Halving the pressure gives ln 2, and equal pressures give 0.
      Assert.Equal(288.15 * 287.0 / 9.81 * Math.Log(2), Converting.Hoehe_dp(15, 1000, 500), 6);
    }

    [Fact]
    public void KeyValuePairsAndUriParameters()
    {
      // Keys are looked up regardless of case, and an empty value after '=' is kept as an empty
      // string.
      var pairs = TextUtils.ExtractKeyValuePairs("Server=db;Password=;User=anzeige", ";", "=");
      Assert.Equal("db", pairs["server"]);
      Assert.Equal("", pairs["Password"]);
      Assert.Equal("anzeige", pairs["USER"]);

      var parameters = TextUtils.ExtractUriRequestParameter("http://host/abfahrten.xml?timespan=60&product=Bus%20Tram");
      Assert.Equal(2, parameters.Count);
      Assert.Equal("60", parameters["timespan"]);
      Assert.Equal("Bus Tram", parameters["product"]);
      // The encoded & and = inside the value are decoded only after splitting, so they start no
      // new parameter and the count stays 2.
      parameters = TextUtils.ExtractUriRequestParameter("http://host/suche?text=Bus%26Bahn%3Dgut&n=1");
      Assert.Equal("Bus&Bahn=gut", parameters["text"]);
      Assert.Equal(2, parameters.Count);
    }

    [Fact]
    public void CountSubstringCountsOverlappingMatches()
    {
      // Matches may overlap: 'aa' is found in 'aaaa' at positions 0, 1 and 2.
      Assert.Equal(3, TextUtils.CountSubstring("aaaa", "aa"));
      Assert.Equal(2, TextUtils.CountSubstring("abab", "b"));
      Assert.Equal(0, TextUtils.CountSubstring("abab", "c"));
    }

    [Fact]
    public void StringCharacterEllipsisCutsToTheWidth()
    {
      // Measured text width depends on the font's metrics, so only the shape of the result is
      // checked, not an exact cut.
      using (var font = new Font(FontFamily.GenericSansSerif, 10))
      {
        const string text = "Umleitung wegen Bauarbeiten am Hauptbahnhof";
        Assert.Equal(text, TextUtils.StringCharacterEllipsis(text, 10000, font));
        string cut = TextUtils.StringCharacterEllipsis(text, 60, font);
        Assert.EndsWith("...", cut);
        Assert.StartsWith(cut.Substring(0, cut.Length - 3), text);
        Assert.True(cut.Length < text.Length);
        // A width of zero leaves no room even for the dots, which gives an empty string.
        Assert.Equal("", TextUtils.StringCharacterEllipsis(text, 0, font));
      }
    }
  }
}
