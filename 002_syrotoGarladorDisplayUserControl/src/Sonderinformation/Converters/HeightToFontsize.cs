using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Reflection;

using log4net;



namespace syroto.Garlador.Display.UserControls.Sonderinformation.Converters
{
    /// <summary>
    /// Converts the height of a textblock to the max matching fontsize
    /// </summary>
    [ValueConversion(typeof(double), typeof(double)) ]
    public class HeightToFontsize : IMultiValueConverter
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Converter
        /// <summary>
        /// Converts the height of a textblock to the max matching fontsize
        /// </summary>
        /// <param name="values">[0]: Defaultfontsize
        ///                      [1]: Height
        ///                      [2]: Factor
        /// </param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>caluulated and corretected Fontsize (actually as a double)</returns>
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null)
            {
                // Without any inputs the standard size of 20 is returned unscaled.
                return 20d;
            }

            // get the current actual fontsize from current view set
            double fontsize = 20;
            // Bindings that are not resolved yet deliver UnsetValue; each input then keeps its
            // default (size 20, height 80, factor 1).
            if (values[0] !=  DependencyProperty.UnsetValue)
            {
                fontsize = (double)values[0];
            }
            
            // get the max allowed height from current set
            double height = 80;
            if (values[1] !=  DependencyProperty.UnsetValue)
            {
                height = (double)values[1];
            }
            // Only half the given height is used for one text line, e.g. 80 gives a 40 pixel
            // target.
            height = height / 2;

            // get the factor for the fitted size
            double factor = 1;
            if (values[2] !=  DependencyProperty.UnsetValue)
            {
                factor = (double)values[2];
            }

            // calculate new fontsize based of height set
            double newFontsize = GetFontSize(height /*max height in pixel*/,   // height is ok
                                             2000,                             // width should be max screenwith
                                             "gÜ",                             // height is calculated with this string
                                             fontsize                          // standard fontsize
                                             );

            // The third value scales the fitted size, e.g. a fitted 30 with factor 0.8 gives 24.
            return newFontsize * factor;
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">Types of the target.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Nothing</returns>
        /// <exception cref="System.NotSupportedException">Gets always thrown</exception>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            string error = "MethodToValueConverter can only be used for one way conversion.";
            log.Error(error);
            throw new System.NotSupportedException(error);
        }
        #endregion

        #region help functions
        /// <summary>
        /// Calculates the fontsize
        /// </summary>
        /// <param name="height">Size of the height.</param>
        /// <param name="width">Size of the width.</param>
        /// <param name="text">Text.</param>
        /// <param name="fontSize">Size of the font.</param>
        /// <returns>The new fontsize</returns>
        private static double GetFontSize(double height, double width, string text,double fontSize)
        {
            // Scales the given size by how far the sample text must grow or shrink to fit, keeping
            // a 10 percent margin on both axes.
            double returnSize = fontSize;

            // get the actual size
            Size sampleSize = GetSampleSize(text, returnSize, new Typeface("Arial"));
            double actualHeight = sampleSize.Height;
            double actualWidth = sampleSize.Width;

            double heightFactor;
            double widthFactor;
            double fontFactor;
            // The smaller factor wins so the text fits in both directions. With a 40 pixel height
            // and a 23 pixel high sample, the factor is about 1.57.
            heightFactor = ((height) / actualHeight) * 0.9;
            widthFactor = ((width) / actualWidth)  * 0.9;
            fontFactor = heightFactor < widthFactor ? heightFactor : widthFactor;

            returnSize *= fontFactor;
            // The result is kept at 0.1 or above, so a zero or negative height never produces a
            // font size of zero or below.
            if (returnSize < 0.1)
            {
                returnSize = 0.1;
            }

            return returnSize;

        }

        /// <summary>
        /// Gets the size of the sample with help of FormattedText
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="fontSize">Size of the font.</param>
        /// <param name="myTypeface">My typeface.</param>
        /// <returns>Size to be calculated</returns>
        private static Size GetSampleSize(string text, double fontSize, Typeface myTypeface)
        {
            // The sample is measured in Arial regardless of the font actually shown, so the fit is
            // only as close as the fonts are alike.
            FormattedText formattedText = new FormattedText(text,
                                                            System.Globalization.CultureInfo.CurrentCulture,
                                                            FlowDirection.LeftToRight,
                                                            myTypeface,
                                                            fontSize,
                                                            Brushes.Black);

           return new Size(formattedText.Width, formattedText.Height);
        }
        #endregion
 }
}
