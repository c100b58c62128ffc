using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.Runtime.Serialization;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Utility;
using TorteMex.PPS.Core;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// This class represents the data associated with an individual Role ID.
    /// </summary>
    [Serializable]
    public class RoleIDSetting : IExportableToXml, ISerializable
    {
        #region Constructors
        
        /// <summary>Initializes a new instance of this class</summary>
        public RoleIDSetting()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public RoleIDSetting(RoleIDSetting other)
        {
            // Copies the values only. NameChanged subscribers are not copied, so the owning list
            // must attach its handler again.
            m_name = other.m_name;
            m_overrideEchelon = other.m_overrideEchelon;
            m_customEchelon = other.m_customEchelon;
            m_description = other.m_description;
        }
        #endregion Constructors

        #region Properties

        public string Name
        {
            get { return m_name; }
            set 
            {
                // The event fires only on a real change, after the new name is stored. The event
                // args carry the new value first, then the old name.
                if (m_name != value)
                {    
                    RoleIDNameChangedEventArgs e  = new RoleIDNameChangedEventArgs(value, m_name);
                    m_name = value;
                    
                    // A handler that throws still leaves the new name in place.
                    if (NameChanged != null) NameChanged(this, e);
                }
            }
        }

        public string Description
        {
            get { return m_description; }
            set 
            {
                m_description = value;
                
                // Text longer than 255 characters is cut to 255. A null value throws here, because
                // Length is read before any check.
                if (m_description.Length > MAX_DESC_LEN)
                    m_description = m_description.Substring(0, MAX_DESC_LEN);
            }
        }

        public bool OverrideEchelon
        {
            get { return m_overrideEchelon; }
            set { m_overrideEchelon = value; }
        }

        public string CustomEchelon
        {
            get { return m_customEchelon; }
            set { m_customEchelon = value; }
        }

        #endregion Properties

        #region Member Functions
        
        /// <summary>Converts this Role ID setting to xml format</summary>
        /// <param name="parentNode">The parent node of this Role ID node</param>
        public void ToXml(XmlNode parentNode)
        {
            XmlDocument document = parentNode.OwnerDocument;

            XmlElement roleNode = document.CreateElement(XML_ROLE_ID_NODE);
            roleNode.InnerText = this.m_name;
            
            XmlAttribute overrideEchelonAttribute = document.CreateAttribute(XML_OVERRIDE_ECHELON_ATTR);
            // The flag is written as yes or no text, not true or false.
            overrideEchelonAttribute.Value = BooleanTranslator.BooleanToYesNo(this.m_overrideEchelon);
            roleNode.Attributes.Append(overrideEchelonAttribute);

            XmlAttribute echelonAttribute = document.CreateAttribute(XML_ECHELON_ATTR);
            // The custom echelon is written even when override is off.
            echelonAttribute.Value = this.m_customEchelon;
            roleNode.Attributes.Append(echelonAttribute);

            parentNode.AppendChild(roleNode);
        }

        #endregion Member Functions
        
        #region Serialization

        /// <summary>Constructs this class during deserialization.</summary>
        /// <param name="info">The serialization info used to store and retrieve data.</param>
        /// <param name="context">The streaming context.</param>
        protected RoleIDSetting(SerializationInfo info, StreamingContext context)
        {
            // First, get the serialization version that was used to serialize this object.
            // When the object no longer exists in the serialization info it will be because
            // the object is being loaded for the first time.  This means the serialization
            // version will be what we currently have, which is what we set the value to,
            // in order to avoid a different code path being executed.
            try { serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER); }
            catch (SerializationException e) { Trace.WriteLine(e.Message); }

            // Description goes through its setter so that text loaded from a file is cut to 255
            // characters as well.
            if ((serializationVersion == SERIALIZATION_VERSION) || 
                (SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION)))
            {
                // Anything wrapped inside this if statement only needs to be done by the
                // serialization version for which OnSerializing() is written.
                m_name = info.GetString(SERIALIZATION_NAME);
                m_overrideEchelon = info.GetBoolean(SERIALIZATION_OVERRIDE_ECHELON);
                m_customEchelon = info.GetString(SERIALIZATION_CUSTOM_ECHELON);
                this.Description = info.GetString(SERIALIZATION_DESCRIPTION);
            }
            else if (serializationVersion == -1)
            {
                // Data provided to be deserialized from file doesn't exist.  The last
                // version didn't know about this data or there is NO data.
            }
            else
            {
                // Cause an unhandled exception to be thrown to indicate that this version
                // does not know what to do with the version given.  It comes to this 
                // conclusion using the following information:
                // 
                // [1] It's not the most recent version that knows about this object.
                // [2] It's not the last version.
                // [3] There is supposedly an object outside of the current version to read data.
                throw new UnsupportedObjectVersionException(this.GetType(), serializationVersion);
            }
        }

        /// <summary>Gets the object data during serialization.</summary>
        /// <param name="info">The serialization info used for storing and retrieving data.</param>
        /// <param name="context">The streaming context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Call Serialization Helper to handle data added to this object dynamically
            // via its Info property.
            SerializationHelper.Initialize(this, info);

            // Now handle anything in this class that is overridden in this version or new
            // for this version.
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);

            // Add the version instance that this class supports to be read during deserialization.
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, SERIALIZATION_VERSION);

            info.AddValue(SERIALIZATION_NAME, m_name);
            info.AddValue(SERIALIZATION_OVERRIDE_ECHELON, m_overrideEchelon);
            info.AddValue(SERIALIZATION_CUSTOM_ECHELON, m_customEchelon);
            info.AddValue(SERIALIZATION_DESCRIPTION, m_description);
        }

        #endregion Serialization

        #region IReportable members

        public List<KeyValuePair<string, string>> GenerateReportableNameValuePairs()
        {
            List<KeyValuePair<string, string>> reportList = new List<KeyValuePair<string, string>>();

            // add name
            reportList.Add(new KeyValuePair<string, string>("Role ID", m_name));
            reportList.Add(new KeyValuePair<string, string>("Override Echelon", m_overrideEchelon ? "Enabled" : "Disabled"));
            // The custom echelon row is shown only when override is on.
            if(m_overrideEchelon)
                reportList.Add(new KeyValuePair<string, string>("Custom Echelon", m_customEchelon));
         
            // The Description row uses the serialization key as its label.
            reportList.Add(new KeyValuePair<string, string>(SERIALIZATION_DESCRIPTION, m_description));

            return reportList;
        }

        #endregion IReportable members

        #region Events

        public event RoleIDNameChangedEventHandler NameChanged;

        #endregion Events

        #region Class Data

        /// <summary>
        /// This is the maximum length of a description, in characters.
        /// </summary>
        readonly int MAX_DESC_LEN = 255;

        protected string m_name = string.Empty;
        protected bool m_overrideEchelon;
        protected string m_customEchelon = string.Empty;
        protected string m_description = string.Empty;

        private int serializationVersion = -1; // by default

        #endregion Class Data

        #region Constants
        
        private const string XML_ROLE_ID_NODE = "id";
        private const string XML_OVERRIDE_ECHELON_ATTR = "overrideEchelon";
        private const string XML_ECHELON_ATTR = "echelon";

        private const string TYPE_NAME = @"RoleIDSetting";
        private const string SERIALIZATION_IDENTIFIER = @"RoleIDSettingSerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_NAME = @"Name";
        private const string SERIALIZATION_OVERRIDE_ECHELON = @"OverrideEchelon";
        private const string SERIALIZATION_CUSTOM_ECHELON = @"CustomEchelon";
        private const string SERIALIZATION_DESCRIPTION = @"Description";

        #endregion Constants

    }
}
