using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Globalization;

namespace TorteMex.PPS.Plugin.RF7800S.ImportExport
{
    /// <summary>
    /// AES through the Rijndael engine using a hex key of 32 or 64 digits. Output is Base64 of the
    /// ciphertext followed by the 16-byte IV.
    /// </summary>
    public class RijndaelAlgorithm : ICipherAlgorithm
    {
        private Rijndael m_rijndaelEngine;
        bool m_keyReady = false;
        // Maintain a local copy of the key value.
        private string m_localKeyCopy = "";

        /// <summary>
        /// Both Encrypt and Decrypt use UTF-8, so text round-trips only between these two methods.
        /// </summary>
        private static Encoding s_encoding = Encoding.UTF8;

        private const string ALGORITHM_NAME = "AES";

        private const int KEY_LENGTH_HEX_128BIT = 32;
        private const int KEY_LENGTH_HEX_256BIT = 64;
        private const int BITS_PER_BYTE = 8;
        private const int HEX_PER_BYTE = 2;
        /// <summary>
        /// AES block size in bytes; Decrypt reads this many trailing bytes back as the IV.
        /// </summary>
        private const int INIT_VECTOR_LENGTH = 16;
        /// <summary>
        /// PKCS7 adds between 1 and 16 bytes, so one full block is the most padding can grow a
        /// message.
        /// </summary>
        private const int MAX_PADDED_BYTES = 16;

        /// <summary>
        /// Simple acceptable key length values for Rijndael key.
        /// </summary>
        private enum KeyLength
        {
            Key16Bytes = 16, // length of 128-bit Rijndael
            Key24Bytes = 24, // support for 192-bit is not needed at this time
            Key32Bytes = 32, // length of 256-bit Rijndael
            /// <summary>
            /// Returned for any unsupported length; ParseHexKeyString treats it as an invalid key.
            /// </summary>
            Key0Bytes = 0, // Used as an error/sentinel value
        }

        public RijndaelAlgorithm()
        {
            // Create an instance of the Rijndael system.  Must set the Key prior to any 
            // cipher operations.  MS defaults the KeySize to 256 bits (32 bytes) and the Key array length is 0 bytes.
            m_rijndaelEngine = Rijndael.Create();

            // Convention for padding algorithm is PCKS-7 (see RFC 2315 for more info).
            // This is the default.
            m_rijndaelEngine.Padding = PaddingMode.PKCS7;
        }

        public RijndaelAlgorithm(string key)
        {
            // Create an instance of the Rijndael system.  Must set the Key prior to any 
            // cipher operations.  MS defaults the KeySize to 256 bits (32 bytes) and the Key array length is 0 bytes.

            m_rijndaelEngine = Rijndael.Create();
            m_rijndaelEngine.Padding = PaddingMode.PKCS7;
            // An invalid key throws here, so a constructed instance with this overload always
            // holds a ready key.
            Key = key;
        }

        #region ICipherAlgorithm Members

        public string Name
        {
            get { return ALGORITHM_NAME; }
        }

        /// <summary>
        /// Determine if the key has been set so the algorithm can perform encryption/decryption.
        /// </summary>
        /// <returns>true if key is ready.</returns>
        public bool IsKeyReady()
        {
            return m_keyReady;
        }

        /// <summary>
        /// Query if the key value represents a valid key for this algorithm.
        /// </summary>
        public bool IsKeyValid(string key)
        {
            bool returnValue = false;

            // Only the length and hex format are checked; the engine's key is left unchanged.
            try
            {
                ParseHexKeyString(key);
                returnValue = true;
            }
            catch (System.ArgumentNullException)
            {
            }
            catch (System.ArgumentException)
            {
            }
            catch (System.FormatException)
            {
            }

            return returnValue;
        }

