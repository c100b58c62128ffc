using System;
using TorteMex.SUS.Utility.Properties;
using System.Xml;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
namespace TorteMex.SUS.Utility.Encryption
{
    /// <summary>
    /// This class represents a list of keys we have read in from a key distribution file (KDF) that can be 
    /// loaded into our application.  These are the keys that a user can use for encryption/decryption.  It
    /// handles loading the keys from the file (either encrypted or not encrypted)
    /// </summary>
    public class KeyList
    {
        #region Member Variables
		/// <summary>
		/// The Plan Element of the Key Admin File
		/// </summary>
		protected const string XmlKgaPlanNode = "KGAPlan";
		/// <summary>
		/// The shares of the Key Admin Files
		/// </summary>
        protected const string XmlNodeKeyShare = "KeyShare";
		/// <summary>
		/// Encryption Element of Key Admin File
		/// </summary>
        protected const string XmlAttrEncryption = "encryption";
		/// <summary>
		/// Encryption Value of "plaintext"
		/// </summary>
		protected const string XmlAttrEncryptionPlainText = "plaintext";
		/// <summary>
		/// Version Attribute within Plan Element
		/// </summary>
        protected const string XmlAttrVersion = "version";
		/// <summary>
		/// Version Attribute Values
		/// </summary>
        protected const string XmlValueVersion = "1.2";
		/// <summary>
		/// The KeyPack Node of a V1 Key Admin File
		/// </summary>
        protected const string XmlNodeKeyPack = "KeyPack";
		/// <summary>
		/// The Node for the Keys Ring Collections within the Key Pack
		/// </summary>
        protected const string XmlNodeKeysRing = "KeyRing";
		/// <summary>
		/// The XPath selecting the Citadel, Citadel II and AES256 Keys
		/// </summary>
		protected const string XPathInterestingKeyString = "*[name()='Citadel' or name()='CitadelII' or name()='AES256']";
		/// <summary>
		/// The Name of the Citadel II Node within the KDF
		/// </summary>
		protected const string XmlCitadelIINodeKeyName = "CitadelII";
		/// <summary>
		/// The Name for the Citadel Node within the KDF
		/// </summary>
		protected const string XmlCitadelINodeKeyName = "Citadel";
		/// <summary>
		/// The Name of the AES256 Node within the KDF
		/// </summary>
		protected const string XmlAES256NodeKeyName = "AES256";
		/// <summary>
		/// The Name Attribute Within any Key for the KDF
		/// </summary>
        protected const string XmlAttrName = "name";
		/// <summary>
		/// The Value Attribute Within any Key for the KDF
		/// </summary>
        protected const string XmlAttrValue = "value";
		/// <summary>
		/// The CRC Attribute within any Key for the KDF
		/// </summary>
		protected const string XmlAttrCrc = "crc";
		/// <summary>
		/// Algorithm type for a Citadel II Key
		/// </summary>
		protected const string XmlValueCitadelIIAlgoType = "mk-256";
		/// <summary>
		/// Algorithm type for a Citadel Key
		/// </summary>
		protected const string XmlValueCitadelIAlgoType = "mk-128";
		/// <summary>
		/// Algorithm type for AES256
		/// </summary>
		protected const string XmlValueAES256AlgoType = "aes-256";
		/// <summary>
		/// The Key Element within a Version 2 Key Distribution File
		/// </summary>
        protected const string Xml2NodeKey = "key";
		/// <summary>
		/// The Tag Attribute Within a Key Element for a Version 2 KDF
		/// </summary>
        protected const string Xml2AttrTag = "tag";
		/// <summary>
		/// The Algorithm type Attribute for a KeyElement for a Version 2 KDF
		/// </summary>
        protected const string Xml2AttrAlgo = "algo";
        /// <summary>
        /// The attribute that carries the key value in the list built by ToRadioList.
        /// </summary>
        protected const string Xml2AttrTek = "tek";
		/// <summary>
		/// The CRC Attributes for a Key Element for a Version 2 KDF
		/// </summary>
		protected const string Xml2AttrCrc = "crc";
		/// <summary>
		/// The Key Element for a Version 2 Key Distribution File
		/// </summary>
        protected const string Xml2NodeKeys = "keys";
		/// <summary>
		/// Root Element for Keys
		/// </summary>
        protected const string Xml2Root = "root";
		/// <summary>
		/// The Separator Between Xml XPath Positions
		/// </summary>
        protected const string PathSeparator = "/";
		/// <summary>
		/// Format for Hex Digit Output
		/// </summary>
		protected const string HexByteFormatter = "x2";
		/// <summary>
		/// Suffix for a Citadel Key
		/// </summary>
		protected const string CitadelINameSuffix = "-C1";
		/// <summary>
		/// Suffix for a Citadel II Key
		/// </summary>
		protected const string CitadelIINameSuffix = "-C2";
		/// <summary>
		/// Suffix for an AES256 Key
		/// </summary>
		protected const string AES256NameSuffix = "-A2";
		/// <summary>
		/// Member for dictionary of Keys
		/// </summary>
		protected System.Collections.Generic.Dictionary<string, Key> dictKeyFromName;
		/// <summary>
		/// Path of Where the Keys Are Located
		/// </summary>
		protected string filePath;
        #endregion

