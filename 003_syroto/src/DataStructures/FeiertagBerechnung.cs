/*
 * Builds the German public holidays of one year, each with the states it applies to, and hands out
 * those valid in a given state. The constructor computes Easter Sunday and the Wednesday before 23
 * November, derives the year-dependent state lists, and records each holiday through Fest or
 * Beweglich. Those two differ only in the kind they store. GetFeiertagNachLand only reads the
 * finished list, so every date belongs to the year given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace syroto.DataStructures
{
    /// <summary>
    /// Berechnet die gesetzlichen Feiertage eines Jahres mit den Bundesländern, in denen sie gelten.
    /// </summary>
    public class FeiertagBerechnung {
        /// <summary>
        /// Filled by the constructor in calendar order; entries whose state array is empty stay in
        /// the list but never match in GetFeiertagNachLand.
        /// </summary>
        private List<Feiertag> feiertage = new List<Feiertag>();
        /// <summary>
        /// Stored on every entry the constructor creates; GetFeiertagNachLand puts the requested
        /// state on the copies it adds instead.
        /// </summary>
        private Feiertag.Land land;

        public FeiertagBerechnung(int jahr, Feiertag.Land land) {
            this.land = land;
            Feiertag.Land[] alle = (Feiertag.Land[])Enum.GetValues(typeof(Feiertag.Land));
            // The movable holidays are offsets from this date: -2, +1, +39, +49, +50 and +60 days.
            DateTime ostern = Ostersonntag(jahr);
            // Buß- und Bettag: der Mittwoch vor dem 23. November
            DateTime bettag = new DateTime(jahr, 11, 22);
            // Steps back from 22 November to the nearest Wednesday; in 2024 the 22nd is a Friday,
            // so two steps give 20 November, and a 22nd that is itself a Wednesday stays.
            while (bettag.DayOfWeek != DayOfWeek.Wednesday) {
                bettag = bettag.AddDays(-1);
            }
            // States get these holidays only from the years checked here, so for 2018 the array
            // passed to Fest is empty.
            List<Feiertag.Land> frauentag = new List<Feiertag.Land>();
            if (jahr >= 2019) frauentag.Add(Feiertag.Land.Berlin);
            if (jahr >= 2023) frauentag.Add(Feiertag.Land.Mecklenburg_Vorpommern);
            List<Feiertag.Land> reformationstag = new List<Feiertag.Land> { Feiertag.Land.Brandenburg, Feiertag.Land.Mecklenburg_Vorpommern,
                Feiertag.Land.Sachsen, Feiertag.Land.Sachsen_Anhalt, Feiertag.Land.Thüringen };
            if (jahr >= 2018) reformationstag.AddRange(new[] { Feiertag.Land.Bremen, Feiertag.Land.Hamburg,
                Feiertag.Land.Niedersachsen, Feiertag.Land.Schleswig_Holstein });

            Fest(new DateTime(jahr, 1, 1), "Neujahr", alle);
            Fest(new DateTime(jahr, 1, 6), "Heilige Drei Könige", Feiertag.Land.Baden_Würtenberg, Feiertag.Land.Bayern, Feiertag.Land.Sachsen_Anhalt);
            Fest(new DateTime(jahr, 3, 8), "Internationaler Frauentag", frauentag.ToArray());
            Beweglich(ostern.AddDays(-2), "Karfreitag", alle);
            Beweglich(ostern, "Ostersonntag", Feiertag.Land.Brandenburg);
            Beweglich(ostern.AddDays(1), "Ostermontag", alle);
            Fest(new DateTime(jahr, 5, 1), "Tag der Arbeit", alle);
            // Only 2020 and 2025 give Berlin this day; in every other year the entry has no state.
            Fest(new DateTime(jahr, 5, 8), "Tag der Befreiung", jahr == 2020 || jahr == 2025 ? new[] { Feiertag.Land.Berlin } : new Feiertag.Land[0]);
            Beweglich(ostern.AddDays(39), "Christi Himmelfahrt", alle);
            Beweglich(ostern.AddDays(49), "Pfingstsonntag", Feiertag.Land.Brandenburg);
            Beweglich(ostern.AddDays(50), "Pfingstmontag", alle);
            Beweglich(ostern.AddDays(60), "Fronleichnam", Feiertag.Land.Baden_Würtenberg, Feiertag.Land.Bayern, Feiertag.Land.Hessen,
                Feiertag.Land.Nordrhein_Westfalen, Feiertag.Land.Rheinland_Pfalz, Feiertag.Land.Saarland);
            Fest(new DateTime(jahr, 8, 15), "Mariä Himmelfahrt", Feiertag.Land.Saarland, Feiertag.Land.Bayern);
            Fest(new DateTime(jahr, 9, 20), "Weltkindertag", jahr >= 2019 ? new[] { Feiertag.Land.Thüringen } : new Feiertag.Land[0]);
            Fest(new DateTime(jahr, 10, 3), "Tag der Deutschen Einheit", alle);
            // 2017, zum 500. Jahrestag der Reformation, einmalig in allen Ländern
            Fest(new DateTime(jahr, 10, 31), "Reformationstag", jahr == 2017 ? alle : reformationstag.ToArray());
            Fest(new DateTime(jahr, 11, 1), "Allerheiligen", Feiertag.Land.Baden_Würtenberg, Feiertag.Land.Bayern,
                Feiertag.Land.Nordrhein_Westfalen, Feiertag.Land.Rheinland_Pfalz, Feiertag.Land.Saarland);
            Beweglich(bettag, "Buß- und Bettag", Feiertag.Land.Sachsen);
            Fest(new DateTime(jahr, 12, 25), "1. Weihnachtstag", alle);
            Fest(new DateTime(jahr, 12, 26), "2. Weihnachtstag", alle);
        }

        /// <summary>
        /// Fügt feiertage die Feiertage des Jahres hinzu, die in land gelten.
        /// </summary>
        public void GetFeiertagNachLand(List<Feiertag> feiertage, Feiertag.Land land) {
            // Copies each holiday valid in land and stamps land on the copy; the caller's list is
            // appended to, not cleared, so calling twice adds every holiday twice.
            foreach (Feiertag f in this.feiertage.Where(ft => ft.Laender.Contains(land))) {
                feiertage.Add(new Feiertag(f.Art, f.Datum, f.Name, f.Laender, land, false));
            }
        }

        private void Fest(DateTime datum, string name, params Feiertag.Land[] laender) {
            feiertage.Add(new Feiertag(Feiertag.FeiertagsArt.Fester_Feiertag, datum, name, laender, land, false));
        }

        private void Beweglich(DateTime datum, string name, params Feiertag.Land[] laender) {
            feiertage.Add(new Feiertag(Feiertag.FeiertagsArt.Bewegliche_Feiertag, datum, name, laender, land, false));
        }

        /// <summary>
        /// Ostersonntag nach der gregorianischen Osterformel.
        /// </summary>
        private static DateTime Ostersonntag(int jahr) {
            // Integer Easter arithmetic for the Gregorian calendar; for 2024, a=10, b=20, c=24,
            // h=4, l=5, m=0, so 4+5+114=123 gives month 123/31=3 and day 123%31+1=31, that is 31
            // March.
            int a = jahr % 19, b = jahr / 100, c = jahr % 100;
            int d = b / 4, e = b % 4, f = (b + 8) / 25, g = (b - f + 1) / 3;
            int h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4, k = c % 4;
            int l = (32 + 2 * e + 2 * i - h - k) % 7;
            int m = (a + 11 * h + 22 * l) / 451;
            int monat = (h + l - 7 * m + 114) / 31;
            int tag = (h + l - 7 * m + 114) % 31 + 1;
            return new DateTime(jahr, monat, tag);
        }
    }
}
