/*
 * Holds one departure in the shared IAbfahrtsdaten shape as plain settable properties. The static
 * ToFahrzeugtyp turns the webservice's Betriebszweig text into the shared Fahrzeugtyp.
 */
using System;
using System.Xml.Serialization;
using syroto.Garlador.Common.Interfaces;
using syroto.Garlador.Common;
using PWWebservice = syroto.Garlador.JalbeVan.DataServer.PulsWebservice;

namespace syroto.Garlador.JalbeVan.DataServer
{
    public class AbfahrtsdatenPuls : IAbfahrtsdaten
    {
        public string FahrtID { get; set; }

        public Fahrzeugtyp Fahrzeugtyp { get; set; }

        public string Liniennummer { get; set; }

        public string Linientext { get; set; }

        public string RichtungsText { get; set; }

        public string ViaText { get; set; }

        public string Steig { get; set; }

        public DateTime AbfahrtszeitSoll { get; set; }

        public DateTime AbfahrtszeitPrognose { get; set; }

        public bool Prognose { get; set; }

        /// <summary>
        /// Maps an operator branch name or number to the shared vehicle type; Tram stays Tram.
        /// </summary>
        public static Fahrzeugtyp ToFahrzeugtyp(String s)
        {
            Fahrzeugtyp ft = Fahrzeugtyp.Undefined;
            // Any parse failure leaves ft as Undefined, so callers always get a value and never an
            // exception.
            try
            {
                // Enum.Parse accepts a member name or its number, case-sensitively: "UBahn" and
                // "3" both give UBahn, while "ubahn" or null throws and leaves ft as Undefined.
                PWWebservice.Betriebszweig bz = (PWWebservice.Betriebszweig)Enum.Parse(typeof(PWWebservice.Betriebszweig), s);
                switch (bz)
                {
                    case PWWebservice.Betriebszweig.Bus:
                        ft = Fahrzeugtyp.Bus;
                        break;
                    case PWWebservice.Betriebszweig.Tram:
                        ft = Fahrzeugtyp.Tram;
                        break;
                    case PWWebservice.Betriebszweig.UBahn:
                        ft = Fahrzeugtyp.UBahn;
                        break;
                    // Undefiniert ends up here. So does any number with no named member, such as
                    // "9": Enum.Parse still accepts it, and it becomes Undefined.
                    default:
                        ft = Fahrzeugtyp.Undefined;
                        break;
                }
            }
            catch { }

            return ft;
        }
    }
}
