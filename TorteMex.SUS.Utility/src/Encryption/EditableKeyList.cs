using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using TorteMex.SUS.Utility.Properties;

namespace TorteMex.SUS.Utility.Encryption
{
    public class EditableKeyList : KeyList
    {
        // Default values for Key list.
        readonly private string DefaultPassphrase = String.Empty;
        private const string DefaultKeyTagPrefix = "TK";
        private const string DefaultKeyTagNumber = "001";
        private const string DefaultKeyTag = "TK001";
        readonly private string DefaultKeyValue = "1234567890123456789012345678901234567890123456789012345678901234";
        private const string DefaultKeyAlgorithmType = "mk-256";
        readonly private string DefaultKeyCrc = "0";
        readonly private string DefaultFileName = "keys.skf";

        private string passPhrase;

        // Whether or not the contents of the key list differ from the file on disk.
        private bool contentsDiffer;


        /// <summary>
        /// Gets or sets the current value of the "passPhrase" member variable.
        /// 
        /// Note: This includes both a get and a set.
        /// </summary>
        /// <seealso cref="passPhrase"/>
        public string PassPhrase
        {
            set { passPhrase = value; }
            get { return passPhrase; }
        }

        /// <summary>
        /// Gets the current value of DirtyFlag for this instance of this object.  This parameter
        /// will indicate whether or not the contents of the Keylist have been modified since the
        /// last save operation.  If this parameter returns true, then the Keylist has been modified.
        /// If this parameter returns false, then the Keylist has not been modified since the last
        /// save operation.
        /// 
        /// Note: This includes a get only.
        /// </summary>
        public bool ContentsDifferFromDisk
        {
            get
            {
                bool keyDirtyFlag = false;

                // The key list itself may be dirty from addition of new Keys or deletion of Keys.
                // In addition, the individual keys within the key list may have changed.  Therefore
                // we need to check every key for changes and combine the results with the key list's
                // dirty flag to create a single state for 'dirty flag'.

                foreach (String keyName in dictKeyFromName.Keys)
                {
                    // The cast assumes every entry is an EditableKey; AddKey and FromKeyFile only
                    // ever store EditableKey, but an entry of another Key type would make this
                    // null and throw on the next line.
                    EditableKey editableKey = dictKeyFromName[keyName] as EditableKey;

                    // Use an "or" operation to only set the keyDirtyFlag if one of the keys
                    // has been modified.  Using an "and" operation would clear the keyDirtyFlag
                    // if the last key in the list has been modified, but not any of the keys before it.
                    keyDirtyFlag |= editableKey.KeyEdited;
                }

                // Existing keys never clear the list-level flag: the result is true if the list
                // was added to or removed from, or if any single key reports an edit. A list
                // loaded from disk with no changes returns false.
                return (contentsDiffer ? true : keyDirtyFlag);
            }
        }

        ////
        // All outside accessible methods
        ////

        /// <summary>
        /// This constructor will create a new instance of a KeyList object without having to provide
        /// a PassPhrase or enter an existing file.  If this constructor is called, it will generate a new instance of EditableKeyList,
        /// with ONLY a Key List file being created in a PassPhraseless mode.
        /// 
        /// The new key list will also use the default location and file name for Key Lists.
        ///     
        /// The default file name is:
        /// keys.skf
        /// 
        /// The new list holds a single key with the following fields:
        /// Key Tag: TK001
        /// Key Value: randomly generated
        /// Key CRC: 0
        /// 
        /// The new Key List will also automatically be saved to disk.  If a Key List of this file name already exists, the .NET method will just overwrite
        /// the file with this default file name.
        /// </summary>
        /// <exception cref="System.UnauthorizedAccessException">If the modification or creation of the specified file is denied.</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException">If the directory of the specified file does not exist.</exception>
        public EditableKeyList()
            : base()
        {
            // Indicate that the contents differ from the file on disk because we
            // are creating the defaults now.
            contentsDiffer = true;

            // Create a default pass phrase;
            passPhrase = DefaultPassphrase;

            // Then we generate a new file in "passPhraseless" mode, because no decryption was done upon the file.
            filePath = System.IO.Path.Combine(ApplicationHelper.DefaultSampleDirectory, DefaultFileName);

            // Add a next key with a default value designated.
            AddRandomKey(DefaultKeyAlgorithmType);

            // Now, since we are generating a new file, we JUST save the parameters to disk
            // without prompting to save, and without renaming
            try
            {
                // Saving here clears contentsDiffer again, so a successfully created default list
                // reports no unsaved changes.
                SaveKeysToDisk(filePath);
            }
            catch (UnauthorizedAccessException ex)
            {
                // The path is passed as the message so the caller can show which file could not be
                // written; the cause stays as the inner exception.
                throw new UnauthorizedAccessException(filePath, ex);
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                // Unlike the case above, the original exception is not kept as the inner
                // exception; only the path is reported.
                throw new System.IO.DirectoryNotFoundException(filePath);
            }
        }

