/*
 * String helpers: tests for letters, digits and control characters, membership in a list,
 * capitalising the first character, making control characters visible, removing surrounding double
 * quotes, and a positional date parser. ParseAsDateTime walks the format string and reads each
 * recognized token from the same position in the text, then builds a DateTime.
 */
using System;
using System.Linq;
using System.Text;

namespace syroto.Extensions
{
  public static class StringExtensions
  {
    #region Contains
    public static Boolean ContainsLetters(this String text)
    {
      foreach (Char c in text)
        if (Char.IsLetter(c))
          return true;
      return false;
    }

    public static Boolean ContainsDigits(this String text)
    {
      foreach (Char c in text)
        if (Char.IsDigit(c))
          return true;
      return false;
    }

    /// <summary>
    /// Only characters below 0x20 count; DEL (0x7F) and other Unicode control characters are not
    /// matched.
    /// </summary>
    public static Boolean ContainsControlChars(this String text)
    {
      foreach (Char c in text)
        if (c < 0x20)
          return true;
      return false;
    }
    #endregion

    #region In
    /// <summary>
    /// Uses string equality, which is ordinal and case-sensitive, so "a" does not match "A"; a null
    /// value matches a null entry.
    /// </summary>
    public static Boolean In(this String value, params String[] values)
    {
      return values.Contains(value);
    }
    #endregion

    #region MakeFirstLetterCapital
    /// <summary>
    /// An empty string stays empty. ToUpper uses the current culture.
    /// </summary>
    public static String MakeFirstLetterCapital(this String text)
    { return text.Length == 0 ? text : text.Substring(0, 1).ToUpper() + text.Substring(1); }
    #endregion

    #region EscapeWhiteChars
    /// <summary>
    /// Each character below 0x20 becomes "&lt;0x" plus two uppercase hex digits plus "&gt;", e.g. a
    /// tab becomes &lt;0x09&gt; and CR LF becomes &lt;0x0D&gt;&lt;0x0A&gt;; other characters are
    /// copied unchanged.
    /// </summary>
    public static String EscapeWhiteChars(this String text)
    {
      var resultBuilder = new StringBuilder(text.Length);
      foreach (Char c in text)
      {
        if (c < 0x20)
          resultBuilder.Append(String.Format("<0x{0}>", ((Byte)c).ToString("X2")));
        else
          resultBuilder.Append(c);
      }
      return resultBuilder.ToString();
    }
    #endregion

    #region RemoveQuotes
    /// <summary>
    /// Quotes are removed only when both ends are double quotes, so "\"\"" gives "" and a lone
    /// quote character is returned as it is.
    /// </summary>
    public static String RemoveQuotes(this String text)
    {
      if (text.Length <= 1)
        return text;
      if ((text[0] == '"') && (text[text.Length - 1] == '"'))
        return text.Substring(1, text.Length - 2);
      return text;
    }
    #endregion

    #region ParseAsDateTime
    public static DateTime ParseAsDateTime(this String text, String format)
    {
      // The result is marked DateTimeKind.Local.
      return ParseAsDateTime(text, format, System.DateTimeKind.Local);
    }

