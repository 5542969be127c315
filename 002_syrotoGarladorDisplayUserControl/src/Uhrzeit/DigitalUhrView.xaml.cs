using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Threading;

using log4net;

namespace syroto.Garlador.Display.UserControls.Uhrzeit
{
    /// <summary>
    /// Interaction logic for DigitalUhrView.xaml
    /// </summary>
    public partial class DigitalUhrView : UserControl
    {
        #region Dependency properties
        // Using a DependencyProperty as the backing store for TimeFormat.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TimeFormatProperty =
            DependencyProperty.Register("TimeFormat", typeof(string), typeof(DigitalUhrView), new UIPropertyMetadata("dd.MM.yyy    HH:mm:ss"));
        #endregion

        #region Private Definitions
        // Timer für Aktualisierung der Uhrzeit
        private DispatcherTimer timer;
        #endregion

        #region Public Properties
        /// <summary>
        /// Format, in der die Uhrzeit angezeigt werden soll
        /// </summary>
        public string TimeFormat
        {
            get
            {
                return (string)GetValue(TimeFormatProperty);
            }
            set
            {
                SetValue(TimeFormatProperty, value);
            }
        }
        #endregion

        #region Constructor
        public DigitalUhrView()
        {
            // The display stays empty until the first tick, up to one second after construction.
            InitializeComponent();

            // Starte den regelmäßigen anzeigeupdate
            timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 1) };
            // Each tick reads the current time, so ticks that run late do not leave the shown time
            // behind.
            timer.Tick += this.TimerTick;
            timer.Start();
            // Stopped while the clock is out of the visual tree, started again when it returns.
            Unloaded += (s, e) => timer.Stop();
            Loaded += (s, e) => timer.Start();
        }
        #endregion

        #region private Functions
        private void TimerTick(object sender, System.EventArgs e)
        {

            // Uhrzeit im Format holen
            TimeDisplay.Text = DateTime.Now.ToString(TimeFormat);
        }
        #endregion
    }
}
