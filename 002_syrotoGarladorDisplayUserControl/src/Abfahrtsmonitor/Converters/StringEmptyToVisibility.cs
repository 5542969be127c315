/*
 * Maps a bound string to a Visibility: a non-empty string shows the element, while null, an empty
 * string or any value that is not a string hides it. The parameter "inverted", in any letter case,
 * swaps the two outcomes. Conversion is one-way only, and writing back throws.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using syroto.Garlador.Common;

namespace syroto.Garlador.Display.UserControls.Abfahrtsmonitor.Converters {
  [ValueConversion(typeof(String), typeof(System.Windows.Visibility))]
  public class StringEmptyToVisibility : IValueConverter {

    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    #region IValueConverter-Member Methods

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      // Hidden rather than Collapsed, so the hidden element still takes up its space in the
      // layout.
      System.Windows.Visibility v = System.Windows.Visibility.Hidden;
      string s = value as string;
      string p = parameter as string;
      // ToUpper makes the check case-insensitive. Any other parameter, or none at all, keeps the
      // normal mapping.
      if (p != null && (p.ToUpper() == "INVERTED")) {
        if (string.IsNullOrEmpty(s)) {
          v = System.Windows.Visibility.Visible;
        } else {
          v = System.Windows.Visibility.Hidden;
        }
      } else {
        if (string.IsNullOrEmpty(s)) {
          v = System.Windows.Visibility.Hidden;
        } else {
          v = System.Windows.Visibility.Visible;
        }
      }
      return v;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      string msg = "MethodToValueConverter can only be used for one way conversion.";
      log.Error(msg);
      throw new NotSupportedException(msg);
    }
    #endregion
  }
}
