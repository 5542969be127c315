/*
 * Packs values into a byte array at any bit offset and reads them back. Bit 0 is the most
 * significant bit of the first byte, and each value is written most significant bit first. Every
 * SetBits overload ends in the ulong writer and returns the next free bit position, so fields are
 * written by chaining the returned start. The GetBits readers advance start by ref in the same
 * way. Writers can record each named field in a static log list shared by all callers, which
 * ResetLogEntries empties. BytesToObject separately decodes whole-byte fields with BitConverter.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace syroto.Utils {
	public static class BitManipulation {
		/// <summary>
		/// Records one named field written by SetBits. Value holds the masked number, the byte
		/// array or the encoded string bytes. GetCommaSeparatedParams leaves Value out.
		/// </summary>
		public class SetBitLogEntry {
			public string Name;
			public int Start;
			public int Length;
			public object Value;

			public string GetCommaSeparatedParams(bool withParamNames) {
				if (withParamNames) {
					return string.Format("Name: {0}, Start: {1}, Length: {2}",
						Name, Start, Length);
				}
				else {
					return string.Format("{0}, {1}, {2}",
						Name, Start, Length);
				}
			}

			public SetBitLogEntry(string name, int start, int length, object value) {
				Name = name;
				Start = start;
				Length = length;
				Value = value;
			}
		}

		/// <summary>
		/// Created on first access through SetBitLogEntries and shared process-wide. Only
		/// ResetLogEntries removes entries.
		/// </summary>
		private static List<SetBitLogEntry> setBitLogEntries;
		public static List<SetBitLogEntry> SetBitLogEntries {
			get {
				if (setBitLogEntries == null) {
					setBitLogEntries = new List<SetBitLogEntry>();
				}
				return setBitLogEntries;
			}
		}
		/// <summary>
		/// Empties the list without creating it, so a log that was never used stays null.
		/// </summary>
		public static void ResetLogEntries() {
			if (setBitLogEntries != null) {
				setBitLogEntries.Clear();
			}
		}
		#region SetBits

		public static int SetBits(byte[] data, int start, int length, ulong newData) {
			return SetBits(data, start, length, newData, null);
		}

		/// <summary>
		/// Bits are ORed into data, so the target bits must be zero beforehand; a bit that is
		/// already set stays set.
		/// </summary>
		public static int SetBits(byte[] data, int start, int length, ulong newData, string logName) {
			// Keeps only the low length bits. The mask is built as (2^(length-1) - 1) * 2 + 1 so
			// that length 64 gives all ones, where a direct 1UL << 64 would shift by 0 and yield
			// 1.
			newData &= ((1UL << length - 1) - 1) * 2 + 1;
			// bitsLeft counts the bits left to write, measured from the start of the first touched byte.
			// For start 5 and length 6, bitsLeft is 11 and two bytes are touched.
			int startMod8 = start % 8;
			double bitsLeft = length + startMod8;
			int last = (int)Math.Ceiling(bitsLeft / 8);
			for (int i = 0; i < last; i++) {
				byte newByte;
				// A positive bitsLeft means bits are still left for later bytes, so the value is shifted
				// right. Otherwise it is shifted left to line up with the byte's high bits.
				bitsLeft -= 8;
				// Trace for start 5, length 6, value 45 (101101). In the first pass bitsLeft is 3,
				// and 45 >> 3 = 5 fills the low three bits of data[0]. In the second pass bitsLeft
				// is -5, and (45 << 5) & 0xFF = 160 puts 101 into the high bits of data[1].
				if (bitsLeft > 0) {
					newByte = (byte)((newData >> (int)bitsLeft) & 0xFFL);
				} else {
					newByte = (byte)((newData << (int)(-bitsLeft)) & 0xFFL);
				}
				// start / 8 is the first touched byte, and i moves on to the following ones.
				data[(start / 8) + i] |= newByte;
			}
			if (logName != null) {
				// The logged value is the masked newData, not the argument as passed.
				SetBitLogEntries.Add(new SetBitLogEntry(logName, start, length, newData));
			}
			// Returning the end position lets callers chain the next field from it.
			return start + length;
		}

		public static int SetBits(byte[] data, int start, DateTime dateTime, bool withMilliseconds) {
			return SetBits(data, start, dateTime, withMilliseconds, null);
		}

		public static int SetBits(byte[] data, int start, DateTime dateTime, bool withMilliseconds, string logName) {
			// Seconds since 1970 in the same Kind as the input, stored in 32 bits: rounded to the
			// nearest second, or cut to whole seconds when the 10-bit millisecond field (0..999)
			// follows.
			UInt32 time32 = (UInt32)((dateTime - new DateTime(1970, 1, 1, 0, 0, 0, dateTime.Kind)).TotalSeconds + (withMilliseconds ? 0 : 0.5));
			start = SetBits(data, start, 32, time32, logName);
			if (withMilliseconds) {
				// The millisecond field follows right after the 32 seconds bits and is logged
				// under the name with "-ms" appended.
				start = SetBits(data, start, 10, (UInt32)dateTime.Millisecond, logName == null ? null : logName + "-ms");
			}
			return start;
		}

		public static int SetBits(byte[] data, int start, byte value) {
			return SetBits(data, start, value, null);
		}

		public static int SetBits(byte[] data, int start, byte value, string logName) {
			return SetBits(data, start, 8, value, logName);
		}

		public static int SetBits(byte[] data, int start, bool value) {
			return SetBits(data, start, value, null);
		}

		public static int SetBits(byte[] data, int start, bool value, string logName) {
			return SetBits(data, start, 1, (ulong)(value ? 1 : 0), logName);
		}

		public static int SetBits(byte[] data, int start, byte[] value) {
			return SetBits(data, start, value, null);
		}
		/// <summary>
		/// Logs the whole array once; the per-byte writes pass no name, so they add no further
		/// entries. The bytes need not be byte aligned.
		/// </summary>
		public static int SetBits(byte[] data, int start, byte[] value, string logName) {
			if (logName != null) {
				SetBitLogEntries.Add(new SetBitLogEntry(logName, start, value.Length * 8, value));
			}
			foreach (byte b in value) {
				start = SetBits(data, start, 8, b);
			}
			return start;
		}

		public static int SetBits(byte[] data, int start, int length, string value) {
			return SetBits(data, start, length, value, null);
		}

		/// <summary>
		/// length is in bits, as in GetBitsAsString, so the encoded text may take length / 8 bytes.
		/// </summary>
		public static int SetBits(byte[] data, int start, int length, string value, string logName) {
			// The returned position covers the whole field even when the encoded text is shorter.
			// The unwritten tail keeps its previous bits, zero in a cleared buffer, which
			// GetBitsAsString reads as the end of the text.
			int newStart = start + length;
			// The check counts encoded bytes, not characters, and Encoding.Default depends on the
			// platform, so the same string may fit on one machine and not another.
			if (System.Text.Encoding.Default.GetByteCount(value) > length / 8) {
				throw new Exception(
					string.Format("SetBitsAsString failed: string contains more than {0} bytes ({1})",
						length / 8, value));
			}

			byte[] bytes = System.Text.Encoding.Default.GetBytes(value);
			if (logName != null) {
				SetBitLogEntries.Add(new SetBitLogEntry(logName, start, length, bytes));
			}
			SetBits(data, start, bytes);
			return newStart;
		}

		public static int SetBits(byte[] data, int start, bool[] value) {
			return SetBits(data, start, value, null);
		}

		public static int SetBits(byte[] data, int start, bool[] value, string logName) {
			// A null array writes nothing and leaves the position unchanged.
			if (value == null) {
				return start;
			}
			UInt64 intValue = 0;
			// Walking from the last element to the first puts value[0] in the lowest bit, which is
			// written last. {true, false, false} gives 1 and the bits 001. GetBitsAsBools undoes
			// this order.
			for (int i = value.Length - 1; i >= 0; i--) {
				intValue <<= 1;
				intValue += value[i] ? (uint)1 : (uint)0;
			}
			return SetBits(data, start, value.Length, intValue, logName);
		}
		#endregion

		#region GetBits
		/// <summary>
		/// Reads bits start to start+length-1 in the order SetBits wrote them, returns them
		/// right-aligned and advances start by length. Throws when the last bit lies beyond the
		/// array.
		/// </summary>
		public static UInt64 GetBits(byte[] data, ref int start, int length) {
			UInt64 bits = 0;
			int startByte = start / 8;
			int lastByte = (start + length - 1) / 8;
			int lengthByte = lastByte - startByte + 1;
			int startMod8 = start - startByte * 8;
			// lastMod8 is the number of unused low bits in the last byte; for start 5, length 6 it
			// is 16 - 5 - 6 = 5.
			int lastMod8 = ((lastByte + 1) * 8 - start - length);

			if (lastByte > data.Length - 1) {
				throw new Exception(string.Format("Tools.GetBits failed: size of data array exceeded (start: {0}, length: {1}, data.Length: {2})", start, length, data.Length * 8));
			}
			// Bytes are taken from last to first, and i is the distance from the last byte.
			for (int i = 0; i < lengthByte; i++) {
				int index = lastByte - i;
				UInt64 tmpBits = data[index];
				if (i == lengthByte - 1 && startMod8 != 0) {
					// In the first byte, the bits before start belong to other fields and are
					// masked off.
					tmpBits &= 255UL >> startMod8;
				}
				int diff = 8 * i - lastMod8;
				// diff shifts each byte into place, to the right for the last byte so its unused
				// bits drop. Continuing start 5, length 6: data[1] gives 160 >> 5 = 5, and data[0]
				// & 7 = 5 shifted left by 3 gives 40, for a total of 45.
				bits += diff > 0 ? tmpBits << diff : tmpBits >> -diff;
			}

			start = start + length;
			return bits;
		}

		/// <summary>
		/// Numbers bits differently from the array readers: start counts from the least significant
		/// bit of value. For value 52 (110100), start 2, length 3, the masks keep 10100 and the
		/// shift gives 5.
		/// </summary>
		public static UInt64 GetBits(ulong value, int start, int length) {
			int rest = 64 - start - length;
			return ((value & (ulong.MaxValue << start)) & (ulong.MaxValue >> rest)) >> start;
		}

		/// <summary>
		/// Reads the layout written by the DateTime SetBits. The Kind is not stored, so the caller
		/// supplies it, and withMilliseconds must match the writer or every following field shifts
		/// by 10 bits.
		/// </summary>
		public static DateTime GetBitsAsDateTime(byte[] data, ref int start, bool withMilliseconds, DateTimeKind kind) {
			UInt32 time32 = (UInt32)GetBits(data, ref start, 32);
			int timems = withMilliseconds ? (int)GetBits(data, ref start, 10) : 0;
			DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, kind).AddSeconds(time32);
			if (timems > 0) {
				date = date.AddMilliseconds(timems);
			}
			return date;
		}

		public static byte GetBitsAsByte(byte[] data, ref int start) {
			return (byte)GetBits(data, ref start, 8);
		}

		/// <summary>
		/// Each byte is read from the current bit position, so the bytes need not be aligned.
		/// </summary>
		public static byte[] GetBitsAsBytes(byte[] data, ref int start, int countBytes) {
			byte[] bytes = new byte[countBytes];
			for (int i = 0; i < countBytes; i++) {
				bytes[i] = (byte)GetBits(data, ref start, 8);
			}
			return bytes;
		}

		public static string GetBitsAsString(byte[] data, ref int start, int length) {
			// length is in bits and only whole bytes are read, so start advances by (length / 8) *
			// 8 bits. The text ends at the first zero byte, but the rest of the field is still
			// consumed.
			byte[] bytes = GetBitsAsBytes(data, ref start, length / 8);
			int i = 0;
			for (; i < bytes.Length; i++) {
				if (bytes[i] == 0) {
					break;
				}
			}
			return Encoding.Default.GetString(bytes, 0, i);
		}

		public static bool GetBitAsBool(byte[] data, ref int start) {
			ulong value = GetBits(data, ref start, 1);
			return value > 0;
		}

		/// <summary>
		/// result[0] is the lowest bit of intValue, and bits above length are ignored.
		/// </summary>
		public static bool[] GetBitsAsBools(ulong intValue, int length) {
			bool[] result = new bool[length];
			for (int i = 0; i < length; i++) {
				result[i] = intValue % 2 == 1;
				intValue >>= 1;
			}
			return result;
		}

		public static bool[] GetBitsAsBools(byte[] data, ref int start, int length) {
			ulong intValue = GetBits(data, ref start, length);
			return GetBitsAsBools(intValue, length);
		}
		#endregion

		#region BytesToObject
		/// <summary>
		/// The generic forms cast the boxed result, so a nullable T such as int? also works,
		/// because its branch returns a boxed int.
		/// </summary>
		public static T BytesToObject<T>(byte[] data) {
			return (T)BytesToObject(data, typeof(T));
		}
		public static T BytesToObject<T>(byte[] data, ref int startIndex) {
			return (T)BytesToObject(data, typeof(T), ref startIndex);
		}
		public static T BytesToObject<T>(byte[] data, ref int startIndex, int count) {
			return (T)BytesToObject(data, typeof(T), ref startIndex, count);
		}
		public static object BytesToObject(byte[] data, Type type) {
			int startIndex = 0;
			return BytesToObject(data, type, ref startIndex);
		}
		public static object BytesToObject(byte[] data, Type type, ref int startIndex) {
			return BytesToObject(data, type, ref startIndex, 0);
		}
		/// <summary>
		/// count 0 means all bytes from startIndex to the end, and an exhausted array throws before
		/// any type check. Only string and byte[] use count; the fixed-size types read their own
		/// size and advance startIndex by it. BitConverter reads in the machine's byte order.
		/// </summary>
		public static object BytesToObject(byte[] data, Type type, ref int startIndex, int count) {
			if (count == 0) {
				count = data.Length - startIndex;
			}
			if (count <= 0) {
				throw new Exception("Tools.BytesToObject: not enough bytes for conversion");
			}
			object result;
			if (type == typeof(int) || type == typeof(int?)) {
				result = BitConverter.ToInt32(data, startIndex);
				startIndex += 4;
			}
			else if (type == typeof(uint) || type == typeof(uint?)) {
				result = BitConverter.ToUInt32(data, startIndex);
				startIndex += 4;
			}
			else if (type == typeof(byte) || type == typeof(byte?)) {
				result = data[startIndex];
				startIndex += 1;
			}
			else if (type == typeof(char) || type == typeof(char?)) {
				result = BitConverter.ToChar(data, startIndex);
				startIndex += 2;
			}
			else if (type == typeof(short) || type == typeof(short?)) {
				result = BitConverter.ToInt16(data, startIndex);
				startIndex += 2;
			}
			else if (type == typeof(ushort) || type == typeof(ushort?)) {
				result = BitConverter.ToUInt16(data, startIndex);
				startIndex += 2;
			}
			else if (type == typeof(long) || type == typeof(long?)) {
				result = BitConverter.ToInt64(data, startIndex);
				startIndex += 8;
			}
			else if (type == typeof(ulong) || type == typeof(ulong?)) {
				result = BitConverter.ToUInt64(data, startIndex);
				startIndex += 8;
			}
			else if (type == typeof(bool) || type == typeof(bool?)) {
				result = BitConverter.ToBoolean(data, startIndex);
				startIndex += 1;
			}
			else if (type == typeof(double) || type == typeof(double?)) {
				result = BitConverter.ToDouble(data, startIndex);
				startIndex += 8;
			}
			else if (type == typeof(float) || type == typeof(float?)) {
				result = BitConverter.ToSingle(data, startIndex);
				startIndex += 4;
			}
			else if (type == typeof(string)) {
				result = Encoding.Default.GetString(data, startIndex, count);
				startIndex += count;
			}
			else if (type == typeof(byte[])) {
				result = new byte[count];
				Array.Copy(data, startIndex, (byte[])result, 0, count);
				startIndex += count;
			}
			else {
				throw new Exception(string.Format("Tools.BytesToObject: unexpected type: {0}", type.Name));
			}
			return result;
		}
		#endregion
	}
}
