/*
 * Tests the library's XML serialization, object logging, reflection helpers, holiday calculation,
 * console logger and converters, using small fixture classes. The fixtures contain reference
 * cycles, so the object logging must stop at back references. Console output is captured by
 * swapping Console.Out, and static logger options are reset in finally blocks. Encrypt builds
 * password cipher texts with the framework's AES, and other tests reuse it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using syroto.ControlLayer;
using syroto.DataStructures;
using syroto.DesignPattern;
using syroto.Extensions;
using syroto.Logging;
using syroto.Utils;
using Xunit;

namespace syroto.Tests.Syroto
{
  public class Fahrzeug { public string Name; }
  public class Gelenkbus : Fahrzeug { public int Tueren; }
  public class Depot { public List<Fahrzeug> Fahrzeuge = new List<Fahrzeug>(); }
  public class Fuhrpark : Depot { }
  /// <summary>
  /// Linie and Fahrt refer to each other, which gives the logging test a cycle through a list.
  /// </summary>
  public class Linie { public List<Fahrt> Fahrten = new List<Fahrt>(); }
  public class Fahrt { public Linie Linie; }

  /// <summary>
  /// Ort.Halt pointing back to its Haltestelle forms a cycle made of members only.
  /// </summary>
  public class Ort { public string Name { get; set; } public Haltestelle Halt; }
  public class Haltestelle
  {
    /// <summary>
    /// Name is a field while Ort and Wert are properties; the logging and ValidateResult tests rely
    /// on that difference.
    /// </summary>
    public string Name = "Markt";
    public Ort Ort { get; set; }
    public int Wert { get; set; }
  }

  /// <summary>
  /// One member carries a StringValue attribute and the other does not, so both outcomes can be
  /// tested.
  /// </summary>
  public enum Richtung
  {
    [StringValue("stadteinwärts")] Einwaerts,
    Auswaerts
  }

  public class LibraryJobsTests
  {
    public LibraryJobsTests()
    {
      TestSystemConstants.Register();
    }

    /// <summary>
    /// Console.Out is process-wide, and the finally block restores it even when the action throws.
    /// </summary>
    static string CaptureConsole(Action action)
    {
      var previous = Console.Out;
      var writer = new StringWriter();
      Console.SetOut(writer);
      try { action(); } finally { Console.SetOut(previous); }
      return writer.ToString();
    }

    [Fact]
    public void XmlSerializingWithAutoInheritanceRoundTripsSubclassesInAList()
    {
      var depot = new Depot();
      depot.Fahrzeuge.Add(new Fahrzeug { Name = "Solo" });
      depot.Fahrzeuge.Add(new Gelenkbus { Name = "Gelenk", Tueren = 4 });

      // true turns on inheritance support, so a subclass in the list keeps its own type.
      string xml = XmlSerializing.SerializeToXml(depot, true);
      var back = XmlSerializing.DeserializeFromXml<Depot>(xml, true);

      Assert.Contains("<Gelenkbuse>", xml);
      Assert.Equal(2, back.Fahrzeuge.Count);
      Assert.Equal("Solo", back.Fahrzeuge[0].Name);
      // The base-type item comes back as the base type, not as the subclass.
      Assert.IsType<Fahrzeug>(back.Fahrzeuge[0]);
      Assert.Equal(4, Assert.IsType<Gelenkbus>(back.Fahrzeuge[1]).Tueren);

      // A type first written without inheritance gets its own serializer with it later.
      var fuhrpark = new Fuhrpark();
      fuhrpark.Fahrzeuge.Add(new Fahrzeug { Name = "Solo" });
      Assert.DoesNotContain("<Gelenkbuse>", XmlSerializing.SerializeToXml(fuhrpark));
      fuhrpark.Fahrzeuge.Add(new Gelenkbus { Name = "Gelenk", Tueren = 4 });
      Assert.Contains("<Gelenkbuse>", XmlSerializing.SerializeToXml(fuhrpark, true));
    }

    [Fact]
    public void LogWritesNestedMembersAndGetNestedMemberValueFollowsADottedPath()
    {
      var halt = new Haltestelle { Ort = new Ort { Name = "Jena" }, Wert = 7 };
      halt.Ort.Halt = halt;

      // Fields and properties are both listed, each nesting level indented two more spaces, and an
      // object already on the current path is printed as "(back reference)".
      string output = CaptureConsole(() => halt.Log());

      Assert.Contains("[Haltestelle]:", output);
      Assert.Contains("  Ort:", output);
      Assert.Contains("    Name: Jena", output);
      Assert.Contains("  Wert: 7", output);
      Assert.Contains("  Name: Markt", output);
      Assert.Contains("    Halt: (back reference)", output);

      var linie = new Linie();
      linie.Fahrten.Add(new Fahrt { Linie = linie });
      // The back reference is found through the list as well: Fahrten, then the Fahrt in it, then
      // its Linie.
      Assert.Contains("      Linie: (back reference)", CaptureConsole(() => linie.Log()));
      Assert.Contains("  Ort: null", CaptureConsole(() => new Haltestelle().Log()));
      // Members named in the array are left out of the output.
      Assert.DoesNotContain("Ort", CaptureConsole(() => new Haltestelle().Log(new[] { "Ort" })));
      Assert.Equal("Jena", halt.GetNestedMemberValue("Ort.Name"));
      // A null object on the dotted path gives null instead of throwing.
      Assert.Null(new Haltestelle().GetNestedMemberValue("Ort.Name"));
    }

    [Fact]
    public void ForwarderSetReachesAReceiverAddedByName()
    {
      var halt = new Haltestelle();
      var forwarder = new Forwarder();
      forwarder.AddReceiver(halt, "Wert");
      var zweite = new Haltestelle();
      forwarder.AddReceiver(zweite, "Wert");

      forwarder.Set(42);

      Assert.Equal(42, halt.Wert);
      Assert.Equal(42, zweite.Wert);
      // An unknown member name is rejected when the receiver is added, not later when a value is
      // set.
      Assert.Throws<Exception>(() => forwarder.AddReceiver(halt, "Unbekannt"));
    }

    [Fact]
    public void ValidateResultNamesTheMemberValueAndRejectsAnUnknownAttribute()
    {
      var result = new ValidateResult(new Haltestelle { Wert = 99 }, "Wert", null);

      Assert.Equal(99, result.Value);
      // The message includes the current value and the member name.
      Assert.Equal("Der Wert 99 des Attributes Wert liegt außerhalb des erlaubten Bereichs.", result.ErrorMessage);
      // "Name" is a field, and the lookup throws for it, while the properties Wert and Ort are
      // found.
      var ex = Assert.Throws<Exception>(() => new ValidateResult(new Haltestelle(), "Name", null));
      Assert.Contains("can not find attribute Name", ex.Message);
      // A null value renders as nothing, which leaves two spaces after "Wert".
      Assert.Equal("Der Wert  des Attributes Ort liegt außerhalb des erlaubten Bereichs.", new ValidateResult(new Haltestelle(), "Ort", null).ErrorMessage);
    }

    [Fact]
    public void StringValueGivesTheAttributeText()
    {
      Assert.Equal("stadteinwärts", Richtung.Einwaerts.StringValue());
      Assert.Null(Richtung.Auswaerts.StringValue());
    }

    [Fact]
    public void BerechneFeiertageListsTheHolidaysOfAStateWithinTheRange()
    {
      var start = new DateTime(2023, 12, 25);
      var ende = new DateTime(2024, 6, 30);

      // The range spans the turn of the year, and the holidays come in date order.
      var bayern = Feiertag.BerechneFeiertage(start, ende, Feiertag.Land.Bayern);
      var berlin = Feiertag.BerechneFeiertage(start, ende, Feiertag.Land.Berlin);

      Assert.Equal(new[] { "1. Weihnachtstag", "2. Weihnachtstag", "Neujahr", "Heilige Drei Könige", "Karfreitag", "Ostermontag",
        "Tag der Arbeit", "Christi Himmelfahrt", "Pfingstmontag", "Fronleichnam" }, bayern.Select(f => f.Name));
      Assert.Equal(new DateTime(2024, 4, 1), bayern.Single(f => f.Name == "Ostermontag").Datum);
      // Easter 2024 fell on 31 March; Fronleichnam, 60 days later, is 30 May.
      Assert.Equal(new DateTime(2024, 5, 30), bayern.Single(f => f.Name == "Fronleichnam").Datum);
      Assert.Equal(Feiertag.FeiertagsArt.Bewegliche_Feiertag, bayern.Single(f => f.Name == "Fronleichnam").Art);
      Assert.All(bayern, f => Assert.Equal(Feiertag.Land.Bayern, f.AktuellesLand));
      Assert.DoesNotContain(berlin, f => f.Name == "Fronleichnam" || f.Name == "Heilige Drei Könige");
      Assert.Contains(berlin, f => f.Name == "Internationaler Frauentag" && f.Datum == new DateTime(2024, 3, 8));
      // In Bayern the Reformationstag appears for 2017.
      Assert.Contains(Feiertag.BerechneFeiertage(new DateTime(2017, 10, 31), new DateTime(2017, 10, 31), Feiertag.Land.Bayern), f => f.Name == "Reformationstag");
      // In Berlin the Tag der Befreiung appears only in 2020 and 2025 within the years 2019 to
      // 2026.
      Assert.Equal(new[] { new DateTime(2020, 5, 8), new DateTime(2025, 5, 8) }, Feiertag.BerechneFeiertage(new DateTime(2019, 1, 1), new DateTime(2026, 12, 31), Feiertag.Land.Berlin)
        .Where(f => f.Name == "Tag der Befreiung").Select(f => f.Datum));
      // An end before the start throws.
      Assert.Throws<Exception>(() => Feiertag.BerechneFeiertage(ende, start, Feiertag.Land.Berlin));
    }

    [Fact]
    public void CommonLoggerPrefixesThreadIdAndTimeWhenAsked()
    {
      // LogOptions is static; the finally block resets it so that the error check below is written
      // without prefixes.
      CommonLogger.LogOptions = LogOptions.LogThreadInText | LogOptions.LogTimeInText;
      try
      {
        string output = CaptureConsole(() => CommonLogger.LogWarn("Achtung {0}", 1));
        // The time in brackets, two spaces, the thread id in brackets, two spaces, then the
        // warning text with its arguments formatted.
        Assert.Matches(@"^\[\d\d:\d\d:\d\d\.\d{3}\]  \[" + System.Threading.Thread.CurrentThread.ManagedThreadId + @"\]  Warnung: Achtung 1", output);
      }
      finally
      {
        CommonLogger.LogOptions = LogOptions.None;
      }
      Assert.Equal("Error: ohne Präfix" + Environment.NewLine, CaptureConsole(() => CommonLogger.LogError("ohne Präfix")));
    }

    [Fact]
    public void AddDecryptedPasswordToConnectionStringPutsThePlainPasswordIn()
    {
      Assert.Equal("Server=db;Password=geheim",
        Configurations.AddDecryptedPasswordToConnectionString("Server=db;Password=" + Encrypt("geheim")));
      Assert.Equal("Server=db;Password=geheim",
        Configurations.AddDecryptedPasswordToConnectionString("Server=db;Password=" + Encrypt("geheim").ToLower()));
    }

    /// <summary>
    /// The upper-case hex cipher text of a password, made with the framework's classes.
    /// </summary>
    internal static string Encrypt(string password)
    {
      // The AES key is the SHA-256 of the UTF-8 PasswordKey (32 bytes), and the IV is its MD5 (16
      // bytes, one AES block).
      byte[] key = Encoding.UTF8.GetBytes(CommonConstants.PasswordKey);
      using (var aes = Aes.Create())
      using (var encryptor = aes.CreateEncryptor(SHA256.Create().ComputeHash(key), MD5.Create().ComputeHash(key)))
      {
        byte[] plain = Encoding.UTF8.GetBytes(password);
        return BitConverter.ToString(encryptor.TransformFinalBlock(plain, 0, plain.Length)).Replace("-", "");
      }
    }

    [Fact]
    public void GetBytesPacksEachValueInItsTypeSize()
    {
      var values = new StringCollection { "1", "-2", "true" };

      // Elements 0 and 1 are converted as 4-byte ints, low byte first, so -2 becomes FE FF FF FF.
      Assert.Equal(new byte[] { 1, 0, 0, 0, 0xFE, 0xFF, 0xFF, 0xFF }, Converting.GetBytes(values, typeof(int), 0, 2));
      Assert.Equal(new byte[] { 1, 255 }, Converting.GetBytes(new StringCollection { "1", "255" }, typeof(byte)));
      // Starting at index 2 with a count of 1 converts only "true", as a single byte.
      Assert.Equal(new byte[] { 1 }, Converting.GetBytes(values, typeof(bool), 2, 1));
      // decimal has no known size here, so the conversion throws.
      var ex = Assert.Throws<Exception>(() => Converting.GetBytes(values, typeof(decimal)));
      Assert.Contains("SizeOf failed: not handled type", ex.Message);
    }
  }
}
