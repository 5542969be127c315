/*
 * Turns values into text and back, and into raw bytes. It handles compact date-time strings,
 * joined and split lists, and XML value text. ObjectToXmlValue and XmlValueToObject form a pair in
 * which floats travel as their integer bit patterns and byte arrays as Base64. The split helpers
 * parse each piece through XmlValueToObject, and GetBytes(StringCollection) combines that parser
 * with the BitConverter encoder. A few unit conversions for speed, temperature and barometric
 * height close the class.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

namespace syroto.Utils {
	public static class Converting {
		/// <summary>
		/// Six two-digit groups with no anchors, so the first run of twelve digits anywhere in the
		/// text matches.
		/// </summary>
		private static Regex regExParseQueryDateTime = new Regex(@"(?<YY>\d\d)(?<MM>\d\d)(?<DD>\d\d)(?<hh>\d\d)(?<mm>\d\d)(?<ss>\d\d)");
		public static DateTime ParseQueryDateTime(string value) {
			Match match = regExParseQueryDateTime.Match(value);
			// YY is added to 2000, so 99 gives 2099. When nothing matches, the groups are empty
			// and Convert.ToInt32 throws.
			DateTime dt = new DateTime(2000 + Convert.ToInt32(match.Groups["YY"].Value),
				Convert.ToInt32(match.Groups["MM"].Value),
				Convert.ToInt32(match.Groups["DD"].Value),
				Convert.ToInt32(match.Groups["hh"].Value),
				Convert.ToInt32(match.Groups["mm"].Value),
				Convert.ToInt32(match.Groups["ss"].Value));
			return dt;
		}
		public static string CreateQueryDateTime(DateTime value) {
			// Writes the format that ParseQueryDateTime reads; the century is dropped.
			return value.ToString("yyMMddHHmmss");
		}

		public static string ListToString(ICollection<string> stringList) {
			return ListToString(stringList, "");
		}

		public static string ListToString(ICollection<string> stringList, string separator) {
			if (separator == null) {
				separator = "";
			}

			// The capacity is only a starting size in characters; the builder grows as needed.
			StringBuilder sbRet = new StringBuilder(stringList.Count);
			foreach (string s in stringList) {
				sbRet.Append(s + separator);
			}
			string ret = sbRet.ToString();
			// Removes the trailing separator: {"a", "b"} with "," builds "a,b," and returns "a,b".
			if (string.IsNullOrEmpty(ret) || separator == "") {
				return ret;
			}
			else {
				return ret.Substring(0, sbRet.Length - separator.Length);
			}
		}

		public static ICollection<string> StringArrayToSortedList(string[] strings) {
			// SortedList.Add throws on a duplicate or null string; the keys come back in the
			// default string order.
			SortedList<string, string> sortedList = new SortedList<string, string>(strings.Length);
			foreach (string s in strings) {
				sortedList.Add(s, null);
			}
			return sortedList.Keys;
		}


		public static string ValuesToCommaSeparatedString<T>(T[] data) {
			return ValuesToSeparatedString<T>(data, ",");
		}

		public static string ValuesToSeparatedString<T>(T[] data, string separator) {
			StringBuilder sbValue = new StringBuilder();
			foreach (T val in data) {
				sbValue.Append(Convert.ToString(val) + separator);
			}
			// Returns null rather than an empty string for an empty array. A null separator
			// appends nothing and strips 0 characters.
			if (sbValue.Length == 0) {
				return null;
			}
			else {
				return sbValue.ToString(0, sbValue.Length - (separator == null ? 0 : separator.Length));
			}
		}

		public static T[] CommaSeparatedStringToValues<T>(string valueList) {
			return SeparatedStringToValues<T>(valueList, ",");
		}

		public static T[] SeparatedStringToValues<T>(string valueList, string separator) {
			// Empty pieces are dropped, so "1,,2" yields two values. Each piece is trimmed and
			// parsed as XML value text, so doubles and floats must be given as bit patterns.
			string[] strValues = valueList.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);
			T[] values = new T[strValues.Length];
			int i = 0;
			foreach (string value in strValues) {
				values[i] = (T)Converting.XmlValueToObject(value.Trim(), typeof(T));
				i++;
			}
			return values;
		}


		public static object XmlValueToObject(string xmlValue, Type type) {
			return XmlValueToObject(xmlValue, type, false);
		}

		public static object XmlValueToObject(string xmlValue, Type type, bool nullValueForEmptyString) {
			object obj;
			// With the flag, empty text for a non-string type gives a sentinel instead of parsing:
			// MinValue for signed types, MaxValue for unsigned ones, NaN for floating types.
			// Unlisted types throw.
			if (nullValueForEmptyString && type != typeof(string) && string.IsNullOrEmpty(xmlValue)) {
				if (type == typeof(int)) {
					obj = int.MinValue;
				}
				else if (type == typeof(uint)) {
					obj = uint.MaxValue;
				}
				else if (type == typeof(byte)) {
					obj = (byte)0;
				}
				else if (type == typeof(char)) {
					obj = (char)0;
				}
				else if (type == typeof(short)) {
					obj = short.MinValue;
				}
				else if (type == typeof(ushort)) {
					obj = ushort.MaxValue;
				}
				else if (type == typeof(long)) {
					obj = long.MinValue;
				}
				else if (type == typeof(ulong)) {
					obj = ulong.MaxValue;
				}
				else if (type == typeof(bool)) {
					obj = false;
				}
				else if (type == typeof(double)) {
					obj = double.NaN;
				}
				else if (type == typeof(float)) {
					obj = float.NaN;
				}
				else if (type == typeof(DateTime)) {
					obj = DateTime.MinValue;
				}
				else if (type == typeof(byte[])) {
					obj = null;
				}
				else {
					throw new Exception("XmlValueToObject: unexpected type: " + type);
				}
			}
			else if (type == typeof(int)) {
				obj = Convert.ToInt32(xmlValue);
			}
			else if (type == typeof(uint)) {
				obj = Convert.ToUInt32(xmlValue);
			}
			else if (type == typeof(byte)) {
				obj = Convert.ToByte(xmlValue);
			}
			else if (type == typeof(char)) {
				obj = Convert.ToChar(xmlValue);
			}
			else if (type == typeof(short)) {
				obj = Convert.ToInt16(xmlValue);
			}
			else if (type == typeof(ushort)) {
				obj = Convert.ToUInt16(xmlValue);
			}
			else if (type == typeof(long)) {
				obj = Convert.ToInt64(xmlValue);
			}
			else if (type == typeof(ulong)) {
				obj = Convert.ToUInt64(xmlValue);
			}
			else if (type == typeof(bool)) {
				obj = Convert.ToBoolean(xmlValue);
			}
			else if (type == typeof(double)) {
				// Expects the 64-bit pattern written by ObjectToXmlValue: 1.0 is stored as
				// 4607182418800017408.
				obj = BitConverter.Int64BitsToDouble(Int64.Parse(xmlValue));
			}
			else if (type == typeof(float)) {
				// Same scheme with 32 bits: 1.0f is stored as 1065353216.
				obj = BitConverter.ToSingle(BitConverter.GetBytes(int.Parse(xmlValue)), 0);
			}
			else if (type == typeof(DateTime)) {
				obj = Convert.ToDateTime(xmlValue);
			}
			else if (type == typeof(byte[])) {
				obj = Convert.FromBase64String(xmlValue);
			}
			else {
				// Any other type, string included, is returned as the unchanged text.
				obj = xmlValue;
			}
			return obj;
		}

		public static string ObjectToXmlValue(object obj) {
			if (obj == null) {
				return null;
			}
			Type objType = obj.GetType();

			string value = null;
			if (objType == typeof(float)) {
				// NaN is written as null. Read back through the empty-string sentinel, it becomes
				// NaN again.
				if (float.IsNaN((float)obj)) {
					return null;
				}
				value = BitConverter.ToInt32(BitConverter.GetBytes((float)obj), 0).ToString();
			}
			else if (objType == typeof(double)) {
				if (double.IsNaN((double)obj)) {
					return null;
				}
				value = BitConverter.DoubleToInt64Bits((double)obj).ToString();
			}
			else if (objType == typeof(DateTime)) {
				// The escaped slashes stay literal instead of taking the culture's date separator.
				value = ((DateTime)obj).ToString(@"yyyy\/MM\/dd HH:mm:ss");
			}
			else if (objType == typeof(byte[])) {
				value = Convert.ToBase64String((byte[])obj);
			}
			// Types without a special case fall back to ToString().
			if (value == null) {
				value = obj.ToString();
			}
			return value;
		}
		public static byte[] GetBytes(StringCollection values, Type valueType) {
			return GetBytes(values, valueType, 0, values.Count);
		}

		public static byte[] GetBytes(StringCollection values, Type valueType, int startIndex, int count) {
			// Each value takes size bytes at offset i * size, and only the first size bytes of its
			// encoding are copied.
			int size = Tools.SizeOf(valueType);
			byte[] bytes = new byte[size * count];
			for (int i = 0; i < count; i++) {
				string xmlValue = values[i + startIndex];
				byte[] valueBytes = GetBytes(XmlValueToObject(xmlValue, valueType));
				Array.Copy(valueBytes, 0, bytes, i * size, size);
			}
			return bytes;
		}
		public static double[] GetDoubles(byte[] bytes) {
			// Trailing bytes that do not fill a whole 8-byte double are ignored.
			int count = bytes.Length / 8;
			double[] values = new double[count];
			for (int i = 0; i < count; i++) {
				values[i] = BitConverter.ToDouble(bytes, i * 8);
			}
			return values;
		}

		public static byte[] GetBytes(object value) {
			Type type = value.GetType();
			if (type == typeof(int)) {
				return BitConverter.GetBytes((int)value);
			}
			if (type == typeof(byte)) {
				// A byte is widened to short, so it produces two bytes.
				return BitConverter.GetBytes((short)(byte)value);
			}
			if (type == typeof(long)) {
				return BitConverter.GetBytes((long)value);
			}
			if (type == typeof(char)) {
				return BitConverter.GetBytes((char)value);
			}
			if (type == typeof(bool)) {
				return BitConverter.GetBytes((bool)value);
			}
			if (type == typeof(double)) {
				return BitConverter.GetBytes((double)value);
			}
			if (type == typeof(float)) {
				return BitConverter.GetBytes((float)value);
			}
			if (type == typeof(uint)) {
				return BitConverter.GetBytes((uint)value);
			}
			if (type == typeof(ulong)) {
				return BitConverter.GetBytes((ulong)value);
			}
			if (type == typeof(short)) {
				return BitConverter.GetBytes((short)value);
			}
			if (type == typeof(ushort)) {
				return BitConverter.GetBytes((ushort)value);
			}
			if (type == typeof(System.DateTime)) {
				// A DateTime is stored as its Ticks in 8 bytes, and its Kind is not kept.
				return BitConverter.GetBytes(((System.DateTime)value).Ticks);
			}
			throw new Exception(string.Format("SizeOf failed: not handled type: {0}", type.Name));
		}

		/// <summary>
		/// An extension on string: empty text, null or any conversion failure returns defaultValue.
		/// </summary>
		public static T ConvertTo<T>(this string value, T defaultValue) {
			if (string.IsNullOrEmpty(value)) {
				return defaultValue;
			}
			try {
				TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
				return (T)converter.ConvertFrom(value);
			}
			catch {
				return defaultValue;
			}
		}

		public static double KmhToKnoten(double kmh) {
			// One knot is 1.852 km/h, so 18.52 km/h gives 10.
			return kmh / 1.852;
		}

		public static double KnotenToKmh(double knoten) {
			return knoten * 1.852;
		}

		public static double CToK(double T) {
			return T + 273.15;
		}
		/// <summary>
		/// Height difference from the barometric formula with R = 287 and g = 9.81, Temp in °C and
		/// both pressures in the same unit. At 15 °C with P0/p = e: 288.15 * 287 / 9.81 ≈ 8430.
		/// </summary>
		public static double Hoehe_dp(double Temp, double P0, double p) {
			try {
				return CToK(Temp) * 287.0 / 9.81 * System.Math.Log(P0 / p);
			}
			catch {
				throw new Exception("Höhe konnte nicht berechnet werden");
			}
		}
	}
}