        /// <summary>
        /// Constructor used to create an EditableKeyList object from an existing Key File, specified by "path".  The passphrase given by
        /// "passPhrase" will be used to decrypt/encrypt the contents of the Key File as it is read from or written
        /// to the drive respectively.
        /// </summary>
        /// <param name="path">A string containing the full path name of the Key File</param>
        /// <param name="passPhrase">The passPhrase used to decrypt the Key File contents</param>
        public EditableKeyList(String path, String passPhrase)
            : base()
        {
            // Use Base Class to take the existing KeyList from disk.
            FromKeyFile(path, passPhrase);
        }

        /// <summary>
        /// A method to add a default Key value to the end of the current Key list.  The user
        /// can add as many as they wish but the real purpose of this method is to call it as an
        /// onClick_Event handler on a new key button.
        /// 
        /// The name for the new key will default to TK### where ### is three digits.  If a key
        /// with that name exists, the next available number will be found.
        /// 
        /// The algorithm type for the new key will default to mk-256.
        /// </summary>
        /// <returns>The Key added</returns>
        public EditableKey AddDefaultKey()
        {
            String keyName = GetNextKeyName();

            EditableKey key = new EditableKey(keyName,
                                              DefaultKeyValue,
                                              DefaultKeyAlgorithmType,
                                              DefaultKeyCrc,
                                              true);
            key.Value = key.GetRandomKeyString();
            AddKey(key);

            return GetKeyForEdit(key.Name);
        }

        /// <summary>
        /// A method to add a randomly generated Key value to the end of the current Key list.  The user
        /// can add as many as they wish but the real purpose of this method is to call it as an
        /// onClick_Event handler on a new key button.
        /// </summary>
        /// <param name="keyAlrorithmType">the key's algorithum type.</param>
        /// <returns>The Key added</returns>
        public EditableKey AddRandomKey(String keyAlrorithmType)
        {
            String keyName = GetNextKeyName();

            EditableKey key = new EditableKey(keyName,
                                              DefaultKeyValue,
                                              keyAlrorithmType,
                                              DefaultKeyCrc,
                                              true);

            // Generate the random key
            key.Value = key.GetRandomKeyString();
            AddKey(key);

            return GetKeyForEdit(key.Name);
        }

        /// <summary>
        /// Private method to create a unique key name based on ititial key name TK001.
        /// </summary>
        /// <returns>Unique key name</returns>
        private String GetNextKeyName()
        {
            // Always starts the search at TK001, so a new list gets TK001 and each call probes
            // upward from there until it finds an unused name.
            String keyName = DefaultKeyTag;
            while (dictKeyFromName.ContainsKey(keyName))
            {
                // create the next Key Tag and pad the left with 0's
                String numPart = keyName.Replace(DefaultKeyTagPrefix, string.Empty);
                // Works on the digits left after stripping the prefix, so "TK009" gives 9, then
                // 10, and the padded name "TK010". Past 999 the padding adds nothing and names
                // grow to "TK1000". The loop stops at the first free number, so gaps left by
                // removed keys are not reused unless they come before it.
                int num = int.Parse(numPart);
                num++;
                numPart = num.ToString();
                keyName = DefaultKeyTagPrefix + numPart.PadLeft(3, '0');
            }
            return keyName;
        }


