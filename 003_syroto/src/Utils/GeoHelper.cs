using System;
using syroto.Logging;

namespace syroto.Utils
{
    /// <summary>
    /// Plain x/y pair used for point-in-polygon tests; no unit is implied.
    /// </summary>
    public struct PolygonPoint
    {
        public double X;
        public double Y;

        public PolygonPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// The constructor takes longitude before latitude, in the same x, y order as PolygonPoint.
    /// </summary>
    public struct GeoCoordinate
    {
        public double Longitude;
        public double Latitude;

        public GeoCoordinate(double longitude, double latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }
    }

    /// <summary>
    /// Description of GeoHelper.
    /// </summary>
    public static class GeoHelper
    {
        /// <summary>
        /// Equatorial radius in kilometres; distances computed from it are returned in metres.
        /// </summary>
        public static double EarthRadiusInKm = 6378.137;


        public static bool IsPointInPolygon(double x, double y, PolygonPoint[] polygon)
        {
            if (polygon == null)
                return false;

            // Starts with the last vertex, so the first edge closes the polygon from the last
            // point back to the first. An open ring is enough; the first point does not need
            // repeating.
            int polyCorners = polygon.Length - 1;
            int result = 0;

            for (int i = 0; i < polygon.Length; i++)
            {
                PolygonPoint p1, p2;
                p1 = polygon[i];
                p2 = polygon[polyCorners];
                polyCorners = i;

                try
                {
                    // Ray-casting test: counts the edges that a horizontal ray from (x, y) crosses
                    // to the left of the point. The half-open comparison keeps a vertex from being
                    // counted twice.
                    if (((p1.Y <= y) && (y < p2.Y))
                        || ((p2.Y <= y) && (y < p1.Y)))
                    {
                        // The straddle condition ensures p2.Y differs from p1.Y, so this division
                        // does not divide by zero.
                        if (x < ((p2.X - p1.X) * (y - p1.Y) / (p2.Y - p1.Y) + p1.X))
                        {
                            result++;
                        }
                    }
                }
                catch
                {
                }
            }

            // An odd crossing count means the point is inside. Points exactly on an edge can fall
            // either way.
            return ((result % 2) == 1);
        }

        public static double DegToRad(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
        public static double RadToDeg(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        public static double CalculateDistance(double longitude1, double latitude1, double longitude2, double latitude2)
        {
            return CalculateDistance(new GeoCoordinate(longitude1, latitude1), new GeoCoordinate(longitude2, latitude2));
        }
        
        public static double CalculateDistance(GeoCoordinate point1, GeoCoordinate point2)
        {
            // Umrechnung in Meter
            double earthRadiusInM = EarthRadiusInKm * 1000;
            // Spherical law of cosines; the angle is in radians. Rounding can push the argument
            // just past 1 for identical points (or -1 for opposite ones), so it is kept in range
            // for Acos, which would return NaN.
            double angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, Math.Sin(DegToRad(point1.Latitude)) * Math.Sin(DegToRad(point2.Latitude)) + Math.Cos(DegToRad(point1.Latitude)) * Math.Cos(DegToRad(point2.Latitude)) * Math.Cos(DegToRad(point2.Longitude) - DegToRad(point1.Longitude)))));
            return earthRadiusInM * angle;
        }

        public static bool IsPointInCircle(GeoCoordinate point, GeoCoordinate center, double radius)
        {
            double distance = CalculateDistance(point, center);

            // The radius must be given in metres, because CalculateDistance returns metres.
            return distance <= radius;
        }

