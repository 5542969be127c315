/*
 * Pins the results of the Hashing class and the bit-packing helpers in BitManipulation. Hashes are
 * compared with known digests and with the framework's SHA classes, including under concurrent
 * calls. The bit tests write fields with SetBits, read them back with the matching Get method, and
 * check the returned bit positions. The log-entry test resets the static log list before and after
 * use.
 */
using System;
using System.Linq;
using System.Text;
using syroto.Utils;
using Xunit;

namespace syroto.Tests.Syroto
{
  public class HashingAndBitsTests
  {
    /// <summary>
    /// Lower-case hex without dashes, in the same form as the expected digests.
    /// </summary>
    static string Hex(byte[] bytes)
    {
      return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
    }

    [Fact]
    public void ShaHashesOfKnownInputs()
    {
      // The well-known SHA-256 digest of "abc".
      Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Hex(Hashing.GetHash256("abc")));
      Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", Hashing.GetHash256Base64(Encoding.UTF8.GetBytes("abc")));
      // The string and byte overloads agree for this input.
      Assert.Equal(Hashing.GetHash256Base64("abc"), Convert.ToBase64String(Hashing.GetHash256(Encoding.UTF8.GetBytes("abc"))));
      Assert.Equal("3a81oZNherrMQXNJriBBMRLm+k6JqX6iCp7u5ktV05ohkpkqJ0/BqDa6PCOj/uu9RU1EI2Q86A4qmslPpUyknw==", Hashing.GetHash512Base64("abc"));
      Assert.Equal(Hashing.GetHash512("abc"), Hashing.GetHash512(Encoding.UTF8.GetBytes("abc")));
      Assert.Equal(Hashing.GetHash512Base64("abc"), Hashing.GetHash512Base64(Encoding.UTF8.GetBytes("abc")));
    }

    [Fact]
    public void ShaHashesFromSeveralThreadsAtOnce()
    {
      // Four threads each hash 2000 inputs of their own letter, 100 to 149 characters long, and
      // compare the results with fresh framework instances. Any mismatch or exception is counted
      // with Interlocked, so the count stays correct across threads.
      int wrong = 0;
      var threads = Enumerable.Range(0, 4).Select(t => new System.Threading.Thread(() =>
      {
        for (int i = 0; i < 2000; i++)
        {
          // t is the Select parameter, so each thread keeps its own letter.
          byte[] data = Encoding.UTF8.GetBytes(new string((char)('a' + t), 100 + i % 50));
          try
          {
            if (!Hashing.GetHash256(data).SequenceEqual(System.Security.Cryptography.SHA256.Create().ComputeHash(data))
              || !Hashing.GetHash512(data).SequenceEqual(System.Security.Cryptography.SHA512.Create().ComputeHash(data)))
              System.Threading.Interlocked.Increment(ref wrong);
          }
          catch (Exception) { System.Threading.Interlocked.Increment(ref wrong); }
        }
      })).ToList();
      threads.ForEach(t => t.Start());
      threads.ForEach(t => t.Join());
      Assert.Equal(0, wrong);
    }

    [Fact]
    public void CrcsOfTheCheckString()
    {
      byte[] check = Encoding.ASCII.GetBytes("123456789");
      // The usual check input "123456789", with the CRC results this library is expected to
      // produce.
      Assert.Equal(0x4B37, Hashing.GenCrc16(check));
      Assert.Equal(0x29B1, Hashing.GenCrc16CCITT(check));
      Assert.Equal(0xCBF43926u, Hashing.GenCrc32(check));
      // The default constructor gives the same result as GenCrc16CCITT, and the string overload
      // matches the byte overload.
      Assert.Equal(0x29B1, new Hashing.Crc16CCITT().ComputeChecksum("123456789"));
      // Passing these two constructor values changes the result, so the constructor configures the
      // checksum.
      Assert.Equal(0x31C3, new Hashing.Crc16CCITT(0x0000, 0x1021).ComputeChecksum(check));
    }

