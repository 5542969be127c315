using System;
using System.Text.RegularExpressions;

namespace syroto.Utils
{
    public static class Nmea
    {
        /// <summary>
        /// Wandelt den nmea input String in ein Integer
        /// um und liefert das Ergebnis zur&#252;ck
        /// </summary>
        public static int NmeaToInt(string nmea, string direction)
        {
            // Input is in NMEA ddmm.mmmm or dddmm.mmmm form; the two digits before the point start
            // the minutes. Input without a point makes IndexOf return -1, and Substring then
            // throws.
            int pointPosition = nmea.IndexOf('.');

            int intpart = int.Parse(nmea.Substring(0, pointPosition - 2));
            double doublePart = Convert.ToDouble(nmea.Substring(pointPosition - 2), CommonConstants.EnglishNumberFormat);

            // The result is in thousandths of a minute. Example: "4807.038" gives 48·60000 + 7038
            // = 2887038.
            int result = intpart * 60000 + (int)Math.Round(1000 * doublePart);

            if (direction == "S" || direction == "W")
                result *= -1;

            return result;
        }

        /// <summary>
        /// Wandelt den nmea input String in einen Double-Wert
        /// um und liefert das Ergebnis zur&#252;ck
        /// </summary>
        public static double NmeaToDouble(string nmea, string direction)
        {
            int pointPosition = nmea.IndexOf('.');

            int intpart = int.Parse(nmea.Substring(0, pointPosition - 2));
            double doublePart = Convert.ToDouble(nmea.Substring(pointPosition - 2), CommonConstants.EnglishNumberFormat);

            // Converts to decimal degrees. Example: "4807.038" gives 48 + 7.038/60 ≈ 48.1173.
            double result = intpart + (doublePart / 60);
            
            if (direction == "S" || direction == "W")
                result *= -1;

            return result;
        }

        /// <summary>
        /// Wandel Grad in Nmea-String
        /// </summary>
        /// <returns></returns>
        public static string DoubleToNmea(double value, bool isLatitude)
        {
            // The input here is in minutes, not degrees. Example: 2887.5 minutes gives
            // "4807.50000,N". It is rounded to the hundred-thousandths of a minute written below.
            long hunderttausendstel = (long)Math.Round(Math.Abs(value) * 100000);
            int intValue = (int)(hunderttausendstel / 6000000);
            int intRest = (int)(hunderttausendstel / 100000 % 60);

            // The sign of the input only selects the hemisphere letter; the digits themselves are
            // written as absolute values.
            char direction = isLatitude ? (value < 0 ? 'S' : 'N') : (value < 0 ? 'W' : 'E');

            return String.Format("{0}{1:D2}.{2:D5},{3}", intValue, intRest, hunderttausendstel % 100000, direction);
        }

        /// <summary>
        /// Gibt das in Minuten und Sekunden nmea Format zurück
        /// </summary>
        public static string MinutenToNmea(double dMin)
        {
            // The cast to uint assumes non-negative minutes. The four decimals are truncated, not
            // rounded.
            uint gMin = (uint)(dMin / (60));
            dMin = dMin - (gMin * 60);
            uint iMin = (uint)dMin;
            uint iSek = (uint)((dMin - iMin) * 10000);

            return string.Format("{2:00}{0:00}.{1:0000}", iMin, iSek, gMin);
        }

        private static Regex regExParseNmeaDate = new Regex(@"(?<DD>\d\d)(?<MM>\d\d)(?<YY>\d\d)");
        private static Regex regExParseNmeaTime = new Regex(@"(?<HH>\d\d)(?<MM>\d\d)(?<SS>\d\d)");

        public static DateTime ParseNmeaDate(string date)
        {
            Match match = regExParseNmeaDate.Match(date);
            // YEAR 2000 problem ;-)
            return new DateTime(2000 + Convert.ToInt32(match.Groups["YY"].Value), Convert.ToInt32(match.Groups["MM"].Value), Convert.ToInt32(match.Groups["DD"].Value));
        }

        public static TimeSpan ParseNmeaTime(string time)
        {
            Match match = regExParseNmeaTime.Match(time);
            return new TimeSpan(Convert.ToInt32(match.Groups["HH"].Value), Convert.ToInt32(match.Groups["MM"].Value), Convert.ToInt32(match.Groups["SS"].Value));
        }

        public static DateTime ParseNmeaDateTime(string date, string time)
        {
            return ParseNmeaDate(date) + ParseNmeaTime(time);
        }

        public static string CreateNmeaDate(DateTime value)
        {
            return value.ToString("ddMMyy");
        }

        public static string CreateNmeaTime(DateTime value, bool includeMiliseconds)
        {
            // Uses the current culture, so the "." before the milliseconds may not be a dot in
            // every locale.
            return value.ToString("HHmmss" + (includeMiliseconds ? ".fff" : ""));
        }


        public static string GradToGradMinSek(double d)
        {
            // omit Negative Decimals:
            // Rounded to the thousandths of a second that the result writes.
            long tausendstel = (long)Math.Round(d * 3600000);
            int ganze = (int)(tausendstel / 3600000);
            int minute = (int)(tausendstel % 3600000 / 60000);
            double sekunde = tausendstel % 60000 / 1000.0;

            return String.Format("{0}°{1}'{2:F3}\"", ganze, minute, sekunde);
        }
    }
}
