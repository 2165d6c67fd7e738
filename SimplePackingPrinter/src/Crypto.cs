/*
 * Derives a device request code and reversibly encrypts short strings. RequestCode hashes the
 * configuration and serial numbers with MD5, and ToCode renders the hash as dash-grouped symbols.
 * Encrypt and Decrypt are string extension methods that share one fixed AES key and IV with zero
 * padding. Encrypt writes a length byte first, and Decrypt reads it back to know where the text
 * ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BSLogs;
using BusinessSolutions.Intermec.Gui;

namespace SimplePackingPrinter
{
    public static class Crypto
    {        
        private const string PrivateKey = "<AES_KEY_BASE64>";
        private const string IV = "<AES_IV_BASE64>";
        private static Dictionary<string, string> alphabet = new Dictionary<string, string>
        {
            { "2", "00001" }, { "00001", "2" },
            { "3", "00010" }, { "00010", "3" },
            { "4", "00011" }, { "00011", "4" },
            { "5", "00100" }, { "00100", "5" },
            { "6", "00101" }, { "00101", "6" },
            { "7", "00110" }, { "00110", "7" },
            { "8", "00111" }, { "00111", "8" },
            { "9", "01000" }, { "01000", "9" },
            { "A", "01001" }, { "01001", "A" },
            { "B", "01010" }, { "01010", "B" },
            { "C", "01011" }, { "01011", "C" },
            { "D", "01100" }, { "01100", "D" },
            { "E", "01101" }, { "01101", "E" },
            { "F", "01110" }, { "01110", "F" },
            { "G", "01111" }, { "01111", "G" },
            { "H", "10000" }, { "10000", "H" },
            { "J", "10001" }, { "10001", "J" },
            { "K", "10010" }, { "10010", "K" },
            { "L", "10011" }, { "10011", "L" },
            { "M", "10100" }, { "10100", "M" },
            { "N", "10101" }, { "10101", "N" },
            { "P", "10110" }, { "10110", "P" },
            { "Q", "10111" }, { "10111", "Q" },
            { "R", "11000" }, { "11000", "R" },
            { "S", "11001" }, { "11001", "S" },
            { "T", "11010" }, { "11010", "T" },
            { "U", "11011" }, { "11011", "U" },
            { "V", "11100" }, { "11100", "V" },
            { "W", "11101" }, { "11101", "W" },
            { "X", "11110" }, { "11110", "X" },
            { "Y", "11111" }, { "11111", "Y" },
            { "Z", "00000" }, { "00000", "Z" }
        };
        /// <summary>
        /// Writes each byte as 8 bits, most significant first, drops the last 3 bits, and turns
        /// each full 5-bit group into a symbol. A 16-byte MD5 hash gives 125 bits, so 25 symbols in
        /// five dash-separated groups, 29 characters in all. An empty array throws from Remove.
        /// </summary>
        public static string ToCode(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 8);
            foreach (var item in bytes)
            {
                byte mask = 0x80;
                for (var i = 0; i < 8; i++)
                {
                    sb.Append((item & mask) == 0 ? '0' : '1');
                    mask = (byte)(mask >> 1);
                }
            }

            var bin = sb.ToString();
            bin = bin.Remove(bin.Length - 3, 3);

            int s = bin.Length / 5;
            sb = new StringBuilder(s);
            for (var i = 0; i < s; i++)
            {
                // A dash goes before symbols 5, 10, 15 and 20 (zero-based), never at the start.
                if (i % 5 == 0 && i != 0)
                    sb.Append('-');
                sb.Append(alphabet[bin.Substring(i * 5, 5)]);
            }

            return sb.ToString();
        }

        public static string RequestCode()
        {                        
            // Joins the configuration number and then the serial number with no separator.
            var data = Encoding.UTF8.GetBytes(PrinterInfo.ConfigurationNumber + PrinterInfo.SerialNumber);
            return ToCode((new MD5CryptoServiceProvider()).ComputeHash(data));
        }

        public static string Encrypt(this string value)
        {
            if (value == null) return null;
            // The length must fit the single prefix byte written below.
            if (value.Length > Byte.MaxValue) throw new ArgumentException("leght must be <= byte.MaxValue");
            AesManaged aesProvider = new AesManaged { Key = Convert.FromBase64String(PrivateKey), IV = Convert.FromBase64String(IV), Padding = PaddingMode.Zeros };
            using (var output = new MemoryStream())
            {
                using(var decryptor = aesProvider.CreateEncryptor())
                using (var cryptStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write))
                {
                    var buf = Encoding.UTF8.GetBytes(value);
                    // The prefix holds the UTF-8 byte count, because zero padding leaves no other
                    // way to tell text from fill in the last 16-byte block.
                    cryptStream.WriteByte((byte)buf.Length);
                    cryptStream.Write(buf, 0, buf.Length);
                    // Pushes the final padded block into output so that ToArray includes it.
                    cryptStream.FlushFinalBlock();
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static void Init()
        {
            // Constructs an RSACryptoServiceProvider on a new thread and discards it, without
            // waiting.
            new Thread(new ThreadStart(()=>
            {
                new RSACryptoServiceProvider();
            })).Start();
        }
        public static string Decrypt(this string value)
        {
            if (value == null) return null;
            AesManaged aesProvider = new AesManaged { Key = Convert.FromBase64String(PrivateKey), IV = Convert.FromBase64String(IV), Padding = PaddingMode.Zeros };
            try
            {
                using (var input = new MemoryStream(Convert.FromBase64String(value)))
                using(var decryptro = aesProvider.CreateDecryptor())
                using (var cryptStream = new CryptoStream(input, decryptro, CryptoStreamMode.Read))
                {
                    // ReadByte returns -1 when there is no data, which gives null; otherwise it is
                    // Encrypt's byte count, and the padding after it is left unread.
                    int count = Math.Min(cryptStream.ReadByte(), byte.MaxValue);
                    if (count < 0) return null;
                    Byte[] buf = new byte[count];
                    cryptStream.Read(buf, 0, count);
                    return Encoding.UTF8.GetString(buf);
                }
            }
            catch (Exception ex)
            {
                // Bad Base64 or decryption errors are logged and returned as null, the same as
                // null input.
                Logger.Error(ex);
                return null;
            }
        }
    }
}
