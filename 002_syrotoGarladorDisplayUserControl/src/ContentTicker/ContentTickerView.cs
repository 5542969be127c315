using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace syroto.Garlador.Display.UserControls.ContentTicker
{
    /// <summary>
    /// Lässt seinen Inhalt in einer Schleife von rechts nach links durchlaufen.
    /// </summary>
    public class ContentTickerView : ContentControl
    {
        #region Dependency properties
        // Geschwindigkeit in Pixel je Zehntelsekunde; 0 hält den Inhalt an.
        public static readonly DependencyProperty RateProperty =
            DependencyProperty.Register("Rate", typeof(int), typeof(ContentTickerView),
                                        new PropertyMetadata(3, (d, e) => ((ContentTickerView)d).StartTicker()));
        #endregion

        private readonly TranslateTransform transform = new TranslateTransform();

        [System.ComponentModel.Category("Display")]
        [System.ComponentModel.Description("Speed in pixels per tenth of a second")]
        public int Rate
        {
            get
            {
                return (int)GetValue(RateProperty);
            }
            set
            {
                SetValue(RateProperty, value);
            }
        }

        public ContentTickerView()
        {
            ClipToBounds = true;
            // Jede Größenänderung des Tickers oder seines Inhalts startet den Lauf neu.
            SizeChanged += (sender, e) => StartTicker();
            LayoutUpdated += (sender, e) => { if (contentWidth != ContentWidth) StartTicker(); };
        }

        private double contentWidth = -1;

        private double ContentWidth
        {
            get { return VisualChildrenCount > 0 ? ((UIElement)GetVisualChild(0)).DesiredSize.Width : 0; }
        }

        /// <summary>
        /// Der Inhalt wird in seiner vollen Breite gemessen, nicht in der des Tickers.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size desired = base.MeasureOverride(new Size(double.PositiveInfinity, constraint.Height));
            return new Size(double.IsInfinity(constraint.Width) ? desired.Width : constraint.Width, desired.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (VisualChildrenCount > 0)
            {
                UIElement child = (UIElement)GetVisualChild(0);
                child.RenderTransform = transform;
                child.Arrange(new Rect(0, 0, Math.Max(child.DesiredSize.Width, arrangeBounds.Width), arrangeBounds.Height));
            }
            return arrangeBounds;
        }

        /// <summary>
        /// Lässt den Inhalt vom rechten Rand aus laufen, bis er links verschwunden ist, und beginnt dann von vorn.
        /// </summary>
        private void StartTicker()
        {
            contentWidth = ContentWidth;
            double distance = ActualWidth + contentWidth;
            if (Rate <= 0 || distance <= 0)
            {
                transform.BeginAnimation(TranslateTransform.XProperty, null);
                return;
            }
            var animation = new DoubleAnimation(ActualWidth, -contentWidth, TimeSpan.FromSeconds(distance / (Rate * 10.0)))
            {
                RepeatBehavior = RepeatBehavior.Forever
            };
            transform.BeginAnimation(TranslateTransform.XProperty, animation);
        }
    }
}
