using System;
using System.Security.Cryptography;
using System.Text;

namespace syroto.Utils
{
    /// <summary>
    /// Klasse zur Bereitstellung von Methoden zum Gener und Kontrollieren von Pr&#252;fsummen.
    /// </summary>
    public static class Hashing
    {
        /// <summary>
        /// Hash instances are not thread-safe, so each thread gets its own.
        /// </summary>
        [ThreadStatic]
        static SHA256Managed sha256;
        /// <summary>
        /// SHA256 Algorithumus
        /// </summary>
        static SHA256Managed Sha256
        {
            get
            {
                if (sha256 == null)
                    sha256 = new SHA256Managed();
                return sha256;
            }
        }

        /// <summary>
        /// Generiert SHA256 Hash über byte-Array
        /// </summary>
        /// <returns>Byte Array</returns>
        public static Byte[] GetHash256(Byte[] hashData)
        {
            // SHA256 Hash berechnen 
            return Sha256.ComputeHash(hashData);
        }

        /// <summary>
        /// Generiert SHA256 Hash über unicode-string
        /// </summary>
        /// <param name="hashData">Der zu konvertierende string</param>
        /// <returns>Byte Array</returns>
        public static Byte[] GetHash256(string hashData)
        {
            // Create Byte array of password string
            UTF8Encoding enc = new UTF8Encoding();
            Byte[] passData = enc.GetBytes(hashData);
            // SHA256 Hash berechnen 
            return GetHash256(passData);
        }

        /// <summary>
        /// Generiert SHA256-Hash und konvertiert das Ergebnis (Byte-Array) in einen Base64-String
        /// </summary>
        /// <param name="hashData"></param>
        /// <returns></returns>
        public static string GetHash256Base64(byte[] hashData)
        {
            return Convert.ToBase64String(GetHash256(hashData));
        }

        /// <summary>
        /// Generiert SHA256-Hash und konvertiert das Ergebnis (Byte-Array) in einen Base64-String
        /// </summary>
        /// <param name="hashData"></param>
        /// <returns></returns>
        public static string GetHash256Base64(string hashData)
        {
            return Convert.ToBase64String(GetHash256(hashData));
        }

        [ThreadStatic]
        static SHA512Managed sha512;
        /// <summary>
        /// SHA512 Algorithumus
        /// </summary>
        static SHA512Managed Sha512
        {
            get
            {
                if (sha512 == null)
                    sha512 = new SHA512Managed();
                return sha512;
            }
        }

        /// <summary>
        /// Generiert SHA512 Hash über byte-Array
        /// </summary>
        /// <returns>Byte Array</returns>
        public static Byte[] GetHash512(Byte[] hashData)
        {
            // SHA512 Hash berechnen 
            return Sha512.ComputeHash(hashData);
        }

        /// <summary>
        /// Generiert SHA512 Hash über unicode-string
        /// </summary>
        /// <param name="hashData">Der zu konvertierende string</param>
        /// <returns>Byte Array</returns>
        public static Byte[] GetHash512(string hashData)
        {
            // Create Byte array of password string
            UTF8Encoding enc = new UTF8Encoding();
            Byte[] passData = enc.GetBytes(hashData);
            // SHA512 Hash berechnen 
            return GetHash512(passData);
        }

        /// <summary>
        /// Generiert SHA512-Hash und konvertiert das Ergebnis (Byte-Array) in einen Base64-String
        /// </summary>
        /// <param name="hashData"></param>
        /// <returns></returns>
        public static string GetHash512Base64(byte[] hashData)
        {
            return Convert.ToBase64String(GetHash512(hashData));
        }

        /// <summary>
        /// Generiert SHA512-Hash und konvertiert das Ergebnis (Byte-Array) in einen Base64-String
        /// </summary>
        /// <param name="hashData"></param>
        /// <returns></returns>
        public static string GetHash512Base64(string hashData)
        {
            return Convert.ToBase64String(GetHash512(hashData));
        }

        #region CRC Hashes
        /// <summary>
        /// CRC instances are created lazily and reused, since their lookup tables are built once in
        /// the constructor.
        /// </summary>
        static Crc16 crc16;
        /// <summary>
        /// Generiert Modbus CRC16
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ushort GenCrc16(byte[] data)
        {
            if (crc16 == null)
                crc16 = new Crc16();
            return crc16.ComputeChecksum(data);
        }

        static Crc16CCITT crc16CCITT;
        /// <summary>
        /// Generiert CRC-CCITT
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ushort GenCrc16CCITT(byte[] data)
        {
            if (crc16CCITT == null)
                crc16CCITT = new Crc16CCITT();

            return crc16CCITT.ComputeChecksum(data);
        }

        static Crc32 crc32;
        /// <summary>
        /// Generiert einen CRC32
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static uint GenCrc32(byte[] data)
        {
            if (crc32 == null)
                crc32 = new Crc32();

            return crc32.ComputeChecksum(data);
        }

        public class Crc16
        {
            /// <summary>
            /// Reflected 0x8005 polynomial with the Modbus initial value 0xFFFF.
            /// </summary>
            const ushort polynomial = 0xA001;
            ushort[] table = new ushort[256];

            public ushort ComputeChecksum(byte[] bytes)
            {
                ushort crc = 0xFFFF;
                for (int i = 0; i < bytes.Length; ++i)
                {
                    byte index = (byte)(crc ^ bytes[i]);
                    crc = (ushort)((crc >> 8) ^ table[index]);
                }
                return crc;
            }

            public byte[] ComputeChecksumBytes(byte[] bytes)
            {
                ushort crc = ComputeChecksum(bytes);
                return BitConverter.GetBytes(crc);
            }

