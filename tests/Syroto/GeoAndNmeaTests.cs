/*
 * Checks GeoHelper's distance, circle, polygon and bounding-box calculations and the degree
 * conversions in GeoHelper and Nmea, using hand-computed values. Coordinates are passed longitude
 * first, then latitude. The system constants are registered before every test, because xUnit
 * builds a new instance for each one.
 */
using System;
using syroto.Utils;
using Xunit;

namespace syroto.Tests.Syroto
{
  public class GeoAndNmeaTests
  {
    public GeoAndNmeaTests()
    {
      TestSystemConstants.Register();
    }

    [Fact]
    public void DistanceBetweenBerlinAndMunich()
    {
      // Takes Berlin's longitude and latitude, then Munich's, and returns metres, about 505 km.
      double metres = GeoHelper.CalculateDistance(13.405, 52.52, 11.582, 48.1351);
      Assert.InRange(metres, 504000, 506000);
      Assert.True(GeoHelper.IsPointInCircle(new GeoCoordinate(11.582, 48.1351), new GeoCoordinate(13.405, 52.52), 510000));
      // A 510 km radius contains Munich and a 500 km radius does not, which brackets the distance
      // computed above.
      Assert.False(GeoHelper.IsPointInCircle(new GeoCoordinate(11.582, 48.1351), new GeoCoordinate(13.405, 52.52), 500000));
      // A point always lies in a circle around itself, even with a radius of 1 m.
      Assert.True(GeoHelper.IsPointInCircle(new GeoCoordinate(13.405, 0.08), new GeoCoordinate(13.405, 0.08), 1));
    }

    [Fact]
    public void PointInPolygonFromExtractedData()
    {
      // Pairs are separated by commas and the x and y of each pair by a space.
      PolygonPoint[] square = GeoHelper.ExtractPolygon("0 0,10 0,10 10,0 10");

      Assert.Equal(4, square.Length);
      Assert.True(GeoHelper.IsPointInPolygon(5, 5, square));
      Assert.False(GeoHelper.IsPointInPolygon(15, 5, square));
      Assert.False(GeoHelper.IsPointInPolygon(5, 5, null));
      Assert.Equal(2.5, GeoHelper.ExtractPolygon("2.5 1")[0].X);
      // One incomplete pair empties the whole result rather than dropping only that pair.
      Assert.Empty(GeoHelper.ExtractPolygon("0 0,10"));
      Assert.Empty(GeoHelper.ExtractPolygon("0 0,zehn 1"));
      // An empty input gives null, which is different from the empty array returned for bad pairs.
      Assert.Null(GeoHelper.ExtractPolygon(""));
    }

    [Fact]
    public void BoundariesAroundAPointOnTheEquator()
    {
      // Arc length of one degree in metres: the radius in km times 1000 times π/180.
      double oneDegree = GeoHelper.EarthRadiusInKm * 1000 * Math.PI / 180;
      // On the equator one degree of longitude spans the same distance as one degree of latitude,
      // so the box around (10, 0) reaches from 9/-1 at index 0 to 11/1 at index 1.
      GeoCoordinate[] bounds = GeoHelper.CalculateBoundaries(10, 0, oneDegree);

      Assert.Equal(9, bounds[0].Longitude, 9);
      Assert.Equal(-1, bounds[0].Latitude, 9);
      Assert.Equal(11, bounds[1].Longitude, 9);
      Assert.Equal(1, bounds[1].Latitude, 9);
    }

    [Fact]
    public void DegreeMinuteSecondConversionsBothWays()
    {
      // The digits are DD MM SS NNN: 47 + 15/60 + 30.5/3600 = 47.2584722…, and the asserted value
      // is that result rounded to 8 decimals.
      Assert.Equal(47.25847222, GeoHelper.GradMinSekNnnToGrad(471530500));
      Assert.Equal("471500000", GeoHelper.GradToGradMinSekNnn(47.25));
      Assert.Equal(47.25, GeoHelper.GradMinSekNnnToGrad(471500000));
      Assert.Equal(0.5, GeoHelper.RadToDeg(GeoHelper.DegToRad(0.5)), 12);
      // 0.12° × 60 = 7.2', and 0.2' × 60 = 12".
      Assert.Equal("48°7'12.000\"", Nmea.GradToGradMinSek(48.12));
      Assert.Equal("10°21'0.000\"", Nmea.GradToGradMinSek(10.35));
      // 8.7° is 8°42', and single-digit degrees get no leading zero, so the string has 8 digits.
      Assert.Equal("84200000", GeoHelper.GradToGradMinSekNnn(8.7));
    }

    [Fact]
    public void NmeaToIntAndDoubleByHemisphere()
    {
      // The result is in thousandths of a minute: (48 × 60 + 7.038) × 1000 = 2887038, and a
      // southern hemisphere makes it negative.
      Assert.Equal(2887038, Nmea.NmeaToInt("4807.038", "N"));
      Assert.Equal(-2887038, Nmea.NmeaToInt("4807.038", "S"));
      Assert.Equal(2881005, Nmea.NmeaToInt("4801.005", "N"));
      Assert.Equal(48 + 7.038 / 60, Nmea.NmeaToDouble("4807.038", "E"), 12);
      // Longitudes carry three degree digits; the "W" hemisphere negates the result.
      Assert.Equal(-(11 + 31.5 / 60), Nmea.NmeaToDouble("01131.500", "W"), 12);
      // A value without its fractional minutes throws.
      Assert.Throws<ArgumentOutOfRangeException>(() => Nmea.NmeaToInt("4807", "N"));
    }

    [Fact]
    public void MinutesToNmea()
    {
      // The input is in minutes: 2887.5' is 48°7.5'. The flag selects N/S (true) or E/W (false),
      // and the sign selects the hemisphere.
      Assert.Equal("4807.50000,N", Nmea.DoubleToNmea(2887.5, true));
      Assert.Equal("4807.50000,S", Nmea.DoubleToNmea(-2887.5, true));
      Assert.Equal("4807.50000,W", Nmea.DoubleToNmea(-2887.5, false));
      Assert.Equal("4807.50000,E", Nmea.DoubleToNmea(2887.5, false));
      // Minutes below ten are padded to two digits, and the fraction is written with five
      // decimals.
      Assert.Equal("4800.02800,N", Nmea.DoubleToNmea(2880.028, true));
      // Without a hemisphere, the fraction has four decimals.
      Assert.Equal("4807.5000", Nmea.MinutenToNmea(2887.5));
    }

    [Fact]
    public void NmeaDateAndTime()
    {
      // The date is read as ddMMyy and the time as HHmmss.
      Assert.Equal(new DateTime(2024, 1, 31, 23, 58, 7), Nmea.ParseNmeaDateTime("310124", "235807"));
      Assert.Equal("310124", Nmea.CreateNmeaDate(new DateTime(2024, 1, 31)));
      Assert.Equal("235807", Nmea.CreateNmeaTime(new DateTime(2024, 1, 31, 23, 58, 7), false));
    }
  }
}
