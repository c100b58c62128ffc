using System;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Represents how CSAR should expose a key type.
    /// </summary>
    [Serializable]
    public class SupportedKeyType : ISupportedKeyType
    {
        /// <summary>
        /// Defaults parity to None.
        /// </summary>
        public SupportedKeyType(TEKType type, string keyName, string keyDisplayName, string keyPrefix, SupportedKeyState keyEnabled, int keyBits, int keyRadix, int keyCRC, string keyCharacters) :
            this(type, keyName, keyDisplayName, keyPrefix, keyEnabled, keyBits, keyRadix, keyCRC, keyCharacters, SupportedKeyParity.None, false, false, false)
        { } 

        /// <summary>
        /// Defaults stay enabled to false.
        /// </summary>
        public SupportedKeyType(TEKType type, string keyName, string keyDisplayName, string keyPrefix, SupportedKeyState keyEnabled, int keyBits, int keyRadix, int keyCRC, string keyCharacters, SupportedKeyParity keyParity) :
            this(type, keyName, keyDisplayName, keyPrefix, keyEnabled, keyBits, keyRadix, keyCRC, keyCharacters, keyParity,false,false,false)
        { }
        
        /// <summary>
        /// Filled only through AddSupportedItem and AddSupportedItems; the list is never replaced,
        /// so references returned by SupportedItems stay live.
        /// </summary>
        private List<string> supportedItems = new List<string>();
        /// <summary>
        /// Starts empty so the getter never returns null before Prefix is first assigned.
        /// </summary>
        private string m_prefix = string.Empty;

        /// <summary>
        /// Full constructor; the shorter overloads pass false for stayEnabled, userModified and
        /// systemModified, and the nine-argument one also passes SupportedKeyParity.None.
        /// </summary>
        public SupportedKeyType(TEKType type, string keyName, string keyDisplayName, string keyPrefix, SupportedKeyState keyEnabled, int keyBits, int keyRadix, int keyCRC, string keyCharacters, SupportedKeyParity keyParity, bool stayEnabled, bool userModified, bool systemModified)
        {
            this.TEKType = type;
            this.Name = keyName;
            this.DisplayName = keyDisplayName;
            // Assigned through the Prefix setter, so a prefix longer than four characters is cut
            // here too, and a null keyPrefix throws.
            this.Prefix = keyPrefix;
            this.Enabled = keyEnabled;
            this.Bits = keyBits;
            this.Radix = keyRadix;
            this.CRC = keyCRC;
            this.AllowedCharacters = keyCharacters;
            this.Parity = keyParity;
            this.StayEnabled = stayEnabled;
            this.UserModified = userModified;
            this.SystemModified = systemModified;
        }

        #region ISupportedKeyType Members

        /// <summary>
        /// The TEK type.
        /// </summary>
        public TEKType TEKType
        {
            get;
            set;
        }

        /// <summary>
        /// I.E. STANDARD, TRANSITION_FIRST, TRANSITION_LAST
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// I.E. User Defined KEY, TRANSITION - FIRST, TRANSITION - LAST
        /// </summary>
        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Truncated to a maximum of 4 characters
        /// </summary>
        public string Prefix
        {
            get
            {
                return m_prefix;
            }
            set
            {
                // A null value throws on Length; values of four characters or fewer are stored
                // unchanged.
                if (value.Length > 4)
                {
                    // Keeps the first four characters, so "ABCDEF" is stored as "ABCD".
                    value = value.Substring(0, 4);
                }
                m_prefix = value;
            }
        }

        /// <summary>
        /// Available, Unavailable, True by Default, False by Default
        /// </summary>
        public SupportedKeyState Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// if true keeps in list any previously enabled key types even if new device does not support, use cache instead
        /// </summary>
        public bool StayEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Not True Digits
        /// </summary>
        public int Bits
        {
            get;
            set;
        }

        /// <summary>
        /// 10 decimal, 16 hex
        /// </summary>
        public int Radix
        {
            get;
            set;
        }

        public int CRC
        {
            get;
            set;
        }

        /// <summary>
        /// Comma separated radix 16 based: 30-FF
        /// </summary>
        public string AllowedCharacters
        {
            get;
            set;
        }

        /// <summary>
        /// Odd or Even
        /// </summary>
        public SupportedKeyParity Parity
        {
            get;
            set;
        }

        /// <summary>
        /// true when customized
        /// </summary>
        public bool UserModified
        {
            get;
            set;
        }

        /// <summary>
        /// true when customized automatically by system, as required by reasons meaning caching was insufficient, in anycase not cached for next use
        /// </summary>
        public bool SystemModified
        {
            get;
            set;
        }

        /// <summary>
        /// Copies the passed keyType, not this instance; the returned object has its own
        /// supported-items list holding the same strings.
        /// </summary>
        public object Clone(ISupportedKeyType keyType)
        {
            // Prefix goes through the setter again, so the clone's prefix is at most four
            // characters even if keyType returns a longer one.
            SupportedKeyType clone = new SupportedKeyType(keyType.TEKType, keyType.Name, keyType.DisplayName, keyType.Prefix, keyType.Enabled, keyType.Bits, keyType.Radix, keyType.CRC, keyType.AllowedCharacters, keyType.Parity, keyType.StayEnabled, keyType.UserModified, keyType.SystemModified);
            foreach (string item in keyType.SupportedItems)
            {
                clone.AddSupportedItem(item);
            }
            return clone;
        }

        public List<string> SupportedItems
        {
            get { return supportedItems; }
        }

        /// <summary>
        /// Duplicates and null are not checked, so the same item can be added more than once.
        /// </summary>
        public void AddSupportedItem(string itemAsString)
        {
            supportedItems.Add(itemAsString);
        }

        /// <summary>
        /// Appends in order after the current items; a null list throws.
        /// </summary>
        public void AddSupportedItems(List<string> items)
        {
            foreach (string item in items)
            {
                supportedItems.Add(item);
            }
        }
        #endregion
    }
}
