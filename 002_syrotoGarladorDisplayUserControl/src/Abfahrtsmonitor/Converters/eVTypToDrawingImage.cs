/*
 * Chooses a vehicle-type icon for a departure row from a multi-binding. values[0] must be the
 * AbfahrtsmonitorView, which supplies both the Iconset and the Resources dictionary. values[1]
 * must be the row's AbfahrtsmonitorZeileViewModel. The resource key is "Icon" plus the lower-cased
 * VTyp, changed by the "Abfahrt" parameter and suffixed with the iconset number. Bad input or an
 * absent resource gives null, so no image is shown.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using syroto.Garlador.Common;

namespace syroto.Garlador.Display.UserControls.Abfahrtsmonitor.Converters {
  [ValueConversion(typeof(Fahrzeugtyp), typeof(System.Windows.Media.DrawingImage))]
  public class eVTypToDrawingImage : IMultiValueConverter {

    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    #region IMultiValueConverter-Member Methods

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      if (values.Length < 2) {
        return null;
      }
      if (values[0] == null) { 
        return null; 
      }
      int iconset = 0;
      System.Windows.FrameworkElement fe;
      try {
        fe = values[0] as System.Windows.FrameworkElement;
        // For any other element, `as` yields null, so reading Iconset throws. The catch then turns
        // that into a null result.
        iconset = (fe as AbfahrtsmonitorView).Iconset;
      } catch (Exception ex) {
        log.ErrorFormat("eVTypToDrawingImage Error: Value 0 ist not AbfahrtsmonitorView: {0}", ex.Message);
        return null;
      }
      AbfahrtsmonitorZeileViewModel azvm;
      try {
        // The hard cast throws InvalidCastException for any other non-null type, which is logged
        // and gives null.
        azvm = (AbfahrtsmonitorZeileViewModel)values[1];
      } catch (Exception ex) {
        log.ErrorFormat("eVTypToDrawingImage Error: Value 1 is not AbfahrtsmonitorZeileViewModel: {0}", ex.Message);
        return null;
      }
      // A row whose data context is not set yet passes null, which the cast lets through.
      if (azvm == null) {
        return null;
      }
      string typ = azvm.VTyp.ToString().ToLower();
      string abfahrtin = azvm.AbfahrtIn;

      if (parameter != null) {
        string _param = (string)parameter;
        if (!string.IsNullOrEmpty(_param)) {
          // With "Abfahrt", a row that has an AbfahrtIn text gets no icon. Otherwise "bild" is
          // appended, e.g. "x" becomes "xbild".
          switch(_param) {
            case "Abfahrt":
              if (!string.IsNullOrEmpty(abfahrtin)) {
                typ = "";
              } else if (!string.IsNullOrEmpty(typ)) {
                typ += "bild";
              }
            break;
          }
        }
      }
      System.Windows.Media.DrawingImage di = null;
      try {
        if(!string.IsNullOrEmpty(typ)) {
          // An Iconset of zero or less keeps the base key. For example, "xbild" with Iconset 2
          // looks up "Iconxbild2".
          if (iconset > 0) {
            typ = typ + iconset.ToString();
          }
          di = (System.Windows.Media.DrawingImage)fe.Resources["Icon" + typ];
        }
      } catch(Exception ex) {
        log.ErrorFormat("eVTypToDrawingImage Error: Could'nt read Resource '{0}", ex.Message);
      }


      return di;
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture) {
      string msg = "MethodToValueConverter can only be used for one way conversion.";
      log.Error(msg);
      throw new NotSupportedException(msg);
    }
    #endregion
  }
}
