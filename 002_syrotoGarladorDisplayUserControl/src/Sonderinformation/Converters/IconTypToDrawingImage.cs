using System;
using System.Windows;
using System.Windows.Data;
using log4net;
using System.Reflection;
using System.Windows.Media;
using syroto.Garlador.Common;

namespace syroto.Garlador.Display.UserControls.Sonderinformation.Converters
{
    /// <summary>
    /// Converts Iconset and IconIndex to ImageSource (used to display the defined icon)
    /// </summary>
    [ValueConversion(typeof(int), typeof(DrawingImage))]
    public class IconTypToDrawingImage : IMultiValueConverter
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region IMultiValueConverter Members
        /// <summary>
        /// Converts an IconSet (default =0) and a Icon Number (0=none) to DrawingImage source.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Stays null unless the icon type matches a case, so unknown types and any failure in
            // the first block end with no image.
            string imageStr = null;
            DrawingImage dimage = null;
            int iconSet = 0;
            int iconTyp = 0;

            FrameworkElement fwElem = null;
            
            try
            {
                // Both bindings are required: [0] is the control itself (used for its Iconset and
                // its resources), [1] is its ActualIcon.
                if (values.Length < 2)
                {
                    throw new Exception("IconTypToDrawingImage: Values.Length < 2");
                }

                // get the actual use control
                fwElem = values[0] as FrameworkElement;
                
                // get value of iconset set in view
                iconSet = (fwElem as SpecialInfoView).Iconset;

                // get value of icon
                iconTyp = (int)values[1];

                log.DebugFormat("IconTypToDrawingImage: Parameter:'{0}', IconTyp:'{1}', Iconset:'{2}'", parameter, iconTyp, iconSet);

                // The name is built from the type plus an optional set number, e.g. Warning with
                // Iconset 2 gives "signwarn2", while Iconset 0 gives "signwarn".
                switch (iconTyp)
                {
                    case (int)SpecialInfoData.IconType.INFO:
                        imageStr += "signinfo";
                        break;
                    case (int)SpecialInfoData.IconType.WARNING:
                        imageStr += "signwarn";
                        break;
                    case (int)SpecialInfoData.IconType.ERROR:
                        imageStr += "signerror";
                        break;
                    default:
                        imageStr = null;
                        break;
                }
            }
            catch (Exception ex)
            {
                // On failure the converter still falls through and returns null, so the Image just
                // shows nothing instead of breaking the binding.
                log.ErrorFormat("IconTypToDrawingImage Error: Could't get variables '{0}'",ex.Message);
            }

            try
            {
                if (!string.IsNullOrEmpty(imageStr))
                {
                    // Iconset 0 or negative means the default set, whose keys carry no number
                    // suffix.
                    if (iconSet > 0)
                    {
                        imageStr += iconSet.ToString();
                    }

                    log.DebugFormat("IconTypToDrawingImage: dimage=='{0}'", imageStr);
                    // The lookup goes through the control's Resources, so the key must exist there
                    // or an inherited scope; a missing key yields no image.
                    if (fwElem != null)
                        dimage = (DrawingImage)fwElem.Resources[imageStr];
                }
                else
                {
                    log.DebugFormat("IconTypToDrawingImage: dimage==null imageStr='{0}'", imageStr);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("IconTypToDrawingImage Error: '{0}", ex.Message);
            }

            return dimage;
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException">Thrown if not supported</exception>
        public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string error = "IconTypToDrawingImage: MethodToValueConverter can only be used for one way conversion.";
            log.Error(error);
            throw new NotSupportedException(error);
        }

        #endregion
    }
}