        /// <summary>
        /// Adds a Key to the Keylist.
        /// 
        /// Note: Adding a Key will cause the dirty flag to become set.  This means that save will be prompted if the Keylist
        /// is attempted to be closed.
        /// </summary>
        /// <param name="newKey">A Key object to add to the list</param>
        public void AddKey(Key newKey)
        {
            // The key is wrapped in a new EditableKey, so the dictionary holds that new object
            // rather than the one passed in.
            EditableKey editableKey = new EditableKey(newKey);

            // Throws if a key with the same name is already present; names from GetNextKeyName
            // never collide.
            dictKeyFromName.Add(editableKey.Name, editableKey);

            /* This will cause Save as to be prompted rather than save */
            contentsDiffer = true;
        }

        /// <summary>
        /// Removes a Key from the Keylist.
        /// 
        /// Note: Removing a key will cause the dirty flag to become set.  This means that save will be prompted if the Keylist
        /// is attempted to be closed.
        /// </summary>
        /// <param name="keyName">A name of a Key to remove</param>
        public void RemoveKey(string keyName)
        {
            // Removing an unknown name does nothing, but the list is still marked as changed.
            dictKeyFromName.Remove(keyName);

            /* During runtime, If we remove a key, will cause Save as to be prompted rather than save */
            contentsDiffer = true;
        }

        /// <summary>
        /// Returns null when no key has this name.
        /// </summary>
        public EditableKey GetKeyForEdit(String keyName)
        {
            EditableKey key = null;
            if (dictKeyFromName.ContainsKey(keyName))
            {
                key = dictKeyFromName[keyName] as EditableKey;
            }
            return key;
        }

        /// <summary>
        /// Saves the Keylist with all keys and values to a Host Key File 
        /// 
        /// Note: Saving the list will cause the dirty flag to become cleared.
        /// </summary>
        /// <param name="newFilePath">A fullpath and filename to save the Keylist under.</param>
        public void SaveKeysToDisk(String newFilePath)
        {
            // The file is written before filePath and the flag change, so if Save throws, the list
            // keeps its old path and stays marked as changed.
            ToHostFile().Save(newFilePath);

            // Will cause Save to be prompted rather than Save As
            filePath = newFilePath;

            // Clear the dirty flags to indicate that the contents match the file on disk.
            contentsDiffer = false;
            foreach (EditableKey key in dictKeyFromName.Values)
            {
                key.KeyEdited = false;
            }
        }

        /// <summary>
        /// Read the Key List file from disk, decrypt its contents with the pass phrase, and load all of
        /// the keys into the Key List.
        /// </summary>
        public override void FromKeyFile(String path, String passPhrase)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver the document loads without fetching external entities or DTDs named
            // in the file.
            doc.XmlResolver = null;

            /* Clear any stale entries  */
            dictKeyFromName = new Dictionary<String, Key>();

            // Store the file path and the pass phrase for future reference
            this.filePath = path;
            // The passphrase is kept so that later saves encrypt with the same one used to read
            // the file.
            this.passPhrase = passPhrase;

            // test flag file loaded to determine if the file format was passphrase mode or not
            bool fileLoadedProperly = true;
            try
            {
                // Load the document indicated by "path"
                doc.Load(filePath);
            }
            catch (Exception)
            {
                // A load failure is reported to the user instead of thrown, so on this path the
                // list stays empty and its file path is cleared, so a save cannot overwrite the
                // file it failed to read; passPhrase already holds the new value and
                // contentsDiffer is left unchanged.
                MessageBox.Show(Resources.SKFFileNotFound,
                                "SUS",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation,
                                MessageBoxDefaultButton.Button1);
                this.filePath = string.Empty;
                fileLoadedProperly = false;
            }


