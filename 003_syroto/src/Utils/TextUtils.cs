using System;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace syroto.Utils
{
    public static class TextUtils
    {
        /// <summary>
        /// Teilt einen Text anhand von 2 Trennzeichenketten auf. Paare werden in ein StringDictionary eingetragen.
        /// </summary>
        /// <param name="text">Der zu parsende Text</param>
        /// <param name="externSeparators">Mehrere Zeichen, die das Ende eines Paares der Form Wert1=Wert2 markieren</param>
        /// <param name="internSeparators">Mehrere Zeichen, die das Trennzeichen in einem Paar der Form Wert1=Wert2 symbolisieren</param>
        /// <returns>Die gefundenen Paare ohne leere Schl&#252;ssel oder Werte.</returns>
        public static StringDictionary ExtractKeyValuePairs(string text, string externSeparators, string internSeparators)
        {
            StringDictionary stringDict = new StringDictionary();
            externSeparators = Regex.Escape(externSeparators);
            internSeparators = Regex.Escape(internSeparators);
            // Matches key<sep>value until the next outer separator. An empty value is still added,
            // and of a repeated key the last value counts.
            Regex r = new Regex(String.Format("(?<key>[^{0}]+)[{1}](?<value>[^{0}]*)", externSeparators, internSeparators));
            MatchCollection m = r.Matches(text);
            foreach (Match mt in m)
            {
                stringDict[mt.Groups["key"].Value] = mt.Groups["value"].Value;
            }
            return stringDict;
        }

        public static StringDictionary ExtractUriRequestParameter(string uri)
        {
            // Split first, then unescaped, so an encoded '&' or '=' stays inside its value.
            StringDictionary parameters = new StringDictionary();
            foreach (DictionaryEntry pair in ExtractKeyValuePairs(uri, "?&", "="))
                parameters[Uri.UnescapeDataString((string)pair.Key)] = Uri.UnescapeDataString((string)pair.Value);
            return parameters;
        }

        /// <summary>
        /// Z&#228;hlt die Anzahl der Substrings in einem Text.
        /// </summary>
        /// <param name="text">Der zu untersuchende Text</param>
        /// <param name="substring">Der zu z&#228;hlende Substring</param>
        /// <returns>Anzahl</returns>
        public static int CountSubstring(string text, string substring)
        {
            int counter = 0;

            //gehe Text durch
            int pos = text.IndexOf(substring);
            // The pos + 1 bound stops the search at the last character; the final check below
            // counts a match found there. Overlapping matches are counted.
            while (pos >= 0 && pos + 1 < text.Length)
            {
                counter++;
                pos = text.IndexOf(substring, pos + 1);
            }

            if (pos >= 0)
                counter++;

            return counter;
        }

        /// <summary>
        /// Gibt den Text entsprechend des angegebenen Fonts und der angegebenen Breite ... Zeichen-ellipsis abgeschnitten zur&#252;ck.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="maxWidth"></param>
        /// <param name="font"></param>
        /// <returns></returns>
        public static String StringCharacterEllipsis(String text, Int32 maxWidth, System.Drawing.Font font)
        {
            if (maxWidth <= 0)
                return "";

            int width;
            int length = text.Length;
            String resultText;

            // Drops one character per pass until the text, with the "..." of a cut text, fits, so
            // the cost grows with length. It stops at the empty text, when even "..." alone is
            // wider than maxWidth.
            do
            {
                resultText = text.Substring(0, length);
                width = TextRenderer.MeasureText(resultText.Length < text.Length ? resultText + "..." : resultText, font).Width;
                length--;
            }
            while (width > maxWidth && length >= 0);

            if (resultText.Length < text.Length)
                resultText = resultText + "...";

            return resultText;
        }

        /// <summary>
        /// Wandelt den ersten Buchstaben in einen Großbuchstaben um.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static String MakeFirstLetterCapital(String text)
        {
            if (text.Length == 0)
                return text;
            return text.Substring(0, 1).ToUpper() + text.Substring(1);
        }
    }
}
