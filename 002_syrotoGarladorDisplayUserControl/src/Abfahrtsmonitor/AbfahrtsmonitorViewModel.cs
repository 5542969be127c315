/*
 * Holds the bindable state of a departure board display: header captions, a fallback text, the
 * list of row view models, a footer timestamp, an info string, a scroll rate and the heights of
 * the header and footer grid rows. Every setter stores a new value only when it differs from the
 * current one and then calls Notify with the property's name, so bound views refresh once per real
 * change. The constructor fills in defaults through these same setters before any handler can be
 * attached, so those first assignments raise no events.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using log4net;
using syroto.Garlador.Common;
using System.Collections.ObjectModel;

namespace syroto.Garlador.Display.UserControls.Abfahrtsmonitor
{
    public class AbfahrtsmonitorViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns an image; the setter
        /// compares images by reference, so assigning the same instance again raises nothing.
        /// </summary>
        private BitmapImage logo;
        public BitmapImage Logo
        {
            get
            {
                return logo;
            }
            set
            {
                if (value != logo)
                {
                    logo = value;
                    Notify("Logo");
                }
            }
        }

        private string headerLinie;
        public string HeaderLinie
        {
            get
            {
                return headerLinie;
            }
            set
            {
                // String != compares text, not references, so assigning an equal string, such as
                // "Linie" a second time, leaves the field as is and raises no event.
                if (value != headerLinie)
                {
                    headerLinie = value;
                    Notify("HeaderLinie");
                }
            }
        }

        private string headerZiel;
        public string HeaderZiel
        {
            get
            {
                return headerZiel;
            }
            set
            {
                if (value != headerZiel)
                {
                    headerZiel = value;
                    Notify("HeaderZiel");
                }
            }
        }

        private string headerAbfahrtIn;
        public string HeaderAbfahrtIn
        {
            get
            {
                return headerAbfahrtIn;
            }
            set
            {
                if (value != headerAbfahrtIn)
                {
                    headerAbfahrtIn = value;
                    Notify("HeaderAbfahrtIn");
                }
            }
        }

        private string headerSteig;
        public string HeaderSteig
        {
            get
            {
                return headerSteig;
            }
            set
            {
                if (value != headerSteig)
                {
                    headerSteig = value;
                    Notify("HeaderSteig");
                }
            }
        }

        private string fallbackText;
        public string FallbackText
        {
            get
            {
                return fallbackText;
            }
            set
            {
                if (value != fallbackText)
                {
                    fallbackText = value;
                    Notify("FallbackText");
                }
            }
        }

        /// <summary>
        /// Replacing the collection raises ZeilenListe so bindings switch to the new list; adding
        /// or removing rows in the existing list raises no PropertyChanged here, only the
        /// collection's own change notifications.
        /// </summary>
        private ObservableCollection<AbfahrtsmonitorZeileViewModel> zeilenListe;
        public ObservableCollection<AbfahrtsmonitorZeileViewModel> ZeilenListe
        {
            get
            {
                return zeilenListe;
            }
            set
            {
                if (value != zeilenListe)
                {
                    zeilenListe = value;
                    Notify("ZeilenListe");
                }
            }
        }

        /// <summary>
        /// Set once to the current time by the constructor; nothing in this class updates it later,
        /// so a running clock must come from code outside that assigns it.
        /// </summary>
        DateTime dateTimeFooter;
        public DateTime DateTimeFooter
        {
            get
            {
                return this.dateTimeFooter;
            }
            set
            {
                if (value != dateTimeFooter)
                {
                    this.dateTimeFooter = value;
                    Notify("DateTimeFooter");
                }
            }
        }

        private string specialInfoStr;
        public string SpecialInfoStr
        {
            get
            {
                return specialInfoStr;
            }
            set
            {
                if (value != specialInfoStr)
                {
                    specialInfoStr = value;
                    Notify("SpecialInfoStr");
                }
            }
        }

        /// <summary>
        /// Defaults to 3 from the constructor; the class only stores and announces the value and
        /// places no limits on it.
        /// </summary>
        private int scrollRate;
        public int ScrollRate
        {
            get
            {
                return scrollRate;
            }
            set
            {
                if (value != scrollRate)
                {
                    scrollRate = value;
                    Notify("ScrollRate");
                }
            }
        }

        private System.Windows.GridLength headerHeightValue;
        public System.Windows.GridLength HeaderHeightValue
        {
            get
            {
                return headerHeightValue;
            }
            set
            {
                // GridLength equality compares both the number and the unit type, so 1 star and 1
                // pixel count as different and raise a change.
                if (value != headerHeightValue)
                {
                    headerHeightValue = value;
                    Notify("HeaderHeightValue");
                }
            }
        }
        private System.Windows.GridLength footerHeightValue;
        public System.Windows.GridLength FooterHeightValue
        {
            get
            {
                return footerHeightValue;
            }
            set
            {
                if (value != footerHeightValue)
                {
                    footerHeightValue = value;
                    Notify("FooterHeightValue");
                }
            }
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The string passed must match the property name exactly, since bindings look up the
        /// property by that name; a misspelt name leaves the bound view stale without any error.
        /// With no subscribers PropertyChanged is null and the call does nothing.
        /// </summary>
        protected void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        public AbfahrtsmonitorViewModel()
        {
            HeaderLinie = "Linie";
            HeaderZiel = "Ziel";
            HeaderAbfahrtIn = "Abfahrt in";
            HeaderSteig = "Steig";
            FallbackText = "Keine Abfahrtszeiten vorhanden";
            ZeilenListe = new ObservableCollection<AbfahrtsmonitorZeileViewModel>();
            DateTimeFooter = DateTime.Now;
            SpecialInfoStr = "";
            ScrollRate = 3;
            // Both rows get a weight of 1 star, so in a grid that sizes them by star they split
            // the space left to them 1:1; setting one to 2 star would give it two thirds of that
            // space.
            HeaderHeightValue = new GridLength(1, GridUnitType.Star);
            FooterHeightValue = new GridLength(1, GridUnitType.Star);
        }
            

    }
}
