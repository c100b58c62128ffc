namespace TorteMex.PPS.Plugin.RF7800S.ImportExport
{
    /// <summary>
    /// Interface for a client to use cipher algorithms and get some related information.
    /// </summary>
    public interface ICipherAlgorithm
    {
        string Name { get; }
        /// <summary>
        /// Encrypt and Decrypt need a ready key.
        /// </summary>
        bool IsKeyReady();
        /// <summary>
        /// Checks the format of the given key only and does not change the current key.
        /// </summary>
        bool IsKeyValid(string key);
        /// <summary>
        /// The getter throws when no key is ready. The setter throws on an invalid key and leaves
        /// the key not ready.
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// Encrypt an plain text string.
        /// </summary>
        /// <param name="source">C# encoded UTF-8 string.</param>
        /// <returns>Encrypted string</returns>
        string Encrypt(string source);

        /// <summary>
        /// Decrypt an encrypted string using the current key.
        /// </summary>
        /// <returns>Decrypted plaintext string.</returns>
        string Decrypt(string source);

        /// <summary>
        /// Get the maximum length of an encrypted string given the plaintext value.
        /// </summary>
        /// <param name="unencryptedLength">Plaintext length.</param>
        /// <returns>Simple maximum length of the encrypted text (the cipher text).</returns>
        uint GetEncryptedLength(uint unencryptedLength);
    }
}