        public static PolygonPoint[] ExtractPolygon(string polygonData)
        {
            PolygonPoint[] polygon = null;

            if (string.IsNullOrEmpty(polygonData))
                return null;

            // Format: "x y,x y,...", with pairs separated by commas and coordinates by spaces,
            // parsed with the English number format.
            string[] polygonPoints = polygonData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            polygon = new PolygonPoint[polygonPoints.Length];
            int i = 0;
            foreach (string polygonPoint in polygonPoints)
            {
                string[] coordPair = polygonPoint.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                if (coordPair.Length != 2)
                {
                    CommonLogger.LogError("Gefahrenbereich.Polygon: wrong number of values in coord pair");
                    // Any malformed pair makes the whole result an empty array rather than null;
                    // only null or empty input yields null.
                    return new PolygonPoint[0];
                }

                PolygonPoint p = new PolygonPoint();
                try
                {
                    p.X = double.Parse(coordPair[0], CommonConstants.EnglishNumberFormat);
                    p.Y = double.Parse(coordPair[1], CommonConstants.EnglishNumberFormat);
                }
                catch (Exception ex)
                {
                    CommonLogger.LogError("Gefahrenbereich.Polygon: unable to parse double values ({0}): {1}", polygonPoint, ex.Message);
                    return new PolygonPoint[0];
                }

                polygon[i] = p;
                i++;
            }

            return polygon;
        }

        /// <summary>
        /// korrigiert Wert aus GPS Status vom Format GradMinuteSekunde in Grad
        /// </summary>
        public static double GradMinSekNnnToGrad(double value)
        {
            // Input packs degrees·10^7 + minutes·10^5 + seconds·10^3. Example: 471530500 gives
            // 47°, 15 min, 30.5 s, which is 47.25847222 degrees.
            int ganze = (int)(value / 10000000);
            double reste = (value - ganze * 10000000) / 100000;
            int Minute = (int)reste;
            double Sekunde = (reste - Minute) * 100;
            return Math.Round(ganze + (Minute / 60.0) + (Sekunde / 3600), 8);
        }

        /// <summary>
        /// Setzt Grad-Wert in GPS Status um und liefert Wert vom Format GradMinuteSekunde
        /// </summary>
        public static string GradToGradMinSekNnn(double value)
        {
            // omit Negative Decimals:
            // Rounded to thousandths of a second before the value is split into its parts.
            long tausendstel = (long)Math.Round(value * 3600000);
            int ganze = (int)(tausendstel / 3600000);
            // For negative input every part is negative, so the format string prints a minus sign
            // inside the minute and second fields as well.
            int Minute = (int)(tausendstel % 3600000 / 60000);
            // Seconds are stored in thousandths, as 5 digits. This is the inverse layout of
            // GradMinSekNnnToGrad.
            int Sekunde = (int)(tausendstel % 60000);
            // If no Negative Decimals
            return String.Format("{0}{1:00}{2:00000}", ganze, Minute, Sekunde);
        }

        /// <summary>
        /// Gets boundaries of a square around a point.
        /// Position is distance from the point.
        /// This does not produce optimal results for areas around the pole.
        /// </summary>
        /// <returns>Two-point array with point 0 == westsouth and point 1 == eastnorth.</returns>
        public static GeoCoordinate[] CalculateBoundaries(double longitude, double latitude, double distance)
        {
            // Convert distance to radius as measure of angle
            double radiusOfEarth = EarthRadiusInKm * 1000;
            // Angular radius in radians: the distance in metres divided by the Earth radius in
            // metres.
            double radiusAngle = distance / radiusOfEarth;
            // Constrain latitude as measure of angle as parallels can never intersect
            // Limit isn't real (as it treats each parallel as same length) - See: http://mathforum.org/library/drmath/view/58349.html
            double latitudeRadiusAngle = distance / (radiusOfEarth * Math.Abs(Math.Cos(DegToRad(latitude))));

            // Calculate south / north parallels = latitude (phi from formula below)
            // See: http://www.movable-type.co.uk/scripts/latlong.html
            // Southern parallel/north
            double radSouth = DegToRad(latitude) - radiusAngle;
            // Latitudes are not clamped to ±90°, so a large distance near a pole gives values
            // beyond the pole.
            double radNorth = DegToRad(latitude) + radiusAngle;

            // Calculate east / west meridians = longitude (lambda in formula below, delta lambda in derivation formula below)
            double radWest = DegToRad(longitude) - latitudeRadiusAngle;
            // The longitude span is widened by 1/cos(latitude). At the poles cos is 0, so the span
            // becomes infinite.
            double radEast = DegToRad(longitude) + latitudeRadiusAngle;

            return new GeoCoordinate[] { new GeoCoordinate(RadToDeg(radWest), RadToDeg(radSouth)), new GeoCoordinate(RadToDeg(radEast), RadToDeg(radNorth)) };
        }
    }
}
