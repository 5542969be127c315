/*
 * Checks the DataStructures types with small local fixtures. Meldung gives TimeOrderedList a fixed
 * timestamp set by its minute, and Linienfarbe declares two NamedConstant values whose names come
 * from their static fields. Further tests cover KeyList, StringWriterWithEncoding and the CSV form
 * of Feiertag lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using syroto.DataStructures;
using Xunit;

namespace syroto.Tests.Syroto
{
  public class Meldung : ITimeStamped
  {
    /// <summary>
    /// Every message falls on the same day and hour, so the minute alone decides the order.
    /// </summary>
    public Meldung(string text, int minute) { Text = text; TimeStamp = new DateTime(2024, 1, 1, 12, minute, 0); }
    public string Text;
    public DateTime TimeStamp { get; private set; }
  }

  public class Linienfarbe : NamedConstant
  {
    /// <summary>
    /// The indexes are expected to follow declaration order, Rot 0 and Blau 1. Names are the field
    /// names, while ToString gives the value passed in.
    /// </summary>
    public static readonly Linienfarbe Rot = new Linienfarbe("#FF0000");
    public static readonly Linienfarbe Blau = new Linienfarbe("#0000FF");
    private Linienfarbe(string value) : base(value) { }
  }

  public class DataStructuresTests
  {
    [Fact]
    public void TimeOrderedListKeepsTimeOrderAndSkipsTheSameItem()
    {
      var list = new TimeOrderedList<Meldung>();
      var spaet = new Meldung("spät", 30);
      list.Insert(spaet);
      list.Insert(new Meldung("früh", 5));
      list.Insert(new Meldung("mittag", 15));
      // Inserting the same instance a second time is skipped, so the list keeps three items.
      list.Insert(spaet);

      Assert.Equal(new[] { "früh", "mittag", "spät" }, list.Select(m => m.Text));
      Assert.Equal("früh", list.RemoveFirst().Text);
      Assert.Equal("spät", list.RemoveLast().Text);
      Assert.Equal("mittag", list.RemoveLast().Text);
      // Removing from an empty list returns null at either end instead of throwing.
      Assert.Null(list.RemoveFirst());
      Assert.Null(list.RemoveLast());
    }

    [Fact]
    public void NamedConstantsByNameAndIndex()
    {
      Assert.Equal("Blau", Linienfarbe.Blau.Name);
      Assert.Equal(0, Linienfarbe.Rot.Index);
      Assert.Equal(1, Linienfarbe.Blau.Index);
      Assert.Equal("#FF0000", Linienfarbe.Rot.ToString());
      Assert.Same(Linienfarbe.Rot, NamedConstant.Get<Linienfarbe>("Rot"));
      Assert.Null(NamedConstant.Get<Linienfarbe>("Grün"));
      Assert.Same(Linienfarbe.Blau, NamedConstant.Get<Linienfarbe>(1));
      Assert.Equal(2, NamedConstant.GetList<Linienfarbe>().Count);
      // An index one past the last constant throws, and the message names the index.
      var ex = Assert.Throws<Exception>(() => NamedConstant.Get<Linienfarbe>(2));
      Assert.Contains("index (2) out of bounds", ex.Message);
    }

    [Fact]
    public void KeyListStoresEachKeyAsItsValue()
    {
      var keys = new KeyList();
      keys.Add("Linie.Ziel");
      // Lookup ignores case and returns the key in its stored spelling. Adding the same key again
      // throws ArgumentException.
      Assert.Equal("Linie.Ziel", keys["linie.ziel"]);
      Assert.Throws<ArgumentException>(() => keys.Add("Linie.Ziel"));
    }

    [Fact]
    public void StringWriterWithEncodingDeclaresItsEncoding()
    {
      var writer = new StringWriterWithEncoding(Encoding.UTF8);
      new XmlSerializer(typeof(string)).Serialize(writer, "Halt");
      // XmlSerializer writes the writer's Encoding into the declaration, where a plain
      // StringWriter would report utf-16.
      Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", writer.ToString());
      Assert.Throws<ArgumentNullException>(() => new StringWriterWithEncoding(new StringBuilder(), null));
    }

    [Fact]
    public void FeiertagCsvRoundTripWithHalfDays()
    {
      var feiertage = new List<Feiertag>
      {
        new Feiertag(new DateTime(2024, 12, 24), "Heiligabend", Feiertag.Land.Hessen, true),
        new Feiertag(new DateTime(2024, 12, 25), "1. Weihnachtstag", Feiertag.Land.Hessen, false),
      };

      string csv = Feiertag.ListToCsv(feiertage);
      // A half day starts at 14:00 and a full day at midnight, and both end at 23:59:59. Lines are
      // separated by CRLF, and the last line ends in CR only.
      Assert.Equal("HolidayStart;HolidayEnd;HolidayText\r\n20241224T140000;20241224T235959;Heiligabend\r\n20241225T000000;20241225T235959;1. Weihnachtstag\r", csv);

      // The list starts with one default entry, which the read has to replace, since the result
      // holds only the two days from the CSV.
      var back = new List<Feiertag> { new Feiertag() };
      Feiertag.CsvToList(csv, back);
      Assert.Equal(new[] { "Heiligabend", "1. Weihnachtstag" }, back.Select(f => f.Name));
      // Half-day status is recovered from the 14:00 start time.
      Assert.Equal(new[] { true, false }, back.Select(f => f.Halbtags));
      Assert.Equal(new DateTime(2024, 12, 24), back[0].Datum);
      // The CSV has no column for the state, so read entries carry Bayern instead of the written
      // Hessen.
      Assert.Equal(Feiertag.Land.Bayern, back[1].AktuellesLand);
      // -1 means the earlier day sorts first.
      Assert.Equal(-1, back[0].CompareTo(back[1]));
    }
  }
}