            public Crc16()
            {
                ushort value;
                ushort temp;
                for (ushort i = 0; i < table.Length; ++i)
                {
                    value = 0;
                    temp = i;
                    for (byte j = 0; j < 8; ++j)
                    {
                        // Reflected table generation: the low bit is tested and the register
                        // shifts right.
                        if (((value ^ temp) & 0x0001) != 0)
                        {
                            value = (ushort)((value >> 1) ^ polynomial);
                        }
                        else
                        {
                            value >>= 1;
                        }
                        temp >>= 1;
                    }
                    table[i] = value;
                }
            }
        }

        public class Crc16CCITT
        {
            /// <summary>
            /// ComputeChecksum starts from the start value passed here (default 0xFFFF).
            /// </summary>
            public Crc16CCITT() : this(0xFFFF, 0x1021) { }
            private uint polynom = 0x1021;
            private uint startValue = 0xFFFF;

            public Crc16CCITT(uint parStartValue, uint parPolynom)
            {
                startValue = parStartValue;
                polynom = parPolynom;
            }


            public ushort ComputeChecksum(String message)
            {
                // A null or empty message returns the start value. Non-empty text is encoded with the
                // system ANSI code page, so the result depends on the machine's locale.
                uint actualCrcCode = startValue;

                if (!String.IsNullOrEmpty(message))
                {
                    actualCrcCode = ComputeChecksum(Encoding.Default.GetBytes(message));
                }

                return (ushort)actualCrcCode;

            }

            public ushort ComputeChecksum(byte[] message)
            {
                uint actualCrcCode = startValue;

                if (message != null && message.Length > 0)
                {
                    for (int i = 0; i < message.Length; i++)
                    {
                        actualCrcCode = CalculateCheckSum(actualCrcCode, message[i]);
                    }
                }
                return (ushort)actualCrcCode;
            }

            private uint CalculateCheckSum(uint actualCrcCode, byte nextByte)
            {
                // Non-reflected, MSB-first CRC: each byte is XORed into the high byte of the
                // 16-bit register.
                uint tmpByte = ((uint)nextByte) << 8;
                actualCrcCode ^= tmpByte;

                for (int counter = 0; counter < 8; counter++)
                {
                    if ((actualCrcCode & 0x8000) == 0x8000)
                    {
                        actualCrcCode <<= 1;
                        actualCrcCode ^= polynom;
                    }
                    else
                    {
                        actualCrcCode <<= 1;
                    }
                }

                // The register runs in a 32-bit uint; bits above 16 are dropped here after the 8
                // shifts.
                actualCrcCode %= 0x10000;

                return actualCrcCode;

            }


        }

        public class Crc32
        {
            uint[] table;

            public uint ComputeChecksum(byte[] bytes)
            {
                // Standard reflected CRC-32 with 0xEDB88320: initial value all ones and a final
                // inversion.
                uint crc = 0xffffffff;
                for (int i = 0; i < bytes.Length; ++i)
                {
                    byte index = (byte)(((crc) & 0xff) ^ bytes[i]);
                    crc = (crc >> 8) ^ table[index];
                }
                return ~crc;
            }

            public byte[] ComputeChecksumBytes(byte[] bytes)
            {
                return BitConverter.GetBytes(ComputeChecksum(bytes));
            }

            public Crc32()
            {
                uint poly = 0xedb88320;
                table = new uint[256];
                uint temp = 0;
                for (uint i = 0; i < table.Length; ++i)
                {
                    temp = i;
                    for (int j = 8; j > 0; --j)
                    {
                        if ((temp & 1) == 1)
                        {
                            temp = (temp >> 1) ^ poly;
                        }
                        else
                        {
                            temp >>= 1;
                        }
                    }
                    table[i] = temp;
                }
            }
        }
        #endregion

        /// <summary>
        /// Generiert eine XOR-Checksumme über content
        /// </summary>    
        /// <param name="content">String aus dem die Checksum berechnet werden soll.</param>
        /// <returns></returns>
        public static string GenChecksum(string content)
        {
            // The first character, for example '$' in NMEA, is excluded. Everything after it is
            // XORed, so content must not already contain the "*hh" suffix.
            if (content.Length < 2) return "";

            int chk = content[1];
            for (int i = 2; i < content.Length; i++)
            {
                chk = chk ^ (byte)content[i];
            }

            // Appends "*" plus two upper-case hex digits, as used for NMEA checksums.
            return string.Format("*{0:X2}", chk);
        }

        /// <summary>
        /// Fügt nach dem Stringbuilder-Inhalt eine XOR-Checksumme an.
        /// </summary>    
        /// <param name="sb">String aus dem die Checksum berechnet werden soll.</param>
        /// <returns></returns>
        public static void AddChkSum(ref StringBuilder sb)
        {
            // Same algorithm as GenChecksum(string), except that characters are truncated to bytes
            // before XOR.
            if ((sb.Length < 2))
                return;
            byte chk = (byte)sb[1];
            for (int i = 2; i < sb.Length; i++)
            {
                chk = (byte)(chk ^ (byte)sb[i]);
            }
            sb.AppendFormat("*{0:X2}", chk);
        }

        /// <summary>
        /// Generiert eine XOR-Checksumme über data
        /// </summary>
        /// <param name="data">Byte Array aus dem die Checksum berechnet werden soll.</param>
        /// <returns></returns>
        public static byte GenChecksum(byte[] data)
        {
            byte result = 0;
            // The last byte is excluded from the XOR, so it can hold the checksum slot. The first
            // byte is included, unlike the string versions.
            for (int i = 0; i < (data.Length - 1); i++)
            {
                result = (byte)(result ^ data[i]);
            }
            return result;
        }
    }
}
