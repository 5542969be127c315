/*
 * Checks the extension methods on DateTime, numbers, strings and StringCollection with fixed
 * inputs. Montag is a Monday, so day offsets name weekdays: +4 is the Friday, and +5 and +6 the
 * weekend.
 */
using System;
using System.Collections.Specialized;
using syroto.Extensions;
using Xunit;

namespace syroto.Tests.Syroto
{
  public class ExtensionsTests
  {
    static readonly DateTime Montag = new DateTime(2024, 1, 1);

    [Fact]
    public void CountWorkdaysCountsMondayToFridayWithBothEnds()
    {
      // Both ends count: Monday to Friday gives 5, and widening to the surrounding Sunday and
      // Saturday adds nothing.
      Assert.Equal(5, Montag.CountWorkdays(Montag.AddDays(4)));
      Assert.Equal(5, Montag.AddDays(-1).CountWorkdays(Montag.AddDays(5)));
      // Saturday to Monday counts only the Monday, and an end before the start gives 0.
      Assert.Equal(1, Montag.AddDays(-2).CountWorkdays(Montag));
      // Friday to the next Tuesday counts Friday, Monday and Tuesday.
      Assert.Equal(3, Montag.AddDays(4).CountWorkdays(Montag.AddDays(8)));
      Assert.Equal(0, Montag.AddDays(5).CountWorkdays(Montag.AddDays(6)));
      Assert.Equal(0, Montag.CountWorkdays(Montag.AddDays(-1)));
    }

    [Fact]
    public void AddWorkdaysSkipsWeekends()
    {
      DateTime freitag = Montag.AddDays(4);
      // One workday after Friday is the next Monday (+7). Six workdays reach the Monday after that
      // (+14), because five of them end on the Friday at +11.
      Assert.Equal(Montag.AddDays(7), freitag.AddWorkdays(1));
      Assert.Equal(Montag.AddDays(14), freitag.AddWorkdays(6));
      Assert.Equal(Montag.AddDays(2), Montag.AddWorkdays(2));
      // 845 minutes is 14:05, written with slashes between the date parts and in 24-hour time.
      Assert.Equal("2024/01/03 14:05:00", Montag.AddDays(2).AddMinutes(845).ToSqlString());
      // A negative count leaves the date unchanged.
      Assert.Equal(freitag, freitag.AddWorkdays(-3));
    }

    [Fact]
    public void RoundMinutesInAllThreeDirections()
    {
      var time = new DateTime(2024, 1, 1, 10, 7, 45);
      // 10:07:45 rounds up to 10:15, down to 10:00 and to the nearest 10:15, since it is past 7.5
      // minutes. One minute earlier, 10:06:45, is nearer 10:00.
      Assert.Equal(new DateTime(2024, 1, 1, 10, 15, 0), time.RoundMinutes(15, DateTimeExtensions.RoundingDirection.Up));
      Assert.Equal(new DateTime(2024, 1, 1, 10, 0, 0), time.RoundMinutes(15, DateTimeExtensions.RoundingDirection.Down));
      Assert.Equal(new DateTime(2024, 1, 1, 10, 15, 0), time.RoundMinutes(15, DateTimeExtensions.RoundingDirection.Nearest));
      Assert.Equal(new DateTime(2024, 1, 1, 10, 0, 0), time.AddMinutes(-1).RoundMinutes(15, DateTimeExtensions.RoundingDirection.Nearest));
      // With a one-minute step the 45 seconds round up, while RoundMinute simply cuts the seconds.
      Assert.Equal(new DateTime(2024, 1, 1, 10, 8, 0), time.RoundMinutes(1, DateTimeExtensions.RoundingDirection.Nearest));
      Assert.Equal(new DateTime(2024, 1, 1, 10, 7, 0), time.RoundMinute());
    }

    [Fact]
    public void TotalDaysRoundTrip()
    {
      // Days are counted from DateTime.MinValue. Converting back drops the time of day, so day 1
      // is the second day.
      Assert.Equal(0, DateTime.MinValue.GetTotalDays());
      int days = new DateTime(2024, 2, 29, 18, 0, 0).GetTotalDays();
      Assert.Equal(new DateTime(2024, 2, 29), days.TotalDaysToDate());
      Assert.Equal(new DateTime(1, 1, 2), 1UL.TotalDaysToDate());
    }

