/*
 * Joins the items of a StringCollection with a separator between them and none after the last,
 * e.g. "a", "b" with "," gives "a,b"; an empty collection gives "".
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace syroto.Extensions
{
  public static class StringCollectionExtensions
  {
    /// <summary>
    /// This runs as an extension because StringCollection has no instance ToString taking a string.
    /// </summary>
    public static String ToString(this StringCollection collection, string separator)
    {
      if (collection.Count == 0)
        return String.Empty;
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < collection.Count - 1; i++)
        sb.Append(collection[i] + separator);
      sb.Append(collection[collection.Count - 1]);
      return sb.ToString();
    }
  }
}