    [Fact]
    public void XorChecksumsSkipTheLeadingCharacter()
    {
      const string sentence = "$GPGLL,4916.45,N,12311.12,W,225444,A";
      // The XOR covers the characters after the leading '$' and is written as '*' plus two hex
      // digits.
      Assert.Equal("*31", Hashing.GenChecksum(sentence));
      // A sentence with nothing after the '$' gives an empty string rather than "*00".
      Assert.Equal("", Hashing.GenChecksum("$"));
      var sb = new StringBuilder(sentence);
      Hashing.AddChkSum(ref sb);
      Assert.Equal(sentence + "*31", sb.ToString());
      // The result 0x03 comes from the first two bytes only; the trailing 0xFF does not enter it.
      Assert.Equal(0x01 ^ 0x02, Hashing.GenChecksum(new byte[] { 0x01, 0x02, 0xFF }));
    }

    [Fact]
    public void SetBitsAndGetBitsAcrossByteBoundariesAndAt64Bits()
    {
      var data = new byte[12];
      // Only the low 6 bits of 0xFF are written, at bits 5 to 10 counted from the most significant
      // bit of byte 0. That gives 0x07 and 0xE0 and a return value of 11.
      int next = BitManipulation.SetBits(data, 5, 6, 0xFFUL);
      Assert.Equal(11, next);
      Assert.Equal(new byte[] { 0x07, 0xE0 }, data.Take(2));
      // A 64-bit value starting at bit 11 spans nine bytes.
      next = BitManipulation.SetBits(data, next, 64, 0x8123456789ABCDEFUL);

      int start = 5;
      Assert.Equal(0x3FUL, BitManipulation.GetBits(data, ref start, 6));
      Assert.Equal(0x8123456789ABCDEFUL, BitManipulation.GetBits(data, ref start, 64));
      // 5 + 6 + 64 = 75; the reader advances start past every field it reads.
      Assert.Equal(75, start);
      // On a ulong, positions count from the least significant bit: 0xF5 is 1111 0101, so bits 0–2
      // give 5 and bits 4–7 give 0xF.
      Assert.Equal(0x5UL, BitManipulation.GetBits(0xF5UL, 0, 3));
      Assert.Equal(0xFUL, BitManipulation.GetBits(0xF5UL, 4, 4));

      start = 90;
      // 90 + 8 = 98 bits goes past the 96 bits in 12 bytes, so the read throws.
      var ex = Assert.Throws<Exception>(() => BitManipulation.GetBits(data, ref start, 8));
      Assert.Contains("size of data array exceeded", ex.Message);
    }

    [Fact]
    public void DateTimesWithAndWithoutMillisecondsRoundTrip()
    {
      var data = new byte[12];
      var time = new DateTime(2024, 1, 31, 12, 0, 0, 600, DateTimeKind.Utc);
      int next = BitManipulation.SetBits(data, 3, time, true);
      // A time with milliseconds takes 42 bits; the log test below shows its millisecond part as a
      // 10-bit field 32 bits after the start.
      Assert.Equal(3 + 42, next);
      next = BitManipulation.SetBits(data, next, time, false);

      int start = 3;
      Assert.Equal(time, BitManipulation.GetBitsAsDateTime(data, ref start, true, DateTimeKind.Utc));
      // Without milliseconds the 600 ms rounds up to the next whole second.
      Assert.Equal(time.AddMilliseconds(400), BitManipulation.GetBitsAsDateTime(data, ref start, false, DateTimeKind.Utc));
    }

