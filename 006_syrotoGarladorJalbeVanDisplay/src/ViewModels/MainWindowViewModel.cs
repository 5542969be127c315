/*
 * Serves as the data context of the main display window, exposing a title, a departure monitor
 * view model and a special-info view model, plus commands that a UI can bind to. The data commands
 * add one random departure row and one random special-info entry per call, or replace both view
 * models with fresh empty ones. The window commands act directly on
 * Application.Current.MainWindow: they set fixed sizes, toggle a maximized, topmost, cursorless
 * mode, or shut the application down.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using syroto.Garlador.Common;
using syroto.Garlador.Display.UserControls.Abfahrtsmonitor;
using syroto.Garlador.Display.UserControls.Sonderinformation;
using syroto.Garlador.JalbeVan.Display.Helpers;

namespace syroto.Garlador.JalbeVan.Display.ViewModels
{
    public class MainWindowViewModel : BaseViewModel
    {
        private string titel;

        private AbfahrtsmonitorViewModel abfahrtsmonitorData;

        private SpecialInfoViewModel specialInfos;

        public string Titel
        {
            get
            {
                return titel;
            }

            set
            {
                // Assigning an equal string raises no notification, so rebinding the same title
                // does not trigger UI updates.
                if (titel != value)
                {
                    titel = value;
                    RaisePropertyChanged(() => Titel);
                }
            }
        }

        public AbfahrtsmonitorViewModel AbfahrtsmonitorData
        {
            get
            {
                return abfahrtsmonitorData;
            }

            set
            {
                // This is a reference comparison, so only a different instance raises
                // PropertyChanged and makes bound controls switch to the new monitor data.
                if (abfahrtsmonitorData != value)
                {
                    abfahrtsmonitorData = value;
                    RaisePropertyChanged(() => AbfahrtsmonitorData);
                }
            }
        }

        public SpecialInfoViewModel SpecialInfos
        {
            get
            {
                return specialInfos;
            }

            set
            {
                if (specialInfos != value)
                {
                    specialInfos = value;
                    RaisePropertyChanged(() => SpecialInfos);
                }
            }
        }

        /// <summary>
        /// Each read of a command property builds a new DelegateCommand around the handler method,
        /// so the commands hold no state of their own.
        /// </summary>
        public ICommand RandomDataCommand
        {
            get
            {
                return new DelegateCommand(OnRandomData);
            }
        }

        public ICommand ClearDataCommand
        {
            get
            {
                return new DelegateCommand(OnClearData);
            }
        }

        public ICommand ExitApplicationCommand
        {
            get
            {
                return new DelegateCommand(OnExitApplication);
            }
        }

        /// <summary>
        /// The eight size commands each set one fixed width/height pair in device-independent
        /// units; sizes 7 and 8 are portrait (height greater than width).
        /// </summary>
        public ICommand SetSize1Command
        {
            get
            {
                return new DelegateCommand(OnSetSize1);
            }
        }

        public ICommand SetSize2Command
        {
            get
            {
                return new DelegateCommand(OnSetSize2);
            }
        }

        public ICommand SetSize3Command
        {
            get
            {
                return new DelegateCommand(OnSetSize3);
            }
        }

        public ICommand SetSize4Command
        {
            get
            {
                return new DelegateCommand(OnSetSize4);
            }
        }

        public ICommand SetSize5Command
        {
            get
            {
                return new DelegateCommand(OnSetSize5);
            }
        }

        public ICommand SetSize6Command
        {
            get
            {
                return new DelegateCommand(OnSetSize6);
            }
        }

        public ICommand SetSize7Command
        {
            get
            {
                return new DelegateCommand(OnSetSize7);
            }
        }

        public ICommand SetSize8Command
        {
            get
            {
                return new DelegateCommand(OnSetSize8);
            }
        }

        public ICommand FullScreenCommand
        {
            get
            {
                return new DelegateCommand(OnFullScreen);
            }
        }

        public MainWindowViewModel()
        {
            // The backing field starts as null, so assigning an empty string here still counts as
            // a change and raises PropertyChanged once.
            Titel = "";
            AbfahrtsmonitorData = new AbfahrtsmonitorViewModel();
            SpecialInfos = new SpecialInfoViewModel();
        }

        /// <summary>
        /// Each call appends exactly one departure row and one special-info entry, so repeated
        /// calls accumulate data. The null checks recreate any view model or list that was set to
        /// null through the public setters before adding.
        /// </summary>
        private void OnRandomData()
        {
            if (AbfahrtsmonitorData == null)
            {
                AbfahrtsmonitorData = new AbfahrtsmonitorViewModel();
            }

            if (AbfahrtsmonitorData.ZeilenListe == null)
            {
                AbfahrtsmonitorData.ZeilenListe = new ObservableCollection<AbfahrtsmonitorZeileViewModel>();
            }

            // The row's vehicle type is picked by index into this array, so the enum must hold at
            // least as many values as the highest index RandomInt(1, 5) can return.
            Fahrzeugtyp[] fahrzeugtypen = (Fahrzeugtyp[])typeof(Fahrzeugtyp).GetEnumValues();

            // Both times parse a time-only string, which DateTime.Parse places on the current
            // date. Only the HH:mm part is kept, so the date never shows. The delay column is
            // empty on about half the calls.
            AbfahrtsmonitorData.ZeilenListe.Add(new AbfahrtsmonitorZeileViewModel(
                fahrzeugtypen[RandomHelper.RandomInt(1, 5)],
                RandomHelper.RandomInt(11, 144).ToString(),
                RandomHelper.RandomDate(DateTime.Parse("00:00"), DateTime.Parse("23:59")).ToString("HH:mm"),
                RandomHelper.RandomDate(DateTime.Parse("00:00"), DateTime.Parse("23:59")).ToString("HH:mm"),
                RandomHelper.RandomBool() ? "" : $"{RandomHelper.RandomInt(1, 10)} Min",
                $"Steig {RandomHelper.RandomInt(0, 14)}",
                RandomHelper.RandomString(RandomHelper.RandomInt(5, 30), true),
                RandomHelper.RandomString(RandomHelper.RandomInt(5, 30), true)));

            if (SpecialInfos == null)
            {
                SpecialInfos = new SpecialInfoViewModel();
            }

            if (SpecialInfos.SpecialInfos == null)
            {
                SpecialInfos.SpecialInfos = new ObservableCollection<SpecialInfoData>();
            }

            // The title string has 16 characters and the text has 80.
            SpecialInfos.SpecialInfos.Add(new SpecialInfoData(RandomHelper.RandomString(16, false), RandomHelper.RandomString(80, false)));
        }

        /// <summary>
        /// Replaces both view models rather than emptying their lists, so the setters raise
        /// PropertyChanged and bindings pick up the new empty instances.
        /// </summary>
        private void OnClearData()
        {
            AbfahrtsmonitorData = new AbfahrtsmonitorViewModel();
            SpecialInfos = new SpecialInfoViewModel();
        }

        private void OnExitApplication()
        {
            // Ends the application through the WPF Application object rather than closing only the
            // window.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 950 x 540 keeps a 16:9 ratio, as do sizes 2 and 3.
        /// </summary>
        private void OnSetSize1()
        {
            Application.Current.MainWindow.Width = 950;
            Application.Current.MainWindow.Height = 540;
        }

        private void OnSetSize2()
        {
            Application.Current.MainWindow.Width = 1280;
            Application.Current.MainWindow.Height = 720;
        }

        private void OnSetSize3()
        {
            Application.Current.MainWindow.Width = 1920;
            Application.Current.MainWindow.Height = 1080;
        }

        private void OnSetSize4()
        {
            Application.Current.MainWindow.Width = 512;
            Application.Current.MainWindow.Height = 384;
        }

        private void OnSetSize5()
        {
            Application.Current.MainWindow.Width = 800;
            Application.Current.MainWindow.Height = 600;
        }

        private void OnSetSize6()
        {
            Application.Current.MainWindow.Width = 1024;
            Application.Current.MainWindow.Height = 768;
        }

        /// <summary>
        /// The portrait sizes swap the landscape pairs, for example 1080 x 1920 is 1920 x 1080
        /// turned on its side.
        /// </summary>
        private void OnSetSize7()
        {
            Application.Current.MainWindow.Width = 540;
            Application.Current.MainWindow.Height = 960;
        }

        private void OnSetSize8()
        {
            Application.Current.MainWindow.Width = 1080;
            Application.Current.MainWindow.Height = 1920;
        }

        private void OnFullScreen()
        {
            // Only the Normal state enters full-screen mode; a Maximized or Minimized window takes
            // the else branch and is restored to Normal.
            if (Application.Current.MainWindow.WindowState == WindowState.Normal)
            {
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
                Application.Current.MainWindow.Topmost = true;
                // Hiding the cursor while topmost and maximized leaves the display free of the
                // mouse pointer until the mode is toggled back.
                Application.Current.MainWindow.Cursor = Cursors.None;
            }
            else
            {
                Application.Current.MainWindow.WindowState = WindowState.Normal;
                Application.Current.MainWindow.Topmost = false;
                Application.Current.MainWindow.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Forwards to the same toggle, so a double click and FullScreenCommand switch the window
        /// between the same two states.
        /// </summary>
        private void OnDoubleClick()
        {
            OnFullScreen();
        }
    }
}