        /// <summary>
        /// Get the key value.
        /// </summary>
        public string Key
        {
            get
            {
                if (!IsKeyReady())
                {
                    throw new InvalidCipherKeyException("Can not get_Key() if !IsKeyReady().");
                }

                return m_localKeyCopy;
            }
            set
            {
                try
                {
                    // Convert the hex string into a byte stream.
                    byte[] binaryKey;
                    // Parse first, so a bad value throws before the engine is touched and the
                    // previous key stays in the engine, although it is marked not ready.
                    binaryKey = ParseHexKeyString(value);

                    // Set the cipher key.
                    int keySizeInBits = (int)getKeyLength(value) * BITS_PER_BYTE;
                    // The size is set before the key. For example, 64 hex digits gives 32 bytes,
                    // which is 256 bits.
                    m_rijndaelEngine.KeySize = keySizeInBits;
                    m_rijndaelEngine.Key = binaryKey;

                    m_localKeyCopy = value;
                    m_keyReady = true;
                }
                catch (System.ArgumentNullException)
                {
                    m_keyReady = false;
                    m_localKeyCopy = "";
                    throw new InvalidCipherKeyException("Invalid key value for set_Key(value) - null or empty.");
                }
                catch (System.ArgumentException)
                {
                    m_keyReady = false;
                    m_localKeyCopy = "";
                    throw new InvalidCipherKeyException("Invalid key value for set_Key(value) - bad length.");
                }
                catch (System.FormatException)
                {
                    m_keyReady = false;
                    m_localKeyCopy = "";
                    throw new InvalidCipherKeyException("Invalid key value for set_Key(value) - bad format.");
                }
            }
        }

        /// <summary>
        /// Encrypt the source plaintext using Rijndael with the C# encoding of UTF-8.
        /// </summary>
        /// <param name="source">Plaintext string to encrypt.</param>
        /// <returns>The encrypted Cipher string.</returns>
        public string Encrypt(string source)
        {
            // Get the plaintext bytes using UTF-8 encoding.
            byte[] unencryptedBytes = s_encoding.GetBytes(source);

            // Create random initialization vector for hardening data.
            byte[] initializationVector = new byte[INIT_VECTOR_LENGTH];
            // A new random IV is drawn on every call, so encrypting the same text twice gives
            // different output.
            RNGCryptoServiceProvider random = (RNGCryptoServiceProvider)RNGCryptoServiceProvider.Create();
            random.GetBytes(initializationVector);
            m_rijndaelEngine.IV = initializationVector;

            // Set up the cipher instance.
            ICryptoTransform encryptor = m_rijndaelEngine.CreateEncryptor();
            MemoryStream msEncrypt = new MemoryStream();
            CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

            // Encrypt the plaintext.
            csEncrypt.Write(unencryptedBytes, 0, unencryptedBytes.Length);
            // Writes the final padded block; without it the last partial block would be lost.
            csEncrypt.FlushFinalBlock();

            // Copy the IV to the end of the stream.
            msEncrypt.Write(initializationVector, 0, INIT_VECTOR_LENGTH);

            // Convert the encrypted value into a C# string.
            byte[] encryptedBytes = msEncrypt.ToArray();
            msEncrypt.Close();
            csEncrypt.Close();
            string encryptedValue = Convert.ToBase64String(encryptedBytes);

            return encryptedValue;
        }

