/*
 * Runs a full-screen departures board whose content arrives as posted text through an embedded
 * HTTP server. Each message is deserialized into a DisplayInhalt and mapped onto a brand-new
 * MainWindowViewModel, which then replaces the DataContext. A 500 ms DispatcherTimer does three
 * jobs: it switches to fallback when no valid data came within fallbackTimeout, it updates the
 * footer clock, and it alternately shows and hides advertising images from the content folder.
 * SetDisplayFallback clears the departure rows and special infos and chooses a fallback text by
 * level. Window_Loaded applies the saved layout and is the only place the timer starts;
 * Window_Closing stops the server and timer and saves the window geometry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using syroto.Garlador.Common;
using syroto.Garlador.Common.DisplayData;
using syroto.Garlador.Display.UserControls.Abfahrtsmonitor;
using syroto.Garlador.Display.UserControls.Sonderinformation;
using syroto.Garlador.JalbeVan.Display.Helpers;
using syroto.Garlador.JalbeVan.Display.ViewModels;
using RemObjects.InternetPack;
using System.Windows.Media;

namespace syroto.Garlador.JalbeVan.Display.Views
{
	public partial class MainWindow : Window
	{
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //***********************************************************
        #region "Member"
        private HttpServer httpServer = null;
        private DispatcherTimer updateTimer;
        /// <summary>
        /// Set only at the end of a successful ProcessData; the timer compares it against
        /// fallbackTimeout.
        /// </summary>
        private DateTime lastDataUpdate;
        private List<string> werbungImages = new List<string>();
        /// <summary>
        /// Deadline for the next toggle of the advertising border, whether that toggle shows it or
        /// hides it.
        /// </summary>
        private DateTime showNextWerbung;
        /// <summary>
        /// Position in werbungImages of the image to load next; LoadNextWerbung wraps it back to 0.
        /// </summary>
        private int werbungIndex = 0;
        /// <summary>
        /// Never below 5 seconds, because of the clamp in the constructor.
        /// </summary>
        private TimeSpan fallbackTimeout;

        /// <summary>
        /// Version reported by a locally created DisplayInhalt; incoming messages with another
        /// version are only logged, never rejected.
        /// </summary>
        private string displayInhaltVersion = "";

        GridLength abfahrtsListeHeight;

        /// <summary>
        /// Special text from the previous message, kept because every message builds a fresh view
        /// model.
        /// </summary>
        private string lastSpecialInfoString = "";
        #endregion

        //***********************************************************
        #region "Constructor"
        public MainWindow()
        {
            // Must run before LoadNextWerbung and borderWerbung below, since those touch named
            // XAML elements.
            this.InitializeComponent();

            // The server starts here, before Loaded, so a post can arrive and set DataContext
            // before Window_Loaded runs.
            InitHttp();

            // Exceptions reaching the dispatcher are logged and marked handled, so the display
            // keeps running instead of terminating.
            Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);

            // create the update timer to handle fallback/werbung
            this.updateTimer = new DispatcherTimer();
            this.updateTimer.Tick += new EventHandler(this.updateTimer_Tick);
            // Ticks every 500 ms, but the timer is started only at the end of Window_Loaded.
            this.updateTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);

            fallbackTimeout = TimeSpan.FromSeconds(syroto.Garlador.JalbeVan.Display.Properties.Settings.Default.FallbackTimeoutSek);
            // Example: a configured value of 2 seconds becomes 5.
            if (fallbackTimeout.TotalSeconds < 5)
            {
                fallbackTimeout = TimeSpan.FromSeconds(5);
            }
            // Backdates the last update so the first tick is already past the timeout; with a 30 s
            // timeout this is 35 s in the past.
            lastDataUpdate = DateTime.Now - fallbackTimeout - TimeSpan.FromSeconds(5); //ensure timeout at start

            getWerbungImageList();
            // The first image loaded below stays visible for ImageTimeSecondsComercial before the
            // first toggle.
            showNextWerbung = DateTime.Now + TimeSpan.FromSeconds(Properties.Settings.Default.ImageTimeSecondsComercial);
            LoadNextWerbung();
            borderWerbung.Visibility = Visibility.Visible;

            displayInhaltVersion = new DisplayInhalt().Version;
        }

        /// <summary>
        /// Logs only the outer and first inner message, without stack traces.
        /// </summary>
        void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if(e.Exception.InnerException != null)
            {
                log.ErrorFormat("Unhandled Exception: {0}, Inner Exception: {1}", e.Exception.Message, e.Exception.InnerException.Message);
            }
            else
            {
                log.ErrorFormat("Unhandled Exception: {0}", e.Exception.Message);
            }
            e.Handled = true;
        }
        #endregion
        
        //***********************************************************
        #region "Events 
        void specialInfoGrid_LayoutUpdated(object sender, EventArgs e)
        {
            // With the setting on, the height is recomputed on every layout pass; with it off,
            // ShowSpecialInfo computes it once when the grid is shown.
            if (Properties.Settings.Default.SpecialInfoLayoutHeightCalc)
            {
                specialInfoGrid.RowDefinitions[1].Height = this.CalcSpecialInfoGridHeight();
            }
        }

        /// <summary>
        /// Sizes row 1 of specialInfoGrid so the special info panel covers the last
        /// SpecialInfoLineCoverCount departure rows. Example: monitor 600 px with a 60 px header
        /// gives 540 px of content; 9 rows make 60 px per line; a 100 px top header with a cover
        /// count of 2 gives 100+600-120=580; a 800 px grid leaves 220 px. On any exception the
        /// current height is returned unchanged.
        /// </summary>
        private GridLength CalcSpecialInfoGridHeight()
        {
            int visibleSpecialLines = Properties.Settings.Default.SpecialInfoLineCoverCount;
            GridLength height = specialInfoGrid.RowDefinitions[1].Height;
            double specialInfoHeight = 0.0;
            double heightContent = 0.0;
            double heightLine = 0.0;
            double heightTopMaxForOneSpecialLine = 0.0;
            try
            {
                // FindName returning null throws here, and the catch then keeps the old height.
                heightContent = this.AbfahrtsmonitorControl.ActualHeight - (this.AbfahrtsmonitorControl.FindName("HeaderHeight") as RowDefinition).ActualHeight;
                heightLine = heightContent / AbfahrtsmonitorControl.Zeilenanzahl;
                heightTopMaxForOneSpecialLine = this.HeaderMainTopHeight.ActualHeight + this.AbfahrtsmonitorControl.ActualHeight - (visibleSpecialLines * heightLine);


                specialInfoHeight = abfahrtsMonitorGrid.ActualHeight - heightTopMaxForOneSpecialLine;


                // A negative or infinite result (for example when Zeilenanzahl is 0) makes the
                // GridLength constructor throw, so the previous height is kept.
                height = new GridLength(specialInfoHeight, GridUnitType.Pixel);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("CalcSpecialInfoGridHeight Error: lph:{0}, lh:{1}, sigth:{2}, sigbh:{3}, ex:{4}", heightContent, heightLine, heightTopMaxForOneSpecialLine, specialInfoHeight, ex.Message);
            }
            return height;
        }

        private void updateTimer_Tick(object sender, EventArgs e)
        {
            //Anzeige Datum/Uhrzeit aktualisieren
            DateTime tickTime = DateTime.Now;

            // While data stays stale, this runs on every tick, so rows and special infos are
            // cleared again every 500 ms until a valid message arrives.
            if (tickTime > (lastDataUpdate + fallbackTimeout))
            {
                SetDisplayFallback(3, null);
            }

            MainWindowViewModel mainWindowViewModel = this.DataContext as MainWindowViewModel;
            if (mainWindowViewModel != null && mainWindowViewModel.AbfahrtsmonitorData != null)
            {
                // Footer clock follows the tick time; skipped while no view model or monitor data
                // exists.
                mainWindowViewModel.AbfahrtsmonitorData.DateTimeFooter = tickTime;
            }

            // Werbung
            if (werbungImages.Count == 0)
            {
                borderWerbung.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Alternates two phases: visible for ImageTimeSecondsComercial, then hidden for
                // ImageIntervallSecondsComercial. With 10 and 30, an image shows for 10 s, then
                // nothing for 30 s, then the next image.
                if (tickTime > showNextWerbung)
                {
                    if (borderWerbung.Visibility == Visibility.Collapsed)
                    {
                        // The next image is loaded only when the border is about to become
                        // visible, so each visible phase shows a new picture.
                        LoadNextWerbung();
                        borderWerbung.Visibility = Visibility.Visible;
                        showNextWerbung = tickTime + TimeSpan.FromSeconds(Properties.Settings.Default.ImageTimeSecondsComercial);
                    }
                    else
                    {
                        borderWerbung.Visibility = Visibility.Collapsed;
                        showNextWerbung = tickTime + TimeSpan.FromSeconds(Properties.Settings.Default.ImageIntervallSecondsComercial);
                    }
                }
            }
        }

        /// <summary>
        /// Collects .png files first, then .jpg files, from the absolute content path; a missing
        /// folder leaves the list empty. It is called only from the constructor, so files added
        /// later are not picked up.
        /// </summary>
        private void getWerbungImageList()
        {
            string path = Path.GetFullPath(ConfigurationParameter.DisplayContentPath);
            werbungImages.Clear();
            if (Directory.Exists(path))
            {
                werbungImages.AddRange(Directory.GetFiles(path, "*.png"));
                werbungImages.AddRange(Directory.GetFiles(path, "*.jpg"));
            }
        }

        /// <summary>
        /// Loads werbungImages[werbungIndex] into imgWerbung and then advances the index. A failed
        /// load is logged and the previous image stays in place.
        /// </summary>
        private void LoadNextWerbung()
        {
            if (werbungImages.Count > 0)
            {
                try
                {
                    BitmapImage bi = new BitmapImage();
                    bi.BeginInit();
                    // GetFullPath in getWerbungImageList makes each entry absolute, which
                    // UriKind.Absolute requires.
                    bi.UriSource = new Uri(werbungImages[werbungIndex], UriKind.Absolute);
                    bi.EndInit();
                    imgWerbung.Source = bi;
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("LoadNextWerbung Fehler: {0}", ex.Message);
                    if (ex.InnerException != null)
                    {
                        log.ErrorFormat("LoadNextWerbung Fehler InnerException: {0}", ex.InnerException.Message);
                    }
                }
                finally
                {
                    // Also after an unreadable image, so the rotation moves on to the next one.
                    werbungIndex++;
                    // Example with 3 images: the index runs 0, 1, 2 and then back to 0.
                    if (werbungIndex >= werbungImages.Count)
                    {
                        werbungIndex = 0;
                    }
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps the XAML height of the content row as it was at load time.
            abfahrtsListeHeight = ContentMainHeight.Height;      // store GridLength for later

            // Starts hidden; Image_ContextMenuOpening toggles it.
            menuDebug.Visibility = Visibility.Hidden;

            //  Always Start Maximized Overrides Size and Location with Maximized State
            this.WindowState = System.Windows.WindowState.Maximized;
            FullScreenRB.IsChecked = true;

            // The mouse cursor is hidden over the whole window.
            Application.Current.MainWindow.Cursor = Cursors.None;
            
            // Header and footer heights are setting strings parsed by GridLengthConverter, so
            // values such as "40" or "0.1*" are accepted.
            GridLengthConverter converter = new GridLengthConverter();
            (AbfahrtsmonitorControl.FindName("FooterHeight") as RowDefinition).Height = (GridLength)converter.ConvertFrom(Properties.Settings.Default.AbfahrtsmonitorFootLineSize);
            (AbfahrtsmonitorControl.FindName("HeaderHeight") as RowDefinition).Height = (GridLength)converter.ConvertFrom(Properties.Settings.Default.AbfahrtsmonitorHeadLineSize);

            // This row count is also the divisor in CalcSpecialInfoGridHeight.
            AbfahrtsmonitorControl.Zeilenanzahl = ConfigurationParameter.DisplayDeparturesCount;

            //Setzen der Größe
            this.Width = Properties.Settings.Default.WindowSize.Width;
            this.Height = Properties.Settings.Default.WindowSize.Height;
            // Enforces a minimum window size of 512 by 384.
            if (this.Height < 384) { this.Height = 384; }
            if (this.Width < 512) { this.Width = 512; }
           
            //Setzen der Position
            this.Left   = Properties.Settings.Default.WindowLocation.X;
            this.Top    = Properties.Settings.Default.WindowLocation.Y;
			
            
            //	Look for monitor change or wacked-out position, overrides any previous location
            if ((SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth < Properties.Settings.Default.WindowLocation.X+50))
            { // It's a little beyond right screen edge
                 this.Left = SystemParameters.VirtualScreenLeft;
            }
            if ((SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight < Properties.Settings.Default.WindowLocation.Y+50))
            { // It's a little below bottom screen edge
                 this.Top=SystemParameters.VirtualScreenTop;
            }
            if(!Properties.Settings.Default.ShowSteig)
            {
                // Hides the platform column by giving it zero width.
                this.AbfahrtsmonitorControl.SteigSpalteWidth = new GridLength(0);
            }

            // A view model may already exist from XAML or from a post processed before Loaded;
            // only a missing one is created.
            if (this.DataContext == null)
            {
                this.DataContext = new MainWindowViewModel();
            }
            (this.DataContext as MainWindowViewModel).AbfahrtsmonitorData.FallbackText = ConfigurationParameter.DisplayFallbackText3;
            // The board starts in level-3 fallback and stays there until valid data arrives. The
            // call sets FallbackText to null and then refills it with DisplayFallbackText3.
            SetDisplayFallback(3, null);

            updateTimer.Start();
        }

        /// <summary>
        /// The server and timer are stopped before the geometry is saved; position and size are
        /// truncated to whole pixels for the settings.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            StopHttp();
            updateTimer.Stop();
            
            //Speichern der letzten Position
            Properties.Settings.Default.WindowLocation = new System.Drawing.Point((int)this.Left, (int)this.Top);
            Properties.Settings.Default.WindowSize = new System.Drawing.Size((int)this.Width,(int)this.Height);
            Properties.Settings.Default.Save(); // Save current window position	
        }

        /// <summary>
        /// Each opening of the context menu flips the debug menu between hidden and visible.
        /// </summary>
        private void Image_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            //ein/ausblenden des Debug-Menüs
            if (menuDebug.Visibility == Visibility.Hidden)
            {
                menuDebug.Visibility = Visibility.Visible;
            }
            else
            {
                menuDebug.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Flips the radio button and then executes its command, so the command sees the new
        /// checked state.
        /// </summary>
        private void MainWindow1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // on double click toggle fullscreen mode
            FullScreenRB.IsChecked = !FullScreenRB.IsChecked;
            FullScreenRB.Command.Execute(null);
        }
        #endregion

        //***********************************************************
        #region "Methods"
        private void ShowSpecialInfo(bool showWindow)
        {

            
            if(showWindow)
            {
                if (!Properties.Settings.Default.SpecialInfoLayoutHeightCalc)
                {
                    specialInfoGrid.RowDefinitions[1].Height = this.CalcSpecialInfoGridHeight();
                }
                specialInfoGrid.Visibility = Visibility.Visible;
            }
            else
            {
                specialInfoGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reads port and address from the configuration and starts the server. If any step throws,
        /// the error is only logged and the window runs without incoming data, so it stays in
        /// fallback.
        /// </summary>
        private void InitHttp()
        {
            UInt16 httpPort = 55555;//Fake-Wert..hier kommt man nicht raus wenns nicht geklappt hat und wird erst im catch gebraucht
            IPAddress httpAddress = null;//Fake-wert wird im catch gebraucht für bessere Log-Message
            try
            {
                httpPort = (UInt16)ConfigurationParameter.DisplayServerPort;
                httpAddress = ConfigurationParameter.DisplayServerHost;
                httpServer = new HttpServer(httpPort, httpAddress);
                httpServer.ProcessPostData += new HttpServer.ProcessPostDataHandler(httpServer_ProcessPostData);

                httpServer.HttpServerStart();
            }
            catch (Exception ex)
            {
                // httpServer can be non-null but not running here if HttpServerStart threw;
                // SetDisplayFallback reports that through IsRunning.
                log.ErrorFormat("Configured binding address TCP-Server wrong. Port:{0}, IP:{1} Error: {2}", httpPort, httpAddress, ex.Message);
            }
        }

        private void StopHttp()
        {
            if (httpServer != null)
            {
                httpServer.HttpServerStop();
                httpServer.HttpServerClose();
            }
        }

        /// <summary>
        /// The event can be raised off the UI thread; the handler re-enters itself through
        /// Dispatcher.Invoke at Send priority, which blocks the calling thread until ProcessData
        /// has finished on the UI thread.
        /// </summary>
        private void httpServer_ProcessPostData(object sender, StringEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Send,
                    (Action)(() => httpServer_ProcessPostData(sender, e))
                );
                return;
            }
            ProcessData(e.Text);
        }

        /// <summary>
        /// Turns one posted message into a fresh view model and swaps it into the DataContext. Any
        /// exception, including a deserialization failure or missing Abfahrten or
        /// Sonderinformationen, switches to level-3 fallback and leaves lastDataUpdate untouched,
        /// so the timer also keeps the board in fallback.
        /// </summary>
        public void ProcessData(string data)
        {
            GridLengthConverter gridLengthConverter = new GridLengthConverter();
            
            try
            {
                MainWindowViewModel mainWindowViewModel = new MainWindowViewModel();

                if(mainWindowViewModel == null)
                {
                    throw new Exception("mainWindowViewModel==null)");
                }

                DisplayInhalt di = Serialization.Deserialize<DisplayInhalt>(data);
                if (di == null) { throw new Exception("displayInhalt==null)"); }
                if (di.Abfahrten == null) { throw new Exception("displayInhalt.Abfahrten==null)"); }
                if (di.Sonderinformationen == null) { throw new Exception("displayInhalt.Sonderinformationen==null)"); }

                if (di.Version != displayInhaltVersion)
                {
                    log.WarnFormat("Different DisplayInhalt versions: '{0}' <> '{1}'", di.Version, displayInhaltVersion);
                }

                mainWindowViewModel.Titel = di.Titel;

                // An empty level text falls back to the configured level-3 text.
                if (string.IsNullOrEmpty(di.DisplayLevelText))
                {
                    mainWindowViewModel.AbfahrtsmonitorData.FallbackText = ConfigurationParameter.DisplayFallbackText3;
                }
                else
                {
                    mainWindowViewModel.AbfahrtsmonitorData.FallbackText = di.DisplayLevelText;
                }

                if (di.ShowAbfahrtenSondertext)
                {
                    if (lastSpecialInfoString != di.AbfahrtenSondertext)
                    {
                        mainWindowViewModel.AbfahrtsmonitorData.SpecialInfoStr = di.AbfahrtenSondertext;
                    }
                    else
                    {
                        // The view model is new for every message, so the unchanged text is carried over.
                        mainWindowViewModel.AbfahrtsmonitorData.SpecialInfoStr = lastSpecialInfoString;
                    }
                }
                else
                {
                    mainWindowViewModel.AbfahrtsmonitorData.SpecialInfoStr = "";
                }
                // Remembered for the next message; it is an empty string whenever the special text
                // is switched off.
                lastSpecialInfoString = mainWindowViewModel.AbfahrtsmonitorData.SpecialInfoStr;
                // Scroll rate is fixed at 25 for every message.
                mainWindowViewModel.AbfahrtsmonitorData.ScrollRate = 25;
                
                // A hidden header or footer gets zero height; a shown one uses the same setting
                // strings as Window_Loaded.
                if (di.ShowAbfahrtenHeader)
                {
                    mainWindowViewModel.AbfahrtsmonitorData.HeaderHeightValue = (GridLength)gridLengthConverter.ConvertFrom(Properties.Settings.Default.AbfahrtsmonitorHeadLineSize);
                }
                else
                {
                    mainWindowViewModel.AbfahrtsmonitorData.HeaderHeightValue = new GridLength(0, GridUnitType.Pixel);
                }

                if (di.ShowAbfahrtenFooter)
                {
                    mainWindowViewModel.AbfahrtsmonitorData.FooterHeightValue = (GridLength)gridLengthConverter.ConvertFrom(Properties.Settings.Default.AbfahrtsmonitorFootLineSize);
                }
                else
                {
                    mainWindowViewModel.AbfahrtsmonitorData.FooterHeightValue = new GridLength(0, GridUnitType.Pixel);
                }

                ObservableCollection<AbfahrtsmonitorZeileViewModel> abfahrtsmonitorZeilen = new ObservableCollection<AbfahrtsmonitorZeileViewModel>();
                AbfahrtsmonitorZeileViewModel abfahrtsmonitorZeileVM;
                // Every departure becomes one row, in the order received; a bad vehicle type or
                // planned time affects only that field, not the whole message.
                foreach (DisplayInhalt.Abfahrt abfahrt in di.Abfahrten)
                {
                    abfahrtsmonitorZeileVM = new AbfahrtsmonitorZeileViewModel();
                    try
                    {
                        // Strips ".png" and parses case-insensitively, so "X.png" parses as X.
                        // Unknown or null types end up as Undefined.
                        abfahrt.Fahrzeugtyp = abfahrt.Fahrzeugtyp.Replace(".png" ,"");
                        abfahrtsmonitorZeileVM.VTyp = (Fahrzeugtyp)Enum.Parse(typeof(Fahrzeugtyp), abfahrt.Fahrzeugtyp, true);
                    }
                    catch(Exception ex)
                    {
                        log.ErrorFormat("Fahrzeugtyp Format error: {0}", ex.Message);
                        abfahrtsmonitorZeileVM.VTyp = Fahrzeugtyp.Undefined;
                    }
                    
                    if (Properties.Settings.Default.ShowSollzeit)
                    {
                        try
                        {
                            // Formatted as 24-hour time, for example 07:05.
                            abfahrtsmonitorZeileVM.SollZeit = abfahrt.AbfahrtszeitSoll.ToString("HH:mm");
                        }
                        catch(Exception ex)
                        {
                            log.ErrorFormat("Sollzeit Format error: {0}", ex.Message);
                        }
                        if (string.IsNullOrEmpty(abfahrtsmonitorZeileVM.SollZeit))
                        {
                            // A single space keeps the field non-empty when formatting failed or
                            // gave nothing; the empty string is used only when the column is
                            // switched off.
                            abfahrtsmonitorZeileVM.SollZeit = " ";
                        }
                    }
                    else
                    {
                        abfahrtsmonitorZeileVM.SollZeit = "";
                    }

                    abfahrtsmonitorZeileVM.IstZeit = abfahrt.AbfahrtszeitPrognose.ToString();


                    // A line text takes precedence over the line number.
                    if (string.IsNullOrEmpty(abfahrt.LinienText))
                    {
                        abfahrtsmonitorZeileVM.LinienNr = abfahrt.Liniennummer;
                    }
                    else
                    {
                        abfahrtsmonitorZeileVM.LinienNr = abfahrt.LinienText;
                    }
                    
                    abfahrtsmonitorZeileVM.Steig = abfahrt.Steig;
                    abfahrtsmonitorZeileVM.StopName = abfahrt.RichtungsText;
                    abfahrtsmonitorZeileVM.ViaName = abfahrt.ViaText;
                    abfahrtsmonitorZeileVM.AbfahrtIn = abfahrt.AbfahrtszeitText;

                    abfahrtsmonitorZeilen.Add(abfahrtsmonitorZeileVM);

                }
                mainWindowViewModel.AbfahrtsmonitorData.ZeilenListe = abfahrtsmonitorZeilen;

                // Special Infos einlesen
                //    <xs:appinfo>Sonderinformationstyp  Info=0, Warnung=1, Störung=2, Baustelle=3</xs:appinfo>
                mainWindowViewModel.SpecialInfos.MessageMinSeconds = Properties.Settings.Default.SpecialInfoMinSeconds;
                mainWindowViewModel.SpecialInfos.MessageMaxSeconds = Properties.Settings.Default.SpecialInfoMaxSeconds;
                mainWindowViewModel.SpecialInfos.CharsPerSecond = Properties.Settings.Default.SpecialInfoCharsPerSecond;
                SpecialInfoData.IconType iconType;
                foreach (DisplayInhalt.Sonderinformation info in di.Sonderinformationen)
                {
                    iconType = SpecialInfoData.IconType.INFO;
                    // Only Information, Error and Warning are mapped explicitly; every other type
                    // shows the INFO icon.
                    switch(info.Informationstyp)
                    {
                        case DisplayInhalt.Sonderinformationstyp.Information: { iconType = SpecialInfoData.IconType.INFO; break; }
                        case DisplayInhalt.Sonderinformationstyp.Error: { iconType = SpecialInfoData.IconType.ERROR; break; }
                        case DisplayInhalt.Sonderinformationstyp.Warning: { iconType = SpecialInfoData.IconType.WARNING; break; }
                        default: { iconType = SpecialInfoData.IconType.INFO; break; }
                    }
                    mainWindowViewModel.SpecialInfos.SpecialInfos.Add(new SpecialInfoData(info.Titel, info.Text, iconType));
                }
                // The special info grid is shown only when the message contains at least one
                // entry.
                ShowSpecialInfo(mainWindowViewModel.SpecialInfos.SpecialInfos.Count > 0);

                // Replacing the DataContext rebinds the whole window to the new message at once.
                this.DataContext = mainWindowViewModel;

                // A non-zero level is applied after the new view model is set, so fallback clears
                // the rows and special infos that were just filled. lastDataUpdate is still
                // refreshed afterwards, so the timer does not add its own level-3 fallback.
                if (di.DisplayLevel != 0)
                {
                    SetDisplayFallback(di.DisplayLevel, di.DisplayLevelText);
                }

                lastDataUpdate = DateTime.Now;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ProcessData Error: '{0}'", ex.Message);
                SetDisplayFallback(3, null);
            }
        }

        /// <summary>
        /// Puts the board into a fallback state. Levels 1 and 2 use their configured text when
        /// fbtext is empty; level 0 keeps fbtext as given; any other level uses the level-3 text
        /// and logs whether the HTTP server is running. Every level then clears the rows, zeroes
        /// the header and footer, empties the special infos and hides their grid.
        /// </summary>
        private void SetDisplayFallback(int level, string fbtext)
        {
            log.WarnFormat("Setting DisplayFallback: {0},{1}", level, fbtext);
            try
            {
                //Datakontext/ViewModel überprüfen ob vorhanden
                if (this.DataContext == null)
                {
                    this.DataContext = new MainWindowViewModel();
                }
                MainWindowViewModel viewModel = this.DataContext as MainWindowViewModel;
                if (viewModel == null)
                {
                    throw new Exception("Could't get or create Datakontext.");
                }
                // The passed text, possibly null, replaces the current one; the switch below fills
                // it in only when it ends up empty.
                viewModel.AbfahrtsmonitorData.FallbackText = fbtext;

                if (viewModel.AbfahrtsmonitorData == null)
                {
                    viewModel.AbfahrtsmonitorData = new AbfahrtsmonitorViewModel();
                }

                switch (level)
                {
                    case 1:
                        {
                            if (string.IsNullOrEmpty(viewModel.AbfahrtsmonitorData.FallbackText))
                            {
                                viewModel.AbfahrtsmonitorData.FallbackText = ConfigurationParameter.DisplayFallbackText1;
                            }
                            break;
                        }
                    case 2:
                        {
                            if (string.IsNullOrEmpty(viewModel.AbfahrtsmonitorData.FallbackText))
                            {
                                viewModel.AbfahrtsmonitorData.FallbackText = ConfigurationParameter.DisplayFallbackText2;
                            }
                            break;
                        }
                    default:
                        {
                            if (string.IsNullOrEmpty(viewModel.AbfahrtsmonitorData.FallbackText))
                            {
                                viewModel.AbfahrtsmonitorData.FallbackText = ConfigurationParameter.DisplayFallbackText3;
                            }
                            // Only this default branch checks the server, so a timeout or
                            // processing error also reports a dead server.
                            if (httpServer != null)
                            {
                                if (!httpServer.IsRunning)
                                {
                                    log.ErrorFormat("Http-Server is not running. {0}", httpServer.LastErrorText);
                                }
                            }
                            else
                            {
                                log.Error("Http-Server is not running. httpServer == null");
                            }
                            break;
                        }
                    // Level 0 sets no default text but still falls through to the reset below.
                    case 0:
                        {
                            break;
                        }
                }

                // Den Abfahrtenmonitor im Fallback zurücksetzen.
                viewModel.AbfahrtsmonitorData.ZeilenListe = null;
                viewModel.AbfahrtsmonitorData.HeaderHeightValue = new GridLength(0, GridUnitType.Pixel);
                viewModel.AbfahrtsmonitorData.FooterHeightValue = new GridLength(0, GridUnitType.Pixel);

                // The collection is created if missing and then cleared, so the special info list
                // is always empty after fallback.
                if (viewModel.SpecialInfos.SpecialInfos == null)
                {
                    viewModel.SpecialInfos.SpecialInfos = new ObservableCollection<SpecialInfoData>();
                }
                viewModel.SpecialInfos.SpecialInfos.Clear();

                ShowSpecialInfo(false);
            }
            catch(Exception ex)
            {
                log.ErrorFormat("SetDisplayFallback error: {0}", ex.Message);
            }
        }
        #endregion
	}
}
