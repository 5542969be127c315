/*
 * Holds one line of the departure board: vehicle type, line number, two times, the time until
 * departure, stop position, stop name and via name. Each setter stores a value only when it
 * differs from the current one and then raises PropertyChanged with the property's name through
 * Notify. Rows are built either empty and filled through the setters, or in one step through the
 * eight-argument constructor.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using log4net;
using syroto.Garlador.Common;

namespace syroto.Garlador.Display.UserControls.Abfahrtsmonitor
{
    public class AbfahrtsmonitorZeileViewModel : INotifyPropertyChanged
    {
        #region PropertyChanged

        /// <summary>
        /// Compared with the != operator of Fahrzeugtyp, so whether assigning an equal value raises
        /// a change depends on how that type defines equality.
        /// </summary>
        private Fahrzeugtyp _VTyp;
        public Fahrzeugtyp VTyp
        {
            get
            {
                return _VTyp;
            }
            set
            {
                if (value != _VTyp)
                {
                    _VTyp = value;
                    Notify("VTyp");
                }
            }
        }

        private string linienNr;
        public string LinienNr
        {
            get
            {
                return linienNr;
            }
            set
            {
                if (value != linienNr)
                {
                    linienNr = value;
                    Notify("LinienNr");
                }
            }
        }

        /// <summary>
        /// SollZeit, IstZeit and AbfahrtIn are kept as plain strings; the class does no parsing or
        /// time arithmetic and passes on whatever text it is given.
        /// </summary>
        private string sollZeit;
        public string SollZeit
        {
            get
            {
                return sollZeit;
            }
            set
            {
                if (value != sollZeit)
                {
                    sollZeit = value;
                    Notify("SollZeit");
                }
            }
        }

        private string istZeit;
        public string IstZeit
        {
            get
            {
                return istZeit;
            }
            set
            {
                if (value != istZeit)
                {
                    istZeit = value;
                    Notify("IstZeit");
                }
            }
        }

        private string abfahrtIn;
        public string AbfahrtIn
        {
            get
            {
                return abfahrtIn;
            }
            set
            {
                if (value != abfahrtIn)
                {
                    abfahrtIn = value;
                    Notify("AbfahrtIn");
                }
            }
        }

        private string steig;
        public string Steig
        {
            get
            {
                return steig;
            }
            set
            {
                if (value != steig)
                {
                    steig = value;
                    Notify("Steig");
                }
            }
        }

        private string stopName;
        public string StopName
        {
            get
            {
                return stopName;
            }
            set
            {
                if (value != stopName)
                {
                    stopName = value;
                    Notify("StopName");
                }
            }
        }
        
        private string viaName;
        public string ViaName
        {
            get
            {
                return viaName;
            }
            set
            {
                if (value != viaName)
                {
                    viaName = value;
                    Notify("ViaName");
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks for subscribers first, so on a row that no view is bound to yet the call does
        /// nothing; property names are passed as literals and must match the property exactly or
        /// the view stays stale.
        /// </summary>
        protected void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Leaves every string null and VTyp at its type's default until the setters fill them in.
        /// </summary>
        public AbfahrtsmonitorZeileViewModel()
        {
        }

        /// <summary>
        /// Assigns the arguments through the setters in parameter order; while the object is still
        /// under construction no handler is attached, so none of these assignments raises an event.
        /// A null argument is stored as null, since no value is checked.
        /// </summary>
        public AbfahrtsmonitorZeileViewModel(Fahrzeugtyp vehikeltyp, string liniennr, string sollzeit, string istzeit, string abfahrtin, string steig, string stopname, string vianame)
        {
            VTyp = vehikeltyp;
            LinienNr = liniennr;
            SollZeit = sollzeit;
            IstZeit = istzeit;
            AbfahrtIn = abfahrtin;
            Steig = steig;
            StopName = stopname;
            ViaName = vianame;
        }
    }
}
