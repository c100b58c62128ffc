using System;
using System.Security.Cryptography;
using System.Text;

namespace TorteMex.PPS.Plugin.RF7800S.ImportExport
{
    /// <summary>
    /// Makes random keys as hex strings: the KEKs that KEKForm generates and the keys that MissingKeyDialog adds.
    /// </summary>
    public static class RandomKeyGenerator
    {
        /// <summary>
        /// A random key of the given size, as upper case hex (two digits a byte).
        /// </summary>
        /// <param name="keySizeInBits">The key's size in bits (a multiple of 8).</param>
        public static string GenerateRandomKeyString(int keySizeInBits)
        {
            byte[] key = new byte[keySizeInBits / 8];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(key);
            }
            StringBuilder text = new StringBuilder(key.Length * 2);
            foreach (byte value in key)
            {
                text.Append(value.ToString("X2"));
            }
            return text.ToString();
        }
    }
}
