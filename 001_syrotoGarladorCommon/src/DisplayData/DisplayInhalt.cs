/*
 * Holds one display's content in a shape XmlSerializer can write and read. The root carries a
 * version attribute and title and level values, a list of Abfahrt entries with flags for their
 * header, footer and special text, and a list of Sonderinformation messages, each with a
 * byte-backed type.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.Xml.Serialization;

namespace syroto.Garlador.Common.DisplayData
{
    public class DisplayInhalt
    {
        #region Properties

        /// <summary>
        /// Serialized as an attribute of the root element; new objects start at "1.1", and reading
        /// XML that carries the attribute overwrites it.
        /// </summary>
        [XmlAttribute("Version")]
        public string Version = "1.1";

        public string Titel { get; set; }
        
        public byte DisplayLevel { get; set; }

        /// <summary>
        /// XmlSerializer's Specified pattern: when false, DisplayLevel is omitted on writing; on
        /// reading, the flag is set when the element is present.
        /// </summary>
        [XmlIgnore]
        public bool DisplayLevelSpecified { get; set; }
        
        public string DisplayLevelText { get; set; }

        public List<Abfahrt> Abfahrten;
        
        public string AbfahrtenSondertext { get; set; }
        
        public bool ShowAbfahrtenSondertext { get; set; }

        public bool ShowAbfahrtenHeader { get; set; }
        
        public bool ShowAbfahrtenFooter { get; set; }
        
        public List<Sonderinformation> Sonderinformationen; 

        /// <summary>
        /// Static, so XmlSerializer does not write it.
        /// </summary>
        public static readonly string NoBreakSpace = "\u00A0";

        #endregion
        
        public DisplayInhalt()
        {
            // The lists exist from construction, so callers can add entries without null checks.
            Abfahrten = new List<Abfahrt>();
            Sonderinformationen = new List<Sonderinformation>();
        }

        /// <summary>
        /// Only names the element when an Abfahrt is serialized on its own.
        /// </summary>
        [XmlRoot("Abfahrt")]
        public class Abfahrt
        {
            public Int32 AbfahrtID { get; set; }

            public string Fahrzeugtyp { get; set; }

            public string Liniennummer { get; set; }
            
            public string LinienText { get; set; }
        
            public string RichtungsText { get; set; }
            
            public string ViaText { get; set; }
            
            public string Steig { get; set; }
            
            public DateTime AbfahrtszeitSoll { get; set; }
            
            public DateTime AbfahrtszeitPrognose { get; set; }
            
            public string AbfahrtszeitText { get; set; }
        }

        public class Sonderinformation
        {
            public string Titel { get; set; }
            public string Text { get; set; }

            public Sonderinformationstyp Informationstyp { get; set; }

            /// <summary>
            /// The serializer calls this constructor first, so these defaults remain wherever the
            /// XML omits an element.
            /// </summary>
            public Sonderinformation()
            {
                this.Titel = "Sonderinformation";
                this.Text = "";
                this.Informationstyp = Sonderinformationstyp.Undefined;
            } 
        }

        public enum Sonderinformationstyp : byte
        {
            Undefined = 0,
            Error = 1,
            Warning = 2,
            Information = 3,
        }
    }
}