    [Fact]
    public void BetweenInAndBitChecks()
    {
      // The last argument decides whether the bounds themselves count as inside.
      Assert.True(5.Between(5, 7, true));
      Assert.False(5.Between(5, 7, false));
      // A uint above int.MaxValue stays outside the range rather than wrapping to a negative
      // number.
      Assert.False(((uint)4000000000).Between(0, int.MaxValue, true));
      Assert.True(((ushort)6).Between(5, 7, false));
      Assert.True(3.In(1, 2, 3));
      Assert.False("Bus".In("Tram", "UBahn"));
      // Contains asks whether every bit of the mask is set: 0x06 holds 0x02 but not 0x09, and the
      // empty mask 0 counts as contained.
      Assert.True(((byte)0x06).Contains((byte)0x02));
      Assert.False(((byte)0x06).Contains((byte)0x09));
      Assert.True(((ulong)0x06).Contains(0UL));
      // ContainsBit takes a zero-based bit number. 5 is binary 101, so bits 0 and 2 are set and
      // bit 1 is not.
      Assert.True(5.ContainsBit(2));
      Assert.False(5.ContainsBit(1));
      // Bit 63, the top bit of a ulong, is checked at both settings.
      Assert.True(0x8000000000000000UL.ContainsBit(63));
      Assert.False(0x7FFFFFFFFFFFFFFFUL.ContainsBit(63));
    }

    [Fact]
    public void ParseAsDateTimeReadsByPosition()
    {
      // Fields are read at the positions of the format letters. fff is milliseconds, so 123 adds
      // 1,230,000 ticks.
      Assert.Equal(new DateTime(2024, 1, 31, 23, 58, 7).AddTicks(1230000),
        "31.01.2024 23:58:07.123".ParseAsDateTime("dd.MM.yyyy HH:mm:ss.fff"));
      Assert.Equal(DateTimeKind.Utc, "240131".ParseAsDateTime("yyMMdd", DateTimeKind.Utc).Kind);
      // yy keeps the two-digit value as year 24, with no century added.
      Assert.Equal(24, "240131".ParseAsDateTime("yyMMdd").Year);
      // Text shorter than the format fails before any parsing, and an invalid month or a non-digit
      // field throws as well.
      var ex = Assert.Throws<Exception>(() => "31.01.24".ParseAsDateTime("dd.MM.yyyy"));
      Assert.Equal("Der Textstring ist kleiner als der Formatstring", ex.Message);
      Assert.Throws<Exception>(() => "31.13.2024".ParseAsDateTime("dd.MM.yyyy"));
      Assert.Throws<Exception>(() => "xx.01.2024".ParseAsDateTime("dd.MM.yyyy"));
    }

    [Fact]
    public void StringHelpers()
    {
      Assert.Equal("Markt", "\"Markt\"".RemoveQuotes());
      Assert.Equal("\"Markt", "\"Markt".RemoveQuotes());
      // Quotes are removed only when both ends carry one.
      Assert.Equal("", "\"\"".RemoveQuotes());
      // Tab and newline become their hex code in angle brackets, while a non-Latin letter is left
      // alone and is not counted as a control character.
      Assert.Equal("a<0x09>b<0x0A>", "a\tb\n".EscapeWhiteChars());
      Assert.True("L8".ContainsLetters());
      Assert.False("42".ContainsLetters());
      Assert.True("L8".ContainsDigits());
      Assert.True("a\tb".ContainsControlChars());
      Assert.False("ab".ContainsControlChars());
      Assert.False("Б".ContainsControlChars());
      Assert.Equal("Б", "Б".EscapeWhiteChars());
      Assert.Equal("Linie", "linie".MakeFirstLetterCapital());
    }

    [Fact]
    public void StringCollectionToStringPutsTheSeparatorBetweenItems()
    {
      Assert.Equal("a, b", new StringCollection { "a", "b" }.ToString(", "));
      // The separator goes only between items, so an empty collection gives an empty string.
      Assert.Equal("", new StringCollection().ToString(", "));
    }
  }
}
