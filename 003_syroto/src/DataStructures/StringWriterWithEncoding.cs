/*
 * StringWriter that reports a chosen Encoding instead of the UTF-16 that StringWriter reports by
 * default. The text is still held as a .NET string, so the choice only matters to code that reads
 * the Encoding property, such as XmlWriter when it writes the encoding in the XML declaration.
 * Each constructor matches a StringWriter constructor and throws on a null encoding.
 */
using System;
using System.Text;
using System.IO;

namespace syroto.DataStructures
{
    public class StringWriterWithEncoding : StringWriter
    {
        private Encoding encoding;

        public StringWriterWithEncoding(Encoding encoding)
        {
            if (encoding == null)
            {
                throw new ArgumentNullException("Encoding must not be null");
            }
            this.encoding = encoding;
        }
        public StringWriterWithEncoding(IFormatProvider formatProvider, Encoding encoding)
            : base(formatProvider)
        {
            if (encoding == null)
            {
                throw new ArgumentNullException("Encoding must not be null");
            }
            this.encoding = encoding;
        }
        public StringWriterWithEncoding(StringBuilder sb, Encoding encoding) 
            : base(sb)
        {
            if (encoding == null)
            {
                throw new ArgumentNullException("Encoding must not be null");
            }
            this.encoding = encoding;
        }
        public StringWriterWithEncoding(StringBuilder sb, IFormatProvider formatProvider, Encoding encoding) 
            : base(sb, formatProvider)
        {
            if (encoding == null)
            {
                throw new ArgumentNullException("Encoding must not be null");
            }
            this.encoding = encoding;
        }

        /// <summary>
        /// Returns the encoding passed to the constructor, which can never be null.
        /// </summary>
        public override Encoding Encoding
        {
            get { return encoding; }
        }

    }
}
