/*
 * Turns two bound values into a grid width. A non-zero int in values[0] makes the double in
 * values[1] a pixel GridLength, and any other case yields width 0. Conversion is one-way only.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using syroto.Garlador.Common;

namespace syroto.Garlador.Display.UserControls.Sonderinformation.Converters {
  [ValueConversion(typeof(int), typeof(System.Windows.GridLength))]
  public class GetGridWidth : IMultiValueConverter {

    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    #region IMultiValueConverter-Member Methods

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      log.DebugFormat("GetGridWidth '{0}','{1}'", values[0], values[1]);
      try {
        // Null and UnsetValue are checked before the int unbox. A wrong type in either slot
        // throws, is logged and falls through to width 0. For example, (1, 120.0) gives 120 px and
        // (0, 120.0) gives 0.
        if (values[0] != null && values[0] != System.Windows.DependencyProperty.UnsetValue && (int)values[0] != 0) {
          return new System.Windows.GridLength((double)values[1]);
        }
      } catch(Exception e) {
        log.ErrorFormat("GetGridWidth Converter Error: {0}", e.Message);
      }
      return new System.Windows.GridLength(0d);
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture) {
      string msg = "MethodToValueConverter can only be used for one way conversion.";
      log.Error(msg);
      throw new NotSupportedException(msg);
    }
    #endregion
  }
}
