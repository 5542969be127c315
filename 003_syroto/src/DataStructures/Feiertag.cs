/*
 * Holds one public holiday with date, name, kind, states and half-day flag, and converts lists of
 * them to and from semicolon-separated text with start, end and name columns. BerechneFeiertage
 * builds the holidays of a date range by running FeiertagBerechnung once per calendar year and
 * keeping those that fall inside the range. CompareTo orders holidays by calendar day, so such
 * lists can be sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Collections;

namespace syroto.DataStructures
{
    public class Feiertag : IComparable<Feiertag> {
        public enum FeiertagsArt { 
            Fester_Feiertag, Bewegliche_Feiertag
        };
        public enum Land {
            Baden_Würtenberg,
            Bayern, 
            Berlin,
            Brandenburg,
            Bremen,
            Hamburg,
            Hessen,
            Mecklenburg_Vorpommern,
            Niedersachsen,
            Nordrhein_Westfalen,
            Rheinland_Pfalz,
            Saarland,
            Sachsen,
            Sachsen_Anhalt,
            Schleswig_Holstein,
            Thüringen
        };

        private FeiertagsArt art;
        private DateTime datum;
        private string name;
        private Land[] laender;
        private Land aktuellesland;
        private bool halbtags;

        public Feiertag() {
        }

        public Feiertag(FeiertagsArt art, DateTime datum, string name, Land[] laender, Land aktuellesland, bool halbtags) {
            this.Art = art;
            this.Datum = datum;
            this.Name = name;
            this.Laender = laender;
            this.AktuellesLand = aktuellesland;
            this.Halbtags = halbtags;
        }

        /// <summary>
        /// AktuellesLand is not set here and keeps the enum default, its first member
        /// Baden_Würtenberg.
        /// </summary>
        public Feiertag(FeiertagsArt art, DateTime datum, string name, Land[] laender, bool halbtags) {

            this.Art = art;
            this.Datum = datum;
            this.Name = name;
            this.Laender = laender;
            this.Halbtags = halbtags;
        }

        /// <summary>
        /// Art keeps its default Fester_Feiertag and Laender stays null; this is the constructor
        /// CsvToList uses.
        /// </summary>
        public Feiertag(DateTime datum, string name, Land aktuellesland, bool halbtags) {
            this.Datum = datum;
            this.Name = name;
            this.AktuellesLand = aktuellesland;
            this.Halbtags = halbtags;
        }
        
        #region Members
        public string Name {
            get { return this.name; }
            set { this.name = value; }
        }

        public DateTime Datum {
            get { return this.datum; }
            set { this.datum = value; }
        }

        public FeiertagsArt Art {
            get { return this.art; }
            set { this.art = value; }
        }

        public Land [] Laender {
            get { return this.laender; }
            set { this.laender = value; }
        }

        public Land AktuellesLand {
            get { return this.aktuellesland; }
            set { this.aktuellesland = value; }
        }

        public bool Halbtags {
            get { return this.halbtags; }
            set { this.halbtags = value; }
        }
        #endregion

        #region Helper
        /// <summary>
        /// Replaces the list's content with one holiday per line after the first line, which is
        /// taken as the header and skipped.
        /// </summary>
        public static void CsvToList(string csvData, IList<Feiertag> feiertage) {

            try {
                // Clearing happens first, so if a line fails, the list keeps only the holidays
                // read before it.
                feiertage.Clear();
                using (StringReader reader = new StringReader(csvData)) {
                    string currentLine;
                    ArrayList data = new ArrayList();
                    bool halftime = false;
                    int i = 0;

                    while ((currentLine = reader.ReadLine()) != null) {
                        if (i > 0) {
                            data.Add(currentLine.Split(';'));
                            // data[i - 1] is the line just added, because the header line (i == 0)
                            // never goes into data. The first field is split at 'T' into a
                            // yyyyMMdd date and a time part, and the third field is the name; the
                            // second field, the end, is not read.
                            string[] start = ((string[])data[i - 1])[0].Split(new char[] { 'T' });
                            string name = ((string[])data[i - 1])[2];
                            DateTime day = DateTime.ParseExact(start[0], "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                            // Any time part other than 000000 marks a half day, so a start written
                            // by ListToCsv with time 140000 reads back as half-day. A first field
                            // without 'T' makes start[1] throw and stops the parse.
                            halftime = start[1] != "000000";
                            // Every parsed holiday is given Land.Bayern, whatever the text
                            // contains.
                            feiertage.Add(new Feiertag(day, name, Land.Bayern, halftime));
                        }
                        i++;
                    }
                }
            } catch (Exception e) {
                // Parse errors, such as a bad date or a line with fewer than three fields, go to a
                // message box and are not passed to the caller.
                MessageBox.Show(e.Message);
            }
        }

        public static string ListToCsv(IList<Feiertag> feiertage) {

            string start = null, end = null;
            StringBuilder csvData = new StringBuilder();
            csvData.Append("HolidayStart;HolidayEnd;HolidayText"+"\r\n");

            foreach (Feiertag f in feiertage) {
                // A half-day holiday starts at 14:00:00 on its date, while a full day uses the
                // time stored in Datum; every entry ends at 23:59:59 of the same day.
                start = (f.Halbtags) ? f.Datum.ToString("yyyyMMddT140000") : f.Datum.ToString("yyyyMMddTHHmmss");
                end = f.Datum.ToString("yyyyMMddT235959");
                csvData.Append(string.Format("{0};{1};{2}" + "\r\n", start, end, f.Name));
            }

            if (csvData.Length > 0) {
                // Cuts off the last character of the text, which is the line feed of the final
                // CRLF.
                return csvData.ToString().Substring(0, csvData.Length - 1);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Throws when the start is after the end. Otherwise it builds a separate holiday list for
        /// each calendar year from startDatum.Year to endeDatum.Year and keeps only the entries
        /// inside the range.
        /// </summary>
        public static IList<Feiertag> BerechneFeiertage(DateTime startDatum, DateTime endeDatum, Land land) {

            if(startDatum > endeDatum) {
                throw new Exception("Feiertag.BerechneFeiertage fehlgeschlagen: das Endedatum muss hinter dem Startdatum liegen");
            }

            List<Feiertag> alleFeiertage = new List<Feiertag>();
            for (int j = startDatum.Year; j <= endeDatum.Year; j++) {
                List<Feiertag> f = new List<Feiertag>();
                FeiertagBerechnung berechnung = new FeiertagBerechnung(j, land);
                berechnung.GetFeiertagNachLand(f, land);
                // Both bounds are inclusive and are compared as full DateTime values, so their
                // times count: an endeDatum at 00:00 still keeps a holiday dated 00:00 that day,
                // but a startDatum at 12:00 drops one dated 00:00 on the same day.
                alleFeiertage.AddRange(f.Where(ft => (ft.Datum >= startDatum && ft.Datum <= endeDatum)));
            }

            return alleFeiertage;

        }
        #endregion

        #region IComparable<Feiertag> Members
        public int CompareTo(Feiertag other) {
            // Only the date part is compared, so two holidays on the same day compare equal
            // whatever their time or name.
            return this.datum.Date.CompareTo(other.datum.Date);
        }
        #endregion
    }
}