    /// <summary>
    /// Text and format must share one layout: separators are not checked, unrecognized format
    /// characters are skipped one at a time, and missing parts default to year 1, January, day 1,
    /// 00:00:00. Recognized tokens are yyyy, yy, MM, dd, HH, mm, ss and up to seven f; yy is taken
    /// as the year itself, so "24" gives year 24.
    /// </summary>
    public static DateTime ParseAsDateTime(this String text, String format, System.DateTimeKind kind)
    {
      // Every token reads text at the same offsets it occupies in format, so this check keeps all
      // Substring calls inside the text.
      if (text.Length < format.Length)
        throw new Exception("Der Textstring ist kleiner als der Formatstring");
      Int32 fi = 0;
      Int32 year = 1; Int32 month = 1; Int32 day = 1;
      Int32 hour = 0; Int32 minute = 0; Int32 second = 0;
      Int32 fract = 0;
      while (fi < format.Length)
      {
        switch (format[fi])
        {
          case 'y':
            // Four characters must remain before Substring(fi, 4) is attempted; otherwise the
            // two-character check follows and a single y is skipped.
            if (format.Length > fi + 3)
              if (format.Substring(fi, 4) == "yyyy")
              {
                // Int32.TryParse accepts leading and trailing white space and a leading sign, so "
                // 5" is read as 5.
                if (!Int32.TryParse(text.Substring(fi, 4), out year))
                  throw new Exception("Fehler beim Parsen der Jahreszahl: " + text.Substring(fi, 4));
                fi += 4;
                break;
              }
            if (format.Length > fi + 1)
              if (format.Substring(fi, 2) == "yy")
              {
                if (!Int32.TryParse(text.Substring(fi, 2), out year))
                  throw new Exception("Fehler beim Parsen der Jahreszahl: " + text.Substring(fi, 2));
                fi += 2;
                break;
              }
            fi++;
            break;
          case 'M':
            if (format.Length > fi + 1)
              if (format.Substring(fi, 2) == "MM")
              {
                if (!Int32.TryParse(text.Substring(fi, 2), out month))
                  throw new Exception("Fehler beim Parsen des Monats: " + text.Substring(fi, 2));
                fi += 2;
                break;
              }
            fi++;
            break;
          case 'd':
            if (format.Length > fi + 1)
              if (format.Substring(fi, 2) == "dd")
              {
                if (!Int32.TryParse(text.Substring(fi, 2), out day))
                  throw new Exception("Fehler beim Parsen des Tags: " + text.Substring(fi, 2));
                fi += 2;
                break;
              }
            fi++;
            break;
          case 'H':
            if (format.Length > fi + 1)
              if (format.Substring(fi, 2) == "HH")
              {
                if (!Int32.TryParse(text.Substring(fi, 2), out hour))
                  throw new Exception("Fehler beim Parsen der Stunden: " + text.Substring(fi, 2));
                fi += 2;
                break;
              }
            fi++;
            break;
          case 'm':
            if (format.Length > fi + 1)
              if (format.Substring(fi, 2) == "mm")
              {
                if (!Int32.TryParse(text.Substring(fi, 2), out minute))
                  throw new Exception("Fehler beim Parsen der Minuten: " + text.Substring(fi, 2));
                fi += 2;
                break;
              }
            fi++;
            break;
          case 's':
            if (format.Length > fi + 1)
              if (format.Substring(fi, 2) == "ss")
              {
                if (!Int32.TryParse(text.Substring(fi, 2), out second))
                  throw new Exception("Fehler beim Parsen der Sekunden: " + text.Substring(fi, 2));
                fi += 2;
                break;
              }
            fi++;
            break;
          case 'f':
            // Up to seven consecutive f form one token; an eighth f starts a new one.
            Int32 readAheadCount = 1;
            while ((readAheadCount < 7) &&
                     (format.Length > fi + readAheadCount) &&
                     (format[fi + readAheadCount] == 'f'))
              readAheadCount++;
            if (!Int32.TryParse(text.Substring(fi, readAheadCount), out fract))
              throw new Exception("Fehler beim Parsen der Sekunden: " + text.Substring(fi, readAheadCount));
            // Scales the digits to ticks (100 ns): "ffff" with text "1234" gives 1234 × 10^3 = 1
            // 234 000 ticks, i.e. 0.1234 s.
            fract = fract * (Int32)Math.Pow(10, (7 - readAheadCount));
            fi += readAheadCount;
            break;
          default:
            fi++;
            break;
        }
      }
      DateTime resultDateTime;
      // Out-of-range parts, such as month 13 or day 31 in April, make the DateTime constructor
      // throw; this rethrows that as a plain Exception carrying the original message.
      try
      {
        resultDateTime = new DateTime(year, month, day, hour, minute, second, kind);
        resultDateTime = resultDateTime.AddTicks(fract);
      }
      catch (Exception e)
      {
        throw new Exception("Fehler beim Umwandeln der extrahierten Zahlenwerte in ein Datum: " + e.Message);
      }
      return resultDateTime;
    }
    #endregion
  }
}
