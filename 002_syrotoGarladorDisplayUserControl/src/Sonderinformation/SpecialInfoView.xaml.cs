using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

using System.Windows.Threading;
using System.Windows.Media;

using log4net;

namespace syroto.Garlador.Display.UserControls.Sonderinformation
{
    /// <summary>
    /// User control to display a special info
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="System.Windows.Markup.IComponentConnector" />
    public partial class SpecialInfoView : UserControl
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Dependency properties
        /// <summary>
        /// The background header property
        /// </summary>
        // Using a DependencyProperty as the backing store for BgHeader.  This enables animation, styling, binding, etc...
        protected static readonly DependencyProperty BgHeaderProperty =
            DependencyProperty.Register("BgHeader", typeof(Brush), typeof(SpecialInfoView));
        
        /// <summary>
        ///  The foreground header property
        /// </summary>
        // Using a DependencyProperty as the backing store for FgHeader.  This enables animation, styling, binding, etc...
        protected static readonly DependencyProperty FgHeaderProperty =
            DependencyProperty.Register("FgHeader", typeof(Brush), typeof(SpecialInfoView));

        /// <summary>
        /// The actual index property
        /// </summary>
        // Using a DependencyProperty as the backing store for ActualIndex.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ActualIndexProperty =
            DependencyProperty.Register("ActualIndex",typeof(int), typeof(SpecialInfoView),new PropertyMetadata(-1));

        /// <summary>
        /// The actual header property
        /// </summary>
        // Using a DependencyProperty as the backing store for ActualHeader.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ActualHeaderProperty =
            DependencyProperty.Register("ActualHeader", typeof(string), typeof(SpecialInfoView),new PropertyMetadata("Sonderinformation"));

        /// <summary>
        /// The actual message property
        /// </summary>
        // Using a DependencyProperty as the backing store for ActualMessage.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ActualMessageProperty =
            DependencyProperty.Register("ActualMessage", typeof(string), typeof(SpecialInfoView),new PropertyMetadata("Zur Zeit sind keine Sonderinformationen vorhanden"));

        /// <summary>
        /// The Actual Icon property
        /// </summary>
        // Using a DependencyProperty as the backing store for ActualIcon.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ActualIconProperty =
            DependencyProperty.Register("ActualIcon", typeof(int), typeof(SpecialInfoView), new PropertyMetadata(0));

        /// <summary>
        /// The Iconset property
        /// </summary>
        // Using a DependencyProperty as the backing store for Iconset.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IconsetProperty =
            DependencyProperty.Register("Iconset", typeof(int), typeof(SpecialInfoView), new PropertyMetadata(0));
        #endregion
        
        #region Private Definitions
        /// <summary>
        /// The Timer of this control to switch the special infos
        /// </summary>
        private DispatcherTimer aktualisierungstimer;
        #endregion

        #region Public Properties
        /// <summary>
        /// The Background Color of the Header
        /// </summary>
        [System.ComponentModel.Category("Brushes")]
        [System.ComponentModel.Description("Background of the Header")]
        public Brush BgHeader
        {
            get
            {
                return (Brush)GetValue(BgHeaderProperty);
            }
            set
            {
                SetValue(BgHeaderProperty, value);
            }
        }

        /// <summary>
        /// The Font Color of the Header
        /// </summary>
        [System.ComponentModel.Category("Brushes")]
        [System.ComponentModel.Description("Foreground of the Header")]
        public Brush FgHeader
        {
            get
            {
                return (Brush)GetValue(FgHeaderProperty);
            }
            set
            {
                SetValue(FgHeaderProperty, value);
            }
        }

        /// <summary>
        /// The Actual Index of the Special info List
        /// </summary>
        [System.ComponentModel.Category("Display")]
        [System.ComponentModel.Description("Defines the actual message index (-1=default)")]
        public int ActualIndex
        {
            get
            {
                return (int)GetValue(ActualIndexProperty);
            }
            set
            {
                SetValue(ActualIndexProperty, value);
            }
        }

        /// <summary>
        /// The Actual Header
        /// </summary>
        [System.ComponentModel.Category("Display")]
        [System.ComponentModel.Description("Defines the actual Header")]
        public string ActualHeader
        {
            get
            {
                return (string)GetValue(ActualHeaderProperty);
            }
            set
            {
                SetValue(ActualHeaderProperty, value);
            }
        }

        /// <summary>
        /// The Actual Message to Display
        /// </summary>
        [System.ComponentModel.Category("Display")]
        [System.ComponentModel.Description("Defines the actual Message")]
        public string ActualMessage
        {
            get
            {
                return (string)GetValue(ActualMessageProperty);
            }
            set
            {
                SetValue(ActualMessageProperty, value);
            }
        }

        /// <summary>
        /// The Actual Icon for this messages
        /// </summary>
        [System.ComponentModel.Category("Display")]
        [System.ComponentModel.Description("Defines the ActualIcon (0=default=none)")]
        public int ActualIcon
        {
            get
            {
                return (int)GetValue(ActualIconProperty);
            }
            set
            {
                SetValue(ActualIconProperty, value);
            }
        }


