/*
 * Extension methods on integer types: range checks, membership in a list, bit-mask tests,
 * single-bit tests and turning a day count into a DateTime.
 */
using System;
using System.Linq;

namespace syroto.Extensions
{
  public static class IntegerExtensions
  {
    #region Between
    public static Boolean Between(this Int32 num, Int32 lower, Int32 upper, Boolean inclusive)
    {
      return inclusive
          ? lower <= num && num <= upper
          : lower < num && num < upper;
    }

    public static Boolean Between(this UInt16 num, Int32 lower, Int32 upper, Boolean inclusive)
    {
      return inclusive
          ? lower <= num && num <= upper
          : lower < num && num < upper;
    }

    /// <summary>
    /// The UInt32 and Int32 operands are both widened to long, so a value above Int32.MaxValue
    /// compares correctly.
    /// </summary>
    public static Boolean Between(this UInt32 num, Int32 lower, Int32 upper, Boolean inclusive)
    {
      return inclusive
          ? lower <= num && num <= upper
          : lower < num && num < upper;
    }
    #endregion

    #region In
    public static Boolean In(this Byte value, params Byte[] values)
    {
      return values.Contains(value);
    }

    public static Boolean In(this UInt16 value, params UInt16[] values)
    {
      return values.Contains(value);
    }

    public static Boolean In(this Int32 value, params Int32[] values)
    {
      return values.Contains(value);
    }

    public static Boolean In(this UInt32 value, params UInt32[] values)
    {
      return values.Contains(value);
    }

    public static Boolean In(this UInt64 value, params UInt64[] values)
    {
      return values.Contains(value);
    }
    #endregion

    #region Contains
    /// <summary>
    /// True when every bit of bitValue is set in value; a bitValue of 0 is therefore always
    /// contained.
    /// </summary>
    public static Boolean Contains(this Byte value, Byte bitValue)
    {
      return (value & bitValue) == bitValue;
    }

    public static Boolean Contains(this UInt16 value, UInt16 bitValue)
    {
      return (value & bitValue) == bitValue;
    }

    public static Boolean Contains(this Int32 value, Int32 bitValue)
    {
      return (value & bitValue) == bitValue;
    }

    public static Boolean Contains(this UInt32 value, UInt32 bitValue)
    {
      return (value & bitValue) == bitValue;
    }

    public static Boolean Contains(this UInt64 value, UInt64 bitValue)
    {
      return (value & bitValue) == bitValue;
    }
    #endregion

    #region ContainsBit
    /// <summary>
    /// The shift is done on int, whose shift count uses only the low five bits, so bit 32 tests bit
    /// 0 again.
    /// </summary>
    public static Boolean ContainsBit(this Byte value, Byte bit)
    {
      return ((value & (1 << bit)) > 0);
    }

    public static Boolean ContainsBit(this UInt16 value, Byte bit)
    {
      return ((value & (1 << bit)) > 0);
    }

    public static Boolean ContainsBit(this Int32 value, Byte bit)
    {
      // != 0, so bit 31, the sign bit, is also found.
      return ((value & (1 << bit)) != 0);
    }

    /// <summary>
    /// uint &amp; int widens both to long; 1 &lt;&lt; 31 is negative as int but masked by the
    /// zero-extended uint it leaves 0x80000000, which is above 0, so bit 31 is found.
    /// </summary>
    public static Boolean ContainsBit(this UInt32 value, Byte bit)
    {
      return ((value & (1 << bit)) > 0);
    }

    /// <summary>
    /// The shift is on long, so bits 0 to 63 are testable and != 0 also finds bit 63, the sign bit.
    /// </summary>
    public static Boolean ContainsBit(this UInt64 value, Byte bit)
    {
      return ((Int64)value & ((Int64)1 << bit)) != 0;
    }
    #endregion

    #region TotalDaysToDate
    /// <summary>
    /// Multiplies the day count by ticks per day, so 1 gives 0001-01-02; this reverses
    /// DateTimeExtensions.GetTotalDays, and a tick count outside DateTime's range makes the
    /// constructor throw ArgumentOutOfRangeException.
    /// </summary>
    public static DateTime TotalDaysToDate(this Int64 num)
    {
      return new DateTime(num * TimeSpan.TicksPerDay);
    }

    public static DateTime TotalDaysToDate(this Int32 num)
    {
      return TotalDaysToDate((Int64)num);
    }

    public static DateTime TotalDaysToDate(this UInt32 num)
    {
      return TotalDaysToDate((Int64)num);
    }

    public static DateTime TotalDaysToDate(this UInt64 num)
    {
      return TotalDaysToDate((Int64)num);
    }
    #endregion
  }
}
