/*
 * Extension methods on DateTime for formatting, weekday and workday arithmetic, minute rounding,
 * and converting to whole days since DateTime.MinValue. Workdays are Monday to Friday; holidays
 * are not considered.
 */
using System;

using syroto.Utils;

namespace syroto.Extensions
{
  public static class DateTimeExtensions
  {
    /// <summary>
    /// In a custom format string "/" is the current culture's date separator, so the text can
    /// differ between cultures.
    /// </summary>
    public static string ToSqlString(this DateTime dateTime)
    {
      return dateTime.ToString("yyyy/MM/dd HH:mm:ss");
    }

    public static bool IsWorkingDay(this DateTime dateTime)
    {
      return dateTime.DayOfWeek >= DayOfWeek.Monday && dateTime.DayOfWeek <= DayOfWeek.Friday;
    }

    public static bool IsNullDateTime(this DateTime dateTime)
    {
      return dateTime == CommonConstants.NullDateTime;
    }

    /// <summary>
    /// Both ends count and the time of day is ignored. Whole weeks give 5 each and the remainder is
    /// corrected by weekday: Monday (1) to Friday (5) gives days 5, delta 0, result 5; Saturday (6)
    /// to next Monday (1) gives days 3, end &lt; start, delta -2, result 1.
    /// </summary>
    public static Int32 CountWorkdays(this DateTime dateTime, DateTime tillDateTime)
    {
      if (tillDateTime.Date < dateTime.Date)
        return 0;
      Int32 startDayOfWeek = (Int32) dateTime.DayOfWeek;
      Int32 endDayOfWeek = (Int32) tillDateTime.DayOfWeek;
      Int32 days = (tillDateTime.Date - dateTime.Date).Days + 1;
      Int32 workDaysDelta = ((days % 7) == 0) ? 0 : (endDayOfWeek < startDayOfWeek) ? -2 : ((startDayOfWeek == 0) ? -1 : 0) + ((endDayOfWeek == 6) ? -1 : 0);
      return days - (days / 7) * 2 + workDaysDelta;
    }

    /// <summary>
    /// Whole weeks are added as 7 days per 5 workdays; the remainder is stepped day by day, jumping
    /// over a weekend. Friday + 1: step to Saturday, jump 2 to Monday, then add 0 weeks.
    /// </summary>
    public static DateTime AddWorkdays(this DateTime dateTime, Int32 workdays)
    {
      if (workdays < 0)
        return dateTime;

      DateTime result = dateTime;
      Int32 restdays = workdays % 5;
      while (restdays > 0)
      {
        result = result.AddDays(1);
        restdays--;
        if (result.DayOfWeek == DayOfWeek.Sunday)
          result = result.AddDays(1);
        else if (result.DayOfWeek == DayOfWeek.Saturday)
          result = result.AddDays(2);
      }
      return result.AddDays((workdays / 5) * 7);
    }

    public enum RoundingDirection { Up, Down, Nearest };
    /// <summary>
    /// Offsets the time by a full interval (Up), none (Down) or half an interval (Nearest), then
    /// cuts it down to a multiple of minutes. With 5 minutes, 10:07 Nearest gives 10:09.5, cut to
    /// 10:05; Up gives 10:12, cut to 10:10.
    /// </summary>
    public static DateTime RoundMinutes(this DateTime dt, Int32 minutes, RoundingDirection direction)
    {
      TimeSpan dtSinceEpoch;
      switch (direction)
      {
        case RoundingDirection.Up:
          dtSinceEpoch = dt.Subtract(DateTime.MinValue).Add(new TimeSpan(0, minutes, 0));
          break;
        case RoundingDirection.Down:
          dtSinceEpoch = dt.Subtract(DateTime.MinValue);
          break;
        default:
          dtSinceEpoch = dt.Subtract(DateTime.MinValue).Add(TimeSpan.FromMinutes(minutes / 2.0));
          break;
      }
      // Rebuilding from MinValue drops seconds and sub-minute ticks, and the result has
      // DateTimeKind.Unspecified.
      return DateTime.MinValue.Add(new TimeSpan(0, (int)dtSinceEpoch.TotalMinutes / minutes * minutes, 0));
    }

    public static DateTime RoundMinute(this DateTime dt)
    {
      return RoundMinutes(dt, 1, RoundingDirection.Down);
    }

    /// <summary>
    /// Compares with local DateTime.Now; CompareTo ignores Kind, so a UTC value is compared as if
    /// it were local.
    /// </summary>
    public static bool IsPast(this DateTime dt)
    {
      return (DateTime.Now.CompareTo(dt) > 0);
    }

    public static bool IsFuture(this DateTime dt)
    {
      return (DateTime.Now.CompareTo(dt) < 0);
    }

    /// <summary>
    /// Counts whole days from 0001-01-01 to the date part, e.g. 0001-01-02 gives 1;
    /// IntegerExtensions.TotalDaysToDate reverses it.
    /// </summary>
    public static int GetTotalDays(this DateTime dateTime)
    {
      long ticks = dateTime.Date.Ticks;
      long totalSeconds = ticks / TimeSpan.TicksPerSecond;
      long totalMinutes = totalSeconds / 60;
      return (int)(totalMinutes / 60 / 24);
    }

    /// <summary>
    /// "T" is not a format specifier, so it is written literally between the date and the time.
    /// </summary>
    public static string ToIso8601Short(this DateTime dateTime)
    {
      return dateTime.ToString("yyyyMMddTHHmmss");
    }
  }
}