            if (fileLoadedProperly == true)
            {
                //////
                // Open the Host Key File and grab all the information within.
                //////

                XmlNode rootNode = doc.SelectSingleNode("/keys");
                if (rootNode == null)
                {
                    // A file that parses as XML but lacks a keys root is reported as corrupt
                    // rather than as a passphrase problem.
                    throw new ArgumentException(Resources.SKFFileCorrupt);
                }

                // Create a new decryption engine, and set the key to the KEK generated from the passPhrase
                CRijndaelEngine decryptionEngine = new CRijndaelEngine();
                decryptionEngine.SetKey(ConvertPassphraseToKEK(passPhrase));

                // Decrypt the contents of the node, and store the result in rootNode.InnerXml
                try
                {
                    // The whole inner XML of the root is one encrypted string; decrypting it
                    // replaces the string with the key elements, which must happen before the key
                    // nodes can be selected.
                    rootNode.InnerXml = decryptionEngine.Decrypt(rootNode.InnerXml);
                }
                catch
                {
                    // Most likely see decryption error because the file isn't in PassPhrase mode or wrong passphrase.
                    throw new InvalidPassPhraseException();
                }

                // Get all the nodes we are looking for with the tag, algo, tek, codes
                XmlNodeList nodeList = rootNode.SelectNodes(Xml2NodeKey);

                // Extract the tag, algo, tek, codes from the key
                foreach (XmlNode node in nodeList)
                {
                    XmlElement element = node as XmlElement;
                    string tag = element.GetAttribute(Xml2AttrTag);
                    string type = element.GetAttribute(Xml2AttrAlgo);
                    string tek = element.GetAttribute(Xml2AttrTek);
                    // Missing attributes come back as empty strings, not null.
                    string crc = element.GetAttribute("crc");

                    // Create a new key based on the extracted tag, algo, tek, codes
                    // and place it into the key list.
                    EditableKey key = new EditableKey(tag,
                                                      tek,
                                                      type,
                                                      crc,
                                                      false);

                    // Add the key to the current Key List
                    dictKeyFromName.Add(tag, key);
                }

                // Clear the dirty flag to indicate that the contents match the file on disk.
                contentsDiffer = false;
            }
        }

        /// <summary>
        /// Converts the data in this Key List to an XML document.
        /// </summary>
        private XmlDocument ToHostFile()
        {
            XmlDocument doc = new XmlDocument();

            // Create a node to hold XML data for all the keys in the Key List
            XmlNode mainNode = doc.CreateElement(Xml2NodeKeys);

            // Build XML data for each key in the list that can be written to the XML element in memory
            foreach (Key envelope in dictKeyFromName.Values)
            {
                XmlNode keyNode = doc.CreateElement(Xml2NodeKey);

                XmlAttribute xmlTag = doc.CreateAttribute(Xml2AttrTag);
                xmlTag.Value = envelope.Name;
                keyNode.Attributes.Append(xmlTag);

                XmlAttribute xmlAlgo = doc.CreateAttribute(Xml2AttrAlgo);
                xmlAlgo.Value = envelope.AlgoType;
                keyNode.Attributes.Append(xmlAlgo);

                XmlAttribute xmlTek = doc.CreateAttribute(Xml2AttrTek);
                xmlTek.Value = envelope.Value;
                keyNode.Attributes.Append(xmlTek);

                XmlAttribute xmlCrc = doc.CreateAttribute("crc");
                xmlCrc.Value = envelope.CRC;
                keyNode.Attributes.Append(xmlCrc);

                mainNode.AppendChild(keyNode);
            }

            // Now we need to encrypt the whole XML block containing all this
            // key information and spit out the data in a file.
            CRijndaelEngine encryptionEngine = new CRijndaelEngine();
            // Uses the passphrase as it is at save time, so changing PassPhrase before saving
            // re-encrypts the file under the new one.
            encryptionEngine.SetKey(ConvertPassphraseToKEK(passPhrase));
            // The key elements are replaced by their encrypted text before the root is attached,
            // so the saved file holds only the keys root with ciphertext inside. FromKeyFile
            // reverses exactly this step.
            mainNode.InnerXml = encryptionEngine.Encrypt(mainNode.InnerXml);

            doc.AppendChild(mainNode);
            return doc;
        }
    }
}
