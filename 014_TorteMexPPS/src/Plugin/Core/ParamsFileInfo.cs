using System;
using System.Collections.Generic;
using TorteMex.PPS.Core.Contracts;
using System.Xml;
using System.Reflection;
using System.Drawing.Design;
using TorteMex.PPS.CPA.Contracts;
using System.Collections;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Identifies information from a waveform parameters file.
    /// </summary>
    public class ParamsFileInfo
    {
        #region Data

        /// <summary>
        /// Identifies the owner of this waveform type.
        /// </summary>
        private IAbstractWaveformManager m_owner;

        /// <summary>
        /// The parameters file.
        /// </summary>
        private string m_file;

        /// <summary>
        /// The radio ID as identified by the parameters file.
        /// </summary>
        private string m_radioId;

        /// <summary>
        /// The radio type that is bound to this file.
        /// </summary>
        private List<Type> m_radioTypes = new List<Type>();

        /// <summary>
        /// The entries that are composed of the file.
        /// </summary>
        private ParamsFileEntryCollection m_entries;

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of the ParamsFileInfo class.
        /// </summary>
        /// <param name="owner">Identifies the owner of this waveform information.</param>
        /// <param name="file">The waveform parameters file.</param>
        public ParamsFileInfo(IAbstractWaveformManager owner, string file)
        {
            // Save the identifiers
            m_owner = owner;
            // Loading runs in the constructor. A malformed or unreadable file throws from here,
            // and no ParamsFileInfo is produced.
            m_file = file;

            // Instantiate the entry collection.
            m_entries = new ParamsFileEntryCollection(this);
            
            // Perform loading.
            Load();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Identifies the waveform manager to which this file is associated.
        /// </summary>
        public IAbstractWaveformManager Owner
        {
            get { return m_owner; }
        }

        /// <summary>
        /// Gets the current parameters file being monitored.
        /// </summary>
        public string File
        {
            get { return m_file; }
        }

        /// <summary>
        /// Gets the array of waveform radio types the waveform manager
        /// is supporting as identified by the parameters file.
        /// </summary>
        public Type[] RadioTypes
        {
            // Returns a copy, so callers cannot change the list that was resolved from the file.
            get { return m_radioTypes.ToArray(); }
        }

        /// <summary>
        /// Gets the name of the radio identified by this file.
        /// </summary>
        public string RadioId
        {
            get { return m_radioId; }
        }

        /// <summary>
        /// Gets the parameter file entries that have been inserted into the
        /// parameters file.  This may indicate the list of parameters that
        /// reside in the parameters file that may be of interest to the caller.
        /// If you need to know the actual structure of the parameters file, then
        /// you should manually read the file's content.
        /// </summary>
        public ParamsFileEntryCollection Entries
        {
            get { return m_entries; }
        }

        #endregion

        #region File Monitoring

        /// <summary>
        /// Fills RadioTypes, RadioId and Entries from the file. It is called once from the
        /// constructor, and results are appended rather than replaced.
        /// </summary>
        protected virtual void  Load()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver set, external DTDs and entities named in the file are not fetched.
            doc.XmlResolver = null;
            doc.Load(m_file);

            // Look for the root parameter file element.
            XmlElement paramsElement = (XmlElement)doc.SelectSingleNode("/params");

            // Check for the root element.
            if (paramsElement == null)
            {
                throw new XmlException("The root 'params' element is missing.");
            }

            // Attribute the radio type.
            XmlAttribute radioTypeAttribute = paramsElement.Attributes["radioType"];

            // Check for the radio type attribute.
            if (radioTypeAttribute == null)
            {
                throw new XmlException("The 'radioType' attribute is missing from the 'params' element.");
            }

            // Get the radio type names to resolve.
            string[] radioTypeNames = radioTypeAttribute.Value.Split(';');

            // Get or initialize the assembly names for the radio types.
            string[] radioTypeAssemblies;
            // The optional radioTypeAssemblies attribute is split on ';' the same way as
            // radioType. Its items pair with the type names by position.
            XmlAttribute radioTypeAssemblyAttribute = paramsElement.Attributes["radioTypeAssemblies"];
            if (radioTypeAssemblyAttribute != null)
            {
                radioTypeAssemblies = radioTypeAssemblyAttribute.Value.Split(';');
            }

            // If they don't exist, then let's assume that the name of the assembly is the same
            // as the namespace of the type.
            else
            {
                List<string> assemblies = new List<string>();
                foreach (string typeName in radioTypeNames)
                {
                    // The namespace is used as the assembly name. For example, "A.B.Radio" gives
                    // the assembly "A.B".
                    assemblies.Add(typeName.Substring(0, typeName.LastIndexOf(".")));
                }
                radioTypeAssemblies = assemblies.ToArray();
            }

            // Check for mismatches.
            if (radioTypeNames.Length != radioTypeAssemblies.Length)
            {
                // Every type name needs exactly one assembly name at the same index.
                throw new XmlException("The 'radioType' attribute and 'radioTypeAssembly' attribute have mismatched lengths.");
            }

            // Type.GetType returns null for a name it cannot resolve. Such a null is added to
            // RadioTypes as is.
            for (int i = 0; i < radioTypeNames.Length; i++)
            {
                // Resolve each radio type.
                m_radioTypes.Add(
                    Type.GetType(radioTypeNames[i] + ", " + radioTypeAssemblies[i]));
            }

            // Look for the radio ID attribute.
            XmlAttribute radioIdAttribute = paramsElement.Attributes["radioID"];

            // Look for the radio id attribute.
            if (radioIdAttribute == null)
            {
                throw new XmlException("The 'radioID' attribute is missing from the 'params' element.");
            }

            // Save the radio id.
            m_radioId = radioIdAttribute.Value;

            // Iterate through the remaining parameters in the parameters file.
            foreach (XmlElement paramElement in paramsElement.SelectNodes("./param"))
            {
                // Get the category.
                string category = null;
                // The category is optional and stays null when the attribute is absent.
                XmlAttribute categoryAttribute = paramElement.Attributes["category"];
                if (categoryAttribute != null)
                {
                    category = categoryAttribute.Value;
                }

                // Look for the mandatory name attribute.
                XmlAttribute nameAttribute = paramElement.Attributes["name"];

                // Check for the name attribute.
                if (nameAttribute == null)
                {
                    throw new XmlException("The 'name' attribute is missing from the 'param' element.");
                }

                // Get the name value.
                string name = nameAttribute.Value;

                // Look for the mandatory type attribute.
                XmlAttribute typeAttribute = paramElement.Attributes["type"];

                // Check for the type attribute.
                if (typeAttribute == null)
                {
                    throw new XmlException("The 'type' attribute is missing from the 'param' element.");
                }

                // Get the type.
                string typeName = typeAttribute.Value;
                // The type may be written as "Namespace.Type:Assembly". The part after the
                // first ':' becomes the assembly, so "A.B.T:Lib" resolves as "A.B.T, Lib".
                string typeAssemblyName = null;

                // See if the type name specified is already in assembly name (pretty).
                int commaCountIndex = typeName.IndexOf(":");
                if (commaCountIndex != -1)
                {
                    typeAssemblyName = typeName.Substring(commaCountIndex + 1);
                    typeName = typeName.Substring(0, commaCountIndex);
                }

                // Resolve the type.  Also, generate an exception if we could
                // not resolve the type.
                Type type = Type.GetType(typeName + (typeAssemblyName == null ? string.Empty : ", " + typeAssemblyName));

                // This type could not be located, look for a match.
                if (type == null)
                {
                    // Fallback for when the name alone does not resolve. The loaded assemblies
                    // are searched for a type with the same full name, and resolution is
                    // retried with that assembly. If nothing is found, the entry's Type stays
                    // null.
                    Assembly containingAssembly = FindAssemblyContainingType(typeName);
                    typeAssemblyName = containingAssembly == null ? null : containingAssembly.GetName().Name;

                    // Try loading it again.
                    type = Type.GetType(typeName + (typeAssemblyName == null ? string.Empty : ", " + typeAssemblyName));
                }

                // Create the parameter file entry.
                ParamsFileEntry entry = new ParamsFileEntry(name, category, type);

                // populate the default value for the parameters file entry.
                if (paramElement.HasAttribute("createDefault"))
                {
                    // A value that is not "true" or "false" is ignored, and
                    // ShouldCreateDefaultInstance keeps its default of true.
                    string defaultValueString = paramElement.GetAttribute("createDefault");
                    bool boolValue = true;
                    if (bool.TryParse(defaultValueString, out boolValue))
                    {
                        entry.ShouldCreateDefaultInstance = boolValue;
                    }
                }

                // Insert this entry into the collection.
                m_entries.Add(entry);
            }
        }

        /// <summary>
        /// Locates the assembly containing the specified type.
        /// </summary>
        /// <param name="typeName">The type to find.</param>
        /// <returns>The assembly containing the specified type or null if unable to locate it.</returns>
        protected Assembly FindAssemblyContainingType(string typeName)
        {
            // Only loaded assemblies that the executing assembly references are searched.
            // Assemblies that are referenced but not yet loaded are skipped.
            List<string> referencedAssemblyNames = new List<string>();
            foreach (AssemblyName assemblyName in Assembly.GetExecutingAssembly().GetReferencedAssemblies())
            {
                referencedAssemblyNames.Add(assemblyName.Name);
            }

            // Get the loaded assemblies that are referenced.
            List<Assembly> assemblies = new List<Assembly>();
            foreach (Assembly loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (referencedAssemblyNames.Contains(loadedAssembly.GetName().Name))
                {
                    // Inserting at index 0 means the search runs in the reverse of the app
                    // domain's load order.
                    assemblies.Insert(0, loadedAssembly);
                }
            }

            // Add the owning waveform manager's assembly.
            assemblies.Insert(0, m_owner.GetType().Assembly);

            // Search the assemblies for the specified type.
            Assembly locatedAssembly = null;
            foreach (Assembly assembly in assemblies)
            {
                // GetTypes can throw ReflectionTypeLoadException when an assembly has types that
                // cannot be loaded.
                foreach (Type type in assembly.GetTypes())
                {
                    // Compare the fully qualified type name.
                    if (type.FullName == typeName)
                    {
                        // The first match wins. Searching stops at the first assembly that
                        // contains the full name.
                        locatedAssembly = assembly;
                        break;
                    }
                }

                // Break if found.
                if (locatedAssembly != null)
                {
                    break;
                }
            }

            // Return the located assembly (or null if not found).
            return locatedAssembly;
        }

        #endregion

        #region Parameter Entries

        /// <summary>
        /// Identifies a collection of parameter entries.
        /// </summary>
        public class ParamsFileEntryCollection : IEnumerable<ParamsFileEntry>
        {
            #region Data

            /// <summary>
            /// Identifies the parent of this collection.
            /// </summary>
            private ParamsFileInfo m_parent;

            /// <summary>
            /// Stores information about the parameter entries.
            /// </summary>
            private List<ParamsFileEntry> m_entries = new List<ParamsFileEntry>();

            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of this collection.
            /// </summary>
            /// <param name="parent">Identifies the parent object of this collection.</param>
            public ParamsFileEntryCollection(ParamsFileInfo parent)
            {
                // Save the parent
                m_parent = parent;
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Identifies the parent of this collection.
            /// </summary>
            public ParamsFileInfo Parent
            {
                get { return m_parent; }
            }

            /// <summary>
            /// The number of entries in this collection.
            /// </summary>
            public int Count
            {
                get { return m_entries.Count; }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Adds an entry to this collection.
            /// </summary>
            /// <param name="entry">The entry to add.</param>
            public void Add(ParamsFileEntry entry)
            {
                // No duplicate check is made. The same entry can be added more than once.
                m_entries.Add(entry);
            }

            /// <summary>
            /// Determins if this collection contains a specified entry.
            /// </summary>
            /// <param name="entry">The entry to look for.</param>
            public bool Contains(ParamsFileEntry entry)
            {
                return m_entries.Contains(entry);
            }

            /// <summary>
            /// Removes an entry from this collection.
            /// </summary>
            /// <param name="entry">The entry to remove.</param>
            public bool Remove(ParamsFileEntry entry)
            {
                return m_entries.Remove(entry);
            }

            #endregion

            #region IEnumerable<ParamsFileEntry> Members

            public IEnumerator<ParamsFileEntry> GetEnumerator()
            {
                return m_entries.GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return m_entries.GetEnumerator();
            }

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Represents an entry in the waveform param file which contains parameter information.
    /// </summary>
    public class ParamsFileEntry
    {
        #region Data

        /// <summary>
        /// The name of the entry.
        /// </summary>
        private string m_name;

        /// <summary>
        /// The grouping category of the parameter.
        /// </summary>
        private string m_category;

        /// <summary>
        /// The type of parameter.
        /// </summary>
        private Type m_type;

        /// <summary>
        /// Flag indicating whether an instance should created for this
        /// entry.
        /// </summary>
        private bool m_shouldCreateDefaultInstance = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of this structure.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="category">The category for parameter grouping.</param>
        /// <param name="type">The type of parameter.</param>
        public ParamsFileEntry(string name, string category, Type type)
        {
            // Save information.
            m_name = name;
            m_category = category;
            m_type = type;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Reveals whether this parameter should have an instance created for
        /// it automatically.
        /// </summary>
        public bool ShouldCreateDefaultInstance
        {
            get { return m_shouldCreateDefaultInstance; }
            set { m_shouldCreateDefaultInstance = value; }
        }

        /// <summary>
        /// Gets the name assigned to this parameter
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Gets the category grouping assigned to this parameter.
        /// </summary>
        public string Category
        {
            get { return m_category; }
        }

        /// <summary>
        /// Gets the data type for this parameter.
        /// </summary>
        public Type Type
        {
            get { return m_type; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a <see cref="System.String "/> that represents the current <see cref="System.Object"/>.
        /// </summary>
        /// <returns>A <see cref="System.String "/> that represents the current <see cref="System.Object"/>.</returns>
        public override string ToString()
        {
            // A null name or type is printed as an empty string. The output is the name, a space,
            // and the type's full name.
            return string.Format("{0} {1}", m_name ?? string.Empty, m_type == null ? string.Empty : m_type.FullName);
        }

        #endregion
    }
}
