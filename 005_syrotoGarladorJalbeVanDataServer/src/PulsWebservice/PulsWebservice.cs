/*
 * XmlSerializer mapping types for a departures response. AbfahrtenAPIResponse is the root and
 * holds Metadata, the stop names and ids, a list of Abfahrt entries and free-text
 * Sonderinformationen. The Betriebszweig enum is what AbfahrtsdatenPuls.ToFahrzeugtyp parses
 * against.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace syroto.Garlador.JalbeVan.DataServer.PulsWebservice
{
    #region XML Response Mapping Classes
    [XmlRoot("Metadata")]
    public class Metadata
    {
        public string Version { get; set; }
        public string Timestamp { get; set; }
    }

    [XmlRoot("Abfahrt")]
    public class Abfahrt
    {
        public string Linienname { get; set; }
        public string Haltepunkt { get; set; }
        public string Richtung { get; set; }
        public string Richtungstext { get; set; }

        [XmlElement("AbfahrtszeitSoll", typeof(DateTime))]
        public DateTime AbfahrtszeitSoll { get; set; }

        /// <summary>
        /// XmlSerializer pairs a property named XSpecified with X. On deserialization it is set
        /// true only when the element was present. When it is false, AbfahrtszeitSoll keeps
        /// default(DateTime).
        /// </summary>
        [XmlIgnore()]
        public bool AbfahrtszeitSollSpecified { get; set; }

        /// <summary>
        /// The XML element is named AbfahrtszeitIst but is read into AbfahrtszeitPrognose, so the
        /// element name and the property name must not be confused.
        /// </summary>
        [XmlElement("AbfahrtszeitIst", typeof(DateTime))]
        public DateTime AbfahrtszeitPrognose { get; set; }

        [XmlIgnore()]
        public bool AbfahrtszeitPrognoseSpecified { get; set; }
        public string Produkt { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public int Fahrtnummer { get; set; }
        public int Fahrtartnummer { get; set; }
        public bool Prognose { get; set; }
    }

    /// <summary>
    /// Deserialization expects the root element AbfahrtenResponse in this namespace.
    /// </summary>
    [XmlRoot("AbfahrtenResponse", Namespace = "TELBEVO.PULS.WEB-API", IsNullable = false)]
    public class AbfahrtenAPIResponse
    {
        public Metadata Metadata { get; set; }
        public string Haltestellenname { get; set; }
        public string TELBEVOKennung { get; set; }
        public int VGNKennung { get; set; }

        /// <summary>
        /// Expects an Abfahrten wrapper element with one Abfahrt child per departure.
        /// </summary>
        [XmlArrayItem("Abfahrt")]
        [XmlArray("Abfahrten")]
        public List<Abfahrt> Abfahrten { get; set; }

        /// <summary>
        /// Each Text child inside Sonderinformationen becomes one string.
        /// </summary>
        [XmlArrayItem("Text")]
        [XmlArray("Sonderinformationen")]
        public List<string> Sonderinformationen { get; set; }
    }

    /// <summary>
    /// Renaming or renumbering these members changes which strings ToFahrzeugtyp parses
    /// successfully, because it matches both names and numbers.
    /// </summary>
    public enum Betriebszweig : byte
    {
        Undefiniert = 0,

        Bus = 1,

        Tram = 2,

        UBahn = 3,
    }
    #endregion
}