        /// <summary>
        /// Decrypt the source cipher text using Rijndael and return the UTF-8 plain text .NET string.
        /// </summary>
        /// <param name="source">Cipher text bytes to convert.</param>
        /// <returns>UTF-8 plain text string.</returns>
        public string Decrypt(string source)
        {
            // Decode the encrypted bytes.
            byte[] encryptedBytes = Convert.FromBase64String(source);

            // Get initialization vector in the stream.
            //   Assume that the IV has not been parsed out.
            byte[] initVector = new byte[INIT_VECTOR_LENGTH];
            // Input shorter than 16 bytes gives a negative length and fails on the array access
            // below.
            int encryptedLength = encryptedBytes.Length - INIT_VECTOR_LENGTH;
            int i;
            for (i = 0; i < INIT_VECTOR_LENGTH; i++)
            {
                initVector[i] = encryptedBytes[i + encryptedLength];
            }
            m_rijndaelEngine.IV = initVector;

            // Copy the cipher text into a new array without the IV data.
            byte[] cipherBytes = new byte[encryptedLength];
            System.Array.Copy(encryptedBytes, cipherBytes, encryptedLength);

            // Create a Rijndael decryptor.
            ICryptoTransform cipher = m_rijndaelEngine.CreateDecryptor();
            MemoryStream msCipher = new MemoryStream(cipherBytes);
            CryptoStream csCipher = new CryptoStream(msCipher, cipher, CryptoStreamMode.Read);

            // Get the cipher text.
            byte[] plaintextBytes = new byte[encryptedBytes.Length];
            int plaintextBytesCount = 0;
            try
            {
                // Read until the stream reports no more plaintext.
                int bytesRead;
                while ((bytesRead = csCipher.Read(plaintextBytes, plaintextBytesCount, plaintextBytes.Length - plaintextBytesCount)) > 0)
                {
                    plaintextBytesCount += bytesRead;
                }
            }
            catch (CryptographicException)
            {
                // A wrong key usually shows up as a padding error, which is reported here as a key
                // failure.
                throw new InvalidCipherKeyException("Decryption failed");
            }
            finally
            {
                msCipher.Close();
            }
            csCipher.Close();

            // Convert the encrypted value into a C# string.
            return s_encoding.GetString(plaintextBytes, 0, plaintextBytesCount);
        }

        /// <summary>
        /// Get the maximum arrray size for a cipher text given its plaintext length.
        /// </summary>
        /// <param name="unencryptedLength">Plaintext string length.</param>
        /// <returns>Maximum cipher text length.</returns>
        public uint GetEncryptedLength(uint unencryptedLength)
        {
            // Rough algorithm, assumes zero byte padding overhead.
            uint encryptedLength = (unencryptedLength + (uint)INIT_VECTOR_LENGTH + (uint)MAX_PADDED_BYTES);

            return encryptedLength;
        }
        #endregion
        #region Helper Methods

        /// <summary>
        /// Convert the key value into a binary byte array.
        /// </summary>
        /// <param name="key">HEX string key value.</param>
        /// <returns>Binary byte array.</returns>
        private byte[] ParseHexKeyString(string key)
        {
            // Get the key length from the string.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("Cannot parse empty key string.");
            }
            KeyLength rijndaelKeyLength = getKeyLength(key);
            if (rijndaelKeyLength == KeyLength.Key0Bytes)
            {
                throw new ArgumentException("Key string is invalid length.");
            }

            byte[] keyBytes = new byte[(int)rijndaelKeyLength];
            int i = 0;
            int j = 0;
            // The loop reads pairs of hex digits. With an even length of 32 or 64 it fills exactly
            // 16 or 32 bytes.
            while (i < key.Length)
            {
                // Throws FormatException on a non-hex character, which the callers map to a
                // bad-format key error.
                keyBytes[j] = System.Byte.Parse(key.Substring(i, HEX_PER_BYTE), System.Globalization.NumberStyles.HexNumber);
                i += HEX_PER_BYTE;
                j++;
            }

            return keyBytes;
        }

        /// <summary>
        /// Return the key length enumeration based upon the HEX key length.
        /// </summary>
        /// <param name="hexKey">HEX key value.</param>
        /// <returns>Corresponding AES key length.</returns>
        private KeyLength getKeyLength(string hexKey)
        {
            KeyLength keyLength = KeyLength.Key0Bytes;

            // Any length other than 32 or 64 is rejected, including 48 digits for 192-bit keys.
            switch (hexKey.Length)
            {
                case KEY_LENGTH_HEX_128BIT:
                    keyLength = KeyLength.Key16Bytes;
                    break;

                // IMPORTANT: intentionally not support 24 byte keys for Rijndael.
                // These are AES standard cipher keys where Rijndael supports an arbitrarily
                // length (and width) block and key size.

                case KEY_LENGTH_HEX_256BIT:
                    keyLength = KeyLength.Key32Bytes;
                    break;

                default:
                    keyLength = KeyLength.Key0Bytes;
                    break;
            }

            return keyLength;
        }
        #endregion
    }
}
