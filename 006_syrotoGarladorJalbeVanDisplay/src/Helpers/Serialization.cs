/*
 * Turns objects into indented XML strings with XmlSerializer, and turns XML strings back into
 * objects. Both are extension methods: one on any value, one on string. Failures are not thrown.
 * They are logged, stored in the shared LastError, and signalled by an empty string or default(T).
 * StringWriterWithEncoding lets the serializer write into a string while reporting UTF-8, so the
 * XML declaration names that encoding.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace syroto.Garlador.JalbeVan.Display.Helpers
{
    public static class Serialization
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //Fehlertext bei fehlgeschlagener Serialisation
        public static string LastError;

        /// <summary>
        /// Serialisierung der Objekte
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string Serialize<T>(this T obj)
        {
            // Every failure in this block is caught below, including a type T that XmlSerializer
            // cannot handle.
            try
            {
                //serialize object
                XmlSerializer mySerializer = new XmlSerializer(typeof(T));
                //create an writer
                StringWriterWithEncoding myWriter = new StringWriterWithEncoding(Encoding.UTF8);
                //create the xml-tag and the file
                XmlTextWriter xmlWriter = new XmlTextWriter(myWriter);
                //formatting
                xmlWriter.Formatting = Formatting.Indented;
                // The XML declaration takes its encoding name from myWriter.Encoding, which is why
                // the writer overrides Encoding; a plain StringWriter would report UTF-16.
                mySerializer.Serialize(xmlWriter, obj);

                // LastError is static and shared by all calls, so it only describes the most
                // recent Serialize or Deserialize call.
                LastError = "";
                //zurückgeben
                return myWriter.ToString();
            }
            catch (Exception ex)
            {
                //errortext
                LastError = String.Format("Serialisation Error: '{0}' InnerException:'{1}'", ex.Message, ex.InnerException != null ? ex.InnerException.Message : "");
                log.ErrorFormat(LastError);
                // An empty string, not null, marks failure; the reason can be read from LastError.
                return string.Empty;
            }
        }
        /// <summary>
        /// Deserialisierung der Objekte
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="serialized"></param>
        /// <returns></returns>
        public static T Deserialize<T>(this string serialized)
        {
            // Malformed XML, a root element that does not match T, or a null input all end in the
            // catch below.
            try
            {
                //create a deserializer
                System.Xml.Serialization.XmlSerializer mySerializer = new XmlSerializer(typeof(T));
                //create a reader
                System.IO.StringReader myReader = new StringReader(serialized);
                //and deserialize the data
                T obj = (T)mySerializer.Deserialize(myReader);
 
                LastError = "";
                //return 
                return obj;
            }
            catch (Exception ex)
            {
                //errortext
                LastError = String.Format("Serialisation Error: '{0}' InnerException:'{1}'", ex.Message, ex.InnerException != null ? ex.InnerException.Message : "");
                log.ErrorFormat(LastError);
                // default(T) is null for reference types and zero-like for value types, so a
                // failed value-type result cannot be told from a real one without checking
                // LastError.
                return default(T);
            }
        }
    }
    /// <summary>
    /// StringWriter whose reported Encoding can be chosen at construction; the text itself is still
    /// kept as a .NET string.
    /// </summary>
    public class StringWriterWithEncoding : StringWriter
    {
        private Encoding _encoding;
        public StringWriterWithEncoding()
            : base() { }

        public StringWriterWithEncoding(IFormatProvider formatProvider): base(formatProvider) { }  
        public StringWriterWithEncoding(StringBuilder sb): base(sb) { }  
        public StringWriterWithEncoding(StringBuilder sb, IFormatProvider formatProvider): base(sb, formatProvider) { }  
        public StringWriterWithEncoding(Encoding encoding): base() 
        {  
            _encoding = encoding; 
        }  
        public StringWriterWithEncoding(IFormatProvider formatProvider, Encoding encoding)
            : base(formatProvider)
        {  
            _encoding = encoding;  
        }  
        public StringWriterWithEncoding(StringBuilder sb, Encoding encoding)
            : base(sb) 
        {  
            _encoding = encoding;
        }
        public StringWriterWithEncoding(StringBuilder sb, IFormatProvider formatProvider, Encoding encoding)
            : base(sb, formatProvider)
        {  
            _encoding = encoding;
        }
        public override Encoding Encoding
        {
            get
            {
                // Constructors that take no Encoding leave _encoding null, so those instances
                // report the base StringWriter encoding.
                return _encoding != null ? _encoding : base.Encoding;
            }   
        }
    }
}
