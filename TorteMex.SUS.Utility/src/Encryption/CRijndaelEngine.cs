using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TorteMex.SUS.Utility.Encryption
{
	/// <summary>
	/// Encrypts and decrypts strings with Rijndael (AES) in CBC mode. The key is a hex string
	/// (64 digits for a 256-bit key); until SetKey is called the engine uses its own default key,
	/// which was made fresh for this code base. Encrypt returns base 64 text of a random IV
	/// followed by the cipher text of the UTF-8 bytes.
	/// </summary>
	public class CRijndaelEngine
	{
		private const string DefaultKey = "35F081FADB832552C6A73DBB3126E4A0AF3EA0D01DCC4A71854B7A6738B4C5F3";
		private byte[] key;

		public CRijndaelEngine()
		{
			SetKey(DefaultKey);
		}

		public void SetKey(string hexKey)
		{
			byte[] keyBytes = new byte[hexKey.Length / 2];
			for (int i = 0; i < keyBytes.Length; i++)
			{
				keyBytes[i] = Convert.ToByte(hexKey.Substring(i * 2, 2), 16);
			}
			key = keyBytes;
		}

		public string Encrypt(string plainText)
		{
			using (Rijndael rijndael = Rijndael.Create())
			{
				rijndael.Key = key;
				rijndael.GenerateIV();
				MemoryStream output = new MemoryStream();
				output.Write(rijndael.IV, 0, rijndael.IV.Length);
				using (CryptoStream cryptoStream = new CryptoStream(output, rijndael.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
					cryptoStream.Write(plainBytes, 0, plainBytes.Length);
				}
				return Convert.ToBase64String(output.ToArray());
			}
		}

		/// <summary>
		/// Throws when the text is not base 64, or when the key is not the one it was encrypted
		/// with (the padding check fails).
		/// </summary>
		public string Decrypt(string cipherText)
		{
			byte[] cipherBytes = Convert.FromBase64String(cipherText);
			using (Rijndael rijndael = Rijndael.Create())
			{
				rijndael.Key = key;
				byte[] iv = new byte[rijndael.BlockSize / 8];
				Array.Copy(cipherBytes, iv, iv.Length);
				rijndael.IV = iv;
				using (ICryptoTransform decryptor = rijndael.CreateDecryptor())
				{
					byte[] plainBytes = decryptor.TransformFinalBlock(cipherBytes, iv.Length, cipherBytes.Length - iv.Length);
					return Encoding.UTF8.GetString(plainBytes);
				}
			}
		}
	}
}