        #region Properties

		/// <summary>
		/// Gets or sets the file path of the key file.
		/// </summary>
		/// <value>The file path of the key file.</value>
		public string FilePath
		{
			get { return filePath; }
			set { filePath = value; }
		}
        #endregion

        #region Constructor/Destructor
		/// <summary>
		/// Initializes a new instance of the <see cref="KeyList"/> class.
		/// </summary>
		public KeyList()
		{
			this.dictKeyFromName = new System.Collections.Generic.Dictionary<string, Key>();
			this.filePath = string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="KeyList"/> class.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="passPhrase">The pass phrase.</param>
		public KeyList(string path, string passPhrase)
			: this()
		{
			// this() runs first, so the dictionary exists before loading.
			this.FromKeyFile(path, passPhrase);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="KeyList"/> class.
		/// </summary>
		/// <param name="otherKeyList">The other key list.</param>
		public KeyList(KeyList otherKeyList)
		{
			// A new dictionary, so adding or removing keys in either list does not change the
			// other.
			this.dictKeyFromName = new System.Collections.Generic.Dictionary<string, Key>(otherKeyList.dictKeyFromName);
			this.filePath = otherKeyList.filePath;
		}
        #endregion

        #region Public Methods

		/// <summary>
		/// Gets the key names.
		/// </summary>
		/// <returns></returns>
		public virtual System.Collections.Generic.List<string> GetKeyNames()
		{
			// Returns a new list, so callers can change it without affecting the key list.
			System.Collections.Generic.List<string> newChannels = new System.Collections.Generic.List<string>();

			foreach (string key in this.dictKeyFromName.Keys)
			{
				newChannels.Add(key);
			}

			return newChannels;
		}

		/// <summary>
		/// Converts the current collection of keys to a list of XmlNodes that can be used to bind to
		/// the encryption key list.
		/// </summary>
		/// <returns></returns>
		public virtual System.Xml.XmlNodeList ToRadioList()
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			System.Xml.XmlNode retvalParent = doc.CreateElement(Xml2Root);

			foreach (Key key in this.dictKeyFromName.Values)
			{
				System.Xml.XmlNode keyNode = doc.CreateElement(Xml2NodeKey);

				System.Xml.XmlAttribute attTag = doc.CreateAttribute(Xml2AttrTag);
				attTag.Value = key.Name;
				keyNode.Attributes.Append(attTag);

				System.Xml.XmlAttribute attAlgo = doc.CreateAttribute(Xml2AttrAlgo);
				attAlgo.Value = key.AlgoType;
				keyNode.Attributes.Append(attAlgo);

				System.Xml.XmlAttribute attTek = doc.CreateAttribute(Xml2AttrTek);
				attTek.Value = key.Value;
				keyNode.Attributes.Append(attTek);

				System.Xml.XmlAttribute attCRC = doc.CreateAttribute(Xml2AttrCrc);
				attCRC.Value = key.CRC;
				keyNode.Attributes.Append(attCRC);

				retvalParent.AppendChild(keyNode);
			}

			doc.AppendChild(retvalParent);

			// The nodes still belong to the document created here. The order follows the
			// dictionary's enumeration.
			return retvalParent.ChildNodes;
		}

		/// <summary>
		/// Loads the keys from the key file.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="passPhrase">The pass phrase.</param>
		public virtual void FromKeyFile(string path, string passPhrase)
		{
			System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
			// With no resolver the parser does not fetch external DTDs or entities that the file
			// refers to.
			xmldoc.XmlResolver = null;
            // The path is stored before loading, so FilePath keeps it even when the load fails.
            this.filePath = path;
			try
			{
				xmldoc.Load(path);
			}
			catch
			{
				// Every load failure, including malformed XML, is reported as file-not-found.
				throw new ArgumentException(Resources.KDFFileNotFound);
			}

			System.Xml.XmlNode xNodePlan = xmldoc.SelectSingleNode(PathSeparator + KeyList.XmlKgaPlanNode);

			if (xNodePlan == null)
			{
				throw new ArgumentException(Resources.KDFFileCorrupt);
			}

			System.Xml.XmlAttribute xAttrVersion = xNodePlan.Attributes[KeyList.XmlAttrVersion];

			if (xAttrVersion == null)
			{
				throw new ArgumentException(Resources.KDFFileMissingVersionInfo);
			}

			// The version must match exactly; any other version string is rejected.
			if (xAttrVersion.Value != KeyList.XmlValueVersion)
			{
				throw new ArgumentException(Resources.KDFFileVersionIncorrect);
			}

			System.Xml.XmlNode xNodeKeyShare = xmldoc.SelectSingleNode(PathSeparator + KeyList.XmlKgaPlanNode + PathSeparator + KeyList.XmlNodeKeyShare);

			if (xNodeKeyShare == null)
			{
				throw new ArgumentException(Resources.KDFFileMissingKeyShare);
			}

			System.Xml.XmlAttribute xAttrEncryption = xNodeKeyShare.Attributes[KeyList.XmlAttrEncryption];
			bool doEncryption = true;
			// Only an exact "plaintext" value skips decryption; a missing or different encryption
			// attribute is treated as encrypted, so the pass phrase is needed.
			if (xAttrEncryption != null && xAttrEncryption.Value == XmlAttrEncryptionPlainText)
			{
				doEncryption = false;
			}

			System.Xml.XmlNodeList keyPackList = null;

			if (doEncryption)
			{
				// decrypt the file
				CRijndaelEngine engine = new CRijndaelEngine();
				// The pass phrase is only read on this branch, so a plaintext file loads with any
				// pass phrase, null included.
				engine.SetKey(this.ConvertPassphraseToKEK(passPhrase));
				string decStr = string.Empty;

				try
				{
					decStr = engine.Decrypt(xNodeKeyShare.InnerText);
				}
				catch
				{
					// Any decryption failure is reported as a wrong pass phrase.
					throw new InvalidPassPhraseException();
				}

				System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
				xdoc.XmlResolver = null;
				// This parse is outside the try above, so decrypted text that isn't XML throws an
				// XmlException rather than InvalidPassPhraseException.
				xdoc.LoadXml(decStr);
				// On the encrypted path the key packs are the children of the decrypted document's
				// root. On the plaintext path they are the KeyShare's own children.
				keyPackList = xdoc.DocumentElement.ChildNodes;
			}
			else
			{
				keyPackList = xNodeKeyShare.ChildNodes;
			}

			bool foundKeyAttrName = false;

			foreach (System.Xml.XmlNode xNodeKeyPack in keyPackList)
			{
				//### ALL:  Only allowing 200 keys to be loaded via the dictionary.
				if (this.dictKeyFromName.Count >= 200)
				{
					break;
				}

				if (xNodeKeyPack.Name != KeyList.XmlNodeKeyPack)
				{
					continue;
				}

				foreach (System.Xml.XmlNode xNodeKeyRing in xNodeKeyPack.ChildNodes)
				{
					if (xNodeKeyRing.Name != KeyList.XmlNodeKeysRing)
					{
						continue;
					}

					System.Xml.XmlNodeList keyNodeList = xNodeKeyRing.SelectNodes(XPathInterestingKeyString);

					List<System.Xml.XmlNode> list = new List<XmlNode>();
					foreach (object o in keyNodeList)
					{
						System.Xml.XmlNode kNode = (System.Xml.XmlNode)o;
						list.Add(kNode);
					}
					// The order is AES256, then Citadel, then CitadelII. It decides which keys of
					// a ring get in when the 200-key limit is reached partway through.
					list.Sort(CompareKeysByName);

					foreach (System.Xml.XmlNode xNodeKeyAttr in list)
					{
						System.Xml.XmlNode xNodeKey = xNodeKeyAttr;
						try
						{
							// The name comes from the enclosing KeyRing, not the key element. The
							// suffix added below keeps the ring's algorithms apart, but a later
							// ring with the same name overwrites the earlier entries.
							string keyName = xNodeKeyRing.Attributes.GetNamedItem(XmlAttrName).Value;
							// Value and crc are child elements here, not attributes. If either is
							// missing, the resulting exception is caught below and only this key
							// is skipped.
							string keyValue = xNodeKey.SelectSingleNode(XmlAttrValue).InnerText;
							string keyCRC = xNodeKey.SelectSingleNode(XmlAttrCrc).InnerText;
							
							string keyType = XmlValueCitadelIIAlgoType;

							switch (xNodeKey.Name)
							{
								case XmlCitadelINodeKeyName:
									keyName += CitadelINameSuffix;
									keyType = XmlValueCitadelIAlgoType;
									break;
								case XmlCitadelIINodeKeyName:
									keyName += CitadelIINameSuffix;
									keyType = XmlValueCitadelIIAlgoType;
									break;
								case XmlAES256NodeKeyName:
									keyName += AES256NameSuffix;
									keyType = XmlValueAES256AlgoType;
									break;
							} // end switch

							Key newKey = new Key(keyName, keyValue, keyType, keyCRC);

							this.dictKeyFromName[newKey.Name] = newKey;
							foundKeyAttrName = true;

							//### ALL:  Only allowing 200 keys to be loaded via the dictionary.
							if (this.dictKeyFromName.Count >= 200)
							{
								break;
							}
						}
						catch (System.Exception)
						{
							// just skip any key that has issues, and keep going
						}
					} // end foreach key

					//### ALL:  Only allowing 200 keys to be loaded via the dictionary.
					if (this.dictKeyFromName.Count >= 200)
					{
						break;
					}
					
				} // end foreach keyring

			}

			// This is set even when a key only replaced an existing entry. It stays false only if
			// no key element yielded a value and a crc.
			if (!foundKeyAttrName)
			{
				throw new NoValidKeysFoundException();
			}
		}

		/// <summary>
		/// Orders AES256 first, then Citadel, then CitadelII. Equal names compare as 0.
		/// </summary>
		private static int CompareKeysByName(XmlNode x, XmlNode y)
		{
			int retval = 0;

			string strXname = x.Name;
			string strYname = y.Name;

			if (strXname.Equals(strYname))
			{
				retval = 0;
			}
			else if (strXname.Equals(XmlAES256NodeKeyName))
			{
				retval = -1;
			}
			else if (strYname.Equals(XmlAES256NodeKeyName))
			{
				retval = 1;
			}
			else if (strXname.Equals(XmlCitadelIINodeKeyName))
			{
				retval = 1;
			}
			else if (strYname.Equals(XmlCitadelIINodeKeyName))
			{
				retval = -1;
			}
			else if (strXname.Equals(XmlCitadelINodeKeyName))
			{
				if (strYname.Equals(XmlAES256NodeKeyName))
				{
					retval = 1;
				}
				else if(strYname.Equals(XmlCitadelIINodeKeyName))
				{
					retval = -1;
				}
				else
				{
					retval = 0;
				}
			}

			return retval;
		}

		/// <summary>
		/// Clears the key list.
		/// </summary>
		public virtual void Clear()
		{
			this.dictKeyFromName.Clear();
		}

		/// <summary>
		/// Gets the key.
		/// </summary>
		/// <param name="keyName">Name of the key.</param>
		/// <returns></returns>
		public virtual Key GetKey(string keyName)
		{
			// Throws KeyNotFoundException for a name that was not loaded. Names carry the -C1, -C2
			// or -A2 suffix.
			return this.dictKeyFromName[keyName];
		}
        #endregion

        #region Private Methods

		/// <summary>
		/// Converts the passphrase into a key encryption key made of the MD5 hashes of its two halves
		/// </summary>
		/// <param name="passphrase">Password</param>
		/// <returns>Upper case hex string of the two hashes</returns>
		protected string ConvertPassphraseToKEK(string passphrase)
		{
			string retval = string.Empty;

			// Split the passphrase into two halves
			string pass1, pass2;
			// For an odd length the second half gets the extra character: "abcde" splits into "ab"
			// and "cde".
			int passphraselen = passphrase.Length / 2;
			pass1 = passphrase.Substring(0, passphraselen);
			pass2 = passphrase.Substring(passphraselen);

			MD5 hasher = MD5.Create();
			// Each half is hashed as UTF-16LE bytes; each 16-byte MD5 gives 32 hex characters, so
			// the result is 64 upper-case hex characters.
			byte[] pass1hash = hasher.ComputeHash(Encoding.Unicode.GetBytes(pass1));
			StringBuilder sb = new StringBuilder();

			for (int b = 0; b < pass1hash.Length; b++)
			{
				sb.Append(pass1hash[b].ToString(HexByteFormatter));
			}

			retval = sb.ToString();

			byte[] pass2hash = hasher.ComputeHash(Encoding.Unicode.GetBytes(pass2));
			sb = new StringBuilder();
			for (int b = 0; b < pass2hash.Length; b++)
			{
				sb.Append(pass2hash[b].ToString(HexByteFormatter));
			}

			retval += sb.ToString();
			return retval.ToUpper();
		}
        #endregion
    }
}