    [Fact]
    public void StringsBoolsAndByteArraysRoundTrip()
    {
      var data = new byte[16];
      int next = BitManipulation.SetBits(data, 4, true);
      next = BitManipulation.SetBits(data, next, new[] { true, false, true });
      next = BitManipulation.SetBits(data, next, new byte[] { 0xAB, 0xCD });
      next = BitManipulation.SetBits(data, next, (byte)0x7F);
      // The string occupies bits 64 to 111 and the call returns the next position, 112.
      Assert.Equal(112, BitManipulation.SetBits(data, 64, 48, "Bus"));

      int start = 4;
      Assert.True(BitManipulation.GetBitAsBool(data, ref start));
      Assert.Equal(new[] { true, false, true }, BitManipulation.GetBitsAsBools(data, ref start, 3));
      Assert.Equal(new byte[] { 0xAB, 0xCD }, BitManipulation.GetBitsAsBytes(data, ref start, 2));
      Assert.Equal(0x7F, BitManipulation.GetBitsAsByte(data, ref start));
      start = 64;
      Assert.Equal("Bus", BitManipulation.GetBitsAsString(data, ref start, 48));
      Assert.Equal(112, start);
      // A field narrower than the text throws instead of truncating it.
      Assert.Throws<Exception>(() => BitManipulation.SetBits(data, 0, 1, "123456789"));
      Assert.Throws<Exception>(() => BitManipulation.SetBits(data, 0, 16, "Bus"));
    }

    [Fact]
    public void SetBitsRecordsLogEntriesOnlyWithALogName()
    {
      // The log list is static, so it is cleared before the entries are counted.
      BitManipulation.ResetLogEntries();
      var data = new byte[8];
      BitManipulation.SetBits(data, 0, 4, 9UL, "Linie");
      // No name is given here, so this call adds no entry.
      BitManipulation.SetBits(data, 4, 4, 1UL);
      // A named time with milliseconds records two entries, the second with "-ms" appended to its
      // name.
      BitManipulation.SetBits(data, 8, new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc), true, "Zeit");

      Assert.Equal(new[] { "Linie", "Zeit", "Zeit-ms" }, BitManipulation.SetBitLogEntries.Select(e => e.Name));
      Assert.Equal("Name: Linie, Start: 0, Length: 4", BitManipulation.SetBitLogEntries[0].GetCommaSeparatedParams(true));
      // With false, only the bare values are listed; the millisecond field begins at 8 + 32 = 40
      // and is 10 bits long.
      Assert.Equal("Zeit-ms, 40, 10", BitManipulation.SetBitLogEntries[2].GetCommaSeparatedParams(false));
      Assert.Equal(9UL, BitManipulation.SetBitLogEntries[0].Value);
      BitManipulation.ResetLogEntries();
      Assert.Empty(BitManipulation.SetBitLogEntries);
    }

    [Fact]
    public void BytesToObjectReadsEachTypeAndMovesTheIndex()
    {
      // 4 bytes of int, 8 bytes of double and 4 ASCII bytes, 16 in all.
      byte[] data = BitConverter.GetBytes(-5).Concat(BitConverter.GetBytes(2.5)).Concat(Encoding.ASCII.GetBytes("Tram")).ToArray();

      int index = 0;
      Assert.Equal(-5, BitManipulation.BytesToObject<int>(data, ref index));
      Assert.Equal(2.5, BitManipulation.BytesToObject<double>(data, ref index));
      // Strings need an explicit byte count; index moves from 12 to 14.
      Assert.Equal("Tr", BitManipulation.BytesToObject<string>(data, ref index, 2));
      // A byte array with no count takes the rest of the data, here the last two bytes.
      Assert.Equal(new byte[] { (byte)'a', (byte)'m' }, BitManipulation.BytesToObject<byte[]>(data, ref index));
      Assert.Equal(data.Length, index);
      // The overload without an index reads from offset 0, and a nullable int reads like an int.
      Assert.Equal(-5, BitManipulation.BytesToObject<int?>(data));
      Assert.Throws<Exception>(() => BitManipulation.BytesToObject<int>(data, ref index));
      // decimal is not a handled type and throws.
      Assert.Throws<Exception>(() => BitManipulation.BytesToObject<decimal>(data));
    }
  }
}
