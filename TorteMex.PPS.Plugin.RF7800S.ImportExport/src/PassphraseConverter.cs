/*
 * Converts between key-encryption-key text and passphrases using two static methods that share no
 * state. ConvertOldKEKToNew writes each character's byte as two uppercase hex digits.
 * ConvertPassphraseToKEK splits the passphrase in half, hashes the UTF-16 bytes of each half with
 * MD5 and joins the two hex digests into one uppercase string.
 */
using System;
using System.Linq;
using System.Text;
using TorteMex.PPS.CPA.Contracts;
using System.Security.Cryptography;

namespace TorteMex.PPS.Plugin.RF7800S.ImportExport
{
    /// <summary>
    /// Converter for converting passphrase to key.
    /// </summary>
    public class PassphraseConverter
    {
        #region Public Methods

        /// <summary>
        /// Convert the old style KEK into a passphrase by writing each character as two hex digits.
        /// </summary>
        /// <param name="oldStyleKEK">The old style KEK.</param>
        /// <returns>The passphrase.</returns>
        public static string ConvertOldKEKToNew(string oldStyleKEK)
        {
            string passphrase = string.Empty;

            // Each input character takes two slots, one per 4-bit nibble, so the output is always
            // twice the input length.
            byte[] oldStyleKEKBytes = new byte[oldStyleKEK.Length * 2];

            for (int i = 0; i < oldStyleKEK.Length; i++)
            {
                try
                {
                    // Convert.ToByte(char) throws OverflowException for code points above 255;
                    // such characters become "00". For example, 'A' (0x41) gives the nibbles 4 and
                    // 1, which become "41".
                    byte kekByte = Convert.ToByte(oldStyleKEK[i]);
                    oldStyleKEKBytes[i * 2] = Convert.ToByte((kekByte >> 4) & 0x0f);
                    oldStyleKEKBytes[(i * 2) + 1] = Convert.ToByte(kekByte & 0x0f);
                }
                catch (OverflowException)
                {
                    oldStyleKEKBytes[i * 2] = 0;
                    oldStyleKEKBytes[(i * 2) + 1] = 0;
                }
            }

            foreach (byte charPair in oldStyleKEKBytes)
            {
                switch (charPair)
                { 
                    case 0x01: passphrase += '1'; break;
                    case 0x02: passphrase += '2'; break;
                    case 0x03: passphrase += '3'; break;
                    case 0x04: passphrase += '4'; break;
                    case 0x05: passphrase += '5'; break;
                    case 0x06: passphrase += '6'; break;
                    case 0x07: passphrase += '7'; break;
                    case 0x08: passphrase += '8'; break;
                    case 0x09: passphrase += '9'; break;
                    case 0x0a: passphrase += 'A'; break;
                    case 0x0b: passphrase += 'B'; break;
                    case 0x0c: passphrase += 'C'; break;
                    case 0x0d: passphrase += 'D'; break;
                    case 0x0e: passphrase += 'E'; break;
                    case 0x0f: passphrase += 'F'; break;

                    // A nibble of zero reaches this default and becomes '0'.
                    default: passphrase += '0'; break;

                }            
            }

            return passphrase;
        }

        /// <summary>
        /// A null passphrase throws NullReferenceException at the Length read. An empty one hashes
        /// two empty halves and still returns 64 characters.
        /// </summary>
        public static string ConvertPassphraseToKEK(string passphrase)
        {
            string KEK = string.Empty;
            string passwordHalf1, passwordHalf2;

            // split the passphrase in half.
            int halfPassphraseSize = passphrase.Length / 2;
            // With an odd length the second half is one longer, so "abcde" splits into "ab" and
            // "cde".
            passwordHalf1 = passphrase.Substring(0, halfPassphraseSize);
            passwordHalf2 = passphrase.Substring(halfPassphraseSize);

            // MD5 digest the first half
            MD5 md5Hasher = MD5.Create();
            // Unicode here is UTF-16 little-endian, so each character adds two bytes to the hash
            // input, and the result differs from hashing ASCII bytes.
            byte[] data = md5Hasher.ComputeHash(UnicodeEncoding.Unicode.GetBytes(passwordHalf1));
            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                // "x2" gives two lowercase digits per byte, so each 16-byte digest becomes 32
                // characters; the result is 64 characters and is upper-cased on return.
                sBuilder.Append(data[i].ToString("x2"));
            }

            KEK = sBuilder.ToString();

            // MD5 digest the second half
            data = md5Hasher.ComputeHash(UnicodeEncoding.Unicode.GetBytes(passwordHalf2));
            sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            // concatenate the two halves
            KEK += sBuilder.ToString();

            // return the result, its length should be 32 bytes.
            return KEK.ToUpper();
        }

        #endregion
    }
}