        /// <summary>
        /// The iconset to use
        /// </summary>
        [System.ComponentModel.Category("Display")]
        [System.ComponentModel.Description("Defines the Iconset (0=default)")]
        public int Iconset
        {
            get
            {
                return (int)GetValue(IconsetProperty);
            }
            set
            {
                SetValue(IconsetProperty, value);
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SpecialInfoView"/> class.
        /// </summary>
        public SpecialInfoView()
        {
            // The timer starts at 250 ms so the first notice shows almost at once, after which
            // each tick sets its own interval.
            this.InitializeComponent();

            aktualisierungstimer = new DispatcherTimer();
            aktualisierungstimer.Tick += new EventHandler(Aktualisierung_Tick);
            aktualisierungstimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            aktualisierungstimer.Start();
            // Stopped while the control is out of the visual tree, started again when it returns.
            Unloaded += (s, e) => aktualisierungstimer.Stop();
            Loaded += (s, e) => aktualisierungstimer.Start();
        }
        #endregion
        #region private Functions

        /// <summary>
        /// Aktualisierungs the tick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Aktualisierung_Tick(object sender, EventArgs e)
        {
            // Stopped while the next notice is chosen, so the new interval counts from now and
            // ticks cannot pile up.
            aktualisierungstimer.Stop();

            // nächstes Special Info Element anzeigen
            NextSpecialInfo();

            // The timing settings come from the view model. Without one, or with no message, the
            // shorter 1 second branch applies.
            SpecialInfoViewModel spInfo = this.DataContext as SpecialInfoViewModel;
        

            // Anzeigedauer bestimmen
            int mySeconds = 5;
            // The display time is message length divided by CharsPerSecond using integer division,
            // then clamped: 95 chars at 10 per second gives 9 s, then min and max apply.
            if (spInfo != null && ActualMessage != null)
            {
                if (spInfo.CharsPerSecond > 0)
                {
                    // Anzahl-Zeichen pro Sekunde --> daraus Anzeigedauer ermitteln
                    mySeconds = ActualMessage.Length / spInfo.CharsPerSecond;
                }

                // oder min/max
                if (mySeconds < spInfo.MessageMinSeconds)
                {
                    mySeconds = spInfo.MessageMinSeconds;
                }
                // The max check comes last, so if the min is above the max the max wins.
                if (mySeconds > spInfo.MessageMaxSeconds)
                {
                    mySeconds = spInfo.MessageMaxSeconds;
                }
            }
            else
            {
                // leere Message --> kürzere Anzeigedauer
                mySeconds = 1;
            }

            log.DebugFormat("SpecialInfo MsgTime: {0}", mySeconds);

            // Neue Aktualisierung in x Sekunden
            aktualisierungstimer.Interval = new TimeSpan(0, 0, mySeconds);
            aktualisierungstimer.Start();
        }


        /// <summary>
        /// Nächste Sonderinformation anzeigen
        /// </summary>
        private void NextSpecialInfo()
        {
            // Prüfe, ob die Sonderinfo Liste vorhanden ist
            SpecialInfoViewModel spInfo = this.DataContext as SpecialInfoViewModel;
            // Without a view model or list the current notice stays unchanged, but the timer keeps
            // running.
            if (spInfo != null && spInfo.SpecialInfos != null)
            {
                // Versuche, das als nächstes Element anzuzeigen
                try
                {
                    // Any non-empty list moves the index forward by one and wraps to 0 past the
                    // end, so a shrunk list starts over rather than going out of range.
                    if (spInfo.SpecialInfos.Count > 0)
                    {
                        // Eine oder mehr Sonder-Infos liegen vor
                        // --> Nächste anzeigen
                        ActualIndex += 1;

                        // und wenn der Index am Ende ist --> zum ersten springen
                        if (ActualIndex > spInfo.SpecialInfos.Count - 1)
                        {
                            // Also reached from the -1 start, so the first tick shows item 0.
                            ActualIndex = 0;
                        }

                    }
                    else
                    {
                        // Keine Sonder-Infos vorhanden, Standardtext anzeigen
                        ActualIndex = -1;

                    }

                    // Infos an View-Properties übergeben...

                    // 1. Message ins Display holen
                    //    ActualIndex = -1: Noch keine MSG gewählt oder es sind keine Infos da
                    if (ActualIndex >= 0 && ActualIndex < spInfo.SpecialInfos.Count)
                    {
                        // Bestimmt Header, Message und ggf Icon
                        ActualHeader = string.Format("{0} ({1}/{2})",
                                            spInfo.SpecialInfos[ActualIndex].Header,
                                            ActualIndex + 1,
                                            spInfo.SpecialInfos.Count);

                        ActualMessage = spInfo.SpecialInfos[ActualIndex].Message;
                        // Setting ActualIcon re-runs the icon converter through its MultiBinding.
                        ActualIcon = (int)spInfo.SpecialInfos[ActualIndex].Icon;

                        log.DebugFormat("NextSpecialInfo: ({0}/{1}) '{2}':'{3}'",ActualIndex+1,spInfo.SpecialInfos.Count,ActualHeader,ActualMessage);
                    }
                    else
                    {
                        // Default ist hier noch deaktiviert
                        ActualHeader = null;
                        ActualMessage = null;
                        ActualIcon = 0;
                    }
                } catch (Exception ex)
                {
                    // Errors while reading the list leave the view blank and do not stop the
                    // cycle, because the tick restarts the timer afterwards.
                    log.ErrorFormat("NextSpecialInfo Error: {0}",ex.Message);
                    // Default ist hier noch deaktiviert
                    ActualHeader = null;
                    ActualMessage = null;
                    ActualIcon = 0;
                }
            }
        }

        #endregion
    }
}
