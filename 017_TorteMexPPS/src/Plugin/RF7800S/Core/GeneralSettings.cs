/*
 * Holds four values for an AbstractRF7800SStation parent: the IP interface and WCP flags, a key-up
 * timeout, and a flag for whether that timeout is shown. The properties carry display order,
 * converter, editor and validator attributes for a property grid. ToXml and FromXml move the same
 * fields to and from XML, and the ISerializable constructor and GetObjectData move them to and
 * from binary streams. Each path that sets fields in bulk ends with the base class's ExecuteRules:
 * both constructors, FromXml, and completion of deserialization when a Parent exists.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Runtime.Serialization;
using TorteMex.PPS.Core;
using TorteMex.PPS.Utility;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Plugin.SPG;
using TorteMex.PPS.Plugin.SPG.Editors;
using TorteMex.PPS.Plugin.SPG.Viewers;
using TorteMex.PPS.Plugin.SPG.Validation;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// This class works as a container of global general settings for the 7800S-Series station.
    /// </summary>
    /// 
    [Serializable]
    [TypeConverter( typeof(SimpleConverter) )]
    [Category( "Features" )]
    public class GeneralSettings : Configuration<AbstractRF7800SStation>
    {
        /// <summary>
        /// Upper bound of the key-up timeout, shared by the validator attribute on KeyUpTimeout and
        /// the range check in FromXml.
        /// </summary>
        protected const int MAX_KEY_UP_TIMEOUT = 300;

        #region XML Nodes Variables

        /// <summary>
        /// Element and attribute names written by ToXml and looked up by FromXml; both sides must
        /// keep them the same.
        /// </summary>
        private const string XML_IP_NODE = "rndis";
        private const string XML_WCP_NODE = "wcp";
        private const string XML_KEY_UP_NODE = "key-up";
        private const string XML_ENABLE_ATTR = "enable";
        private const string XML_TIMEOUT_ATTR = "timeout";

        #endregion

        #region Type Name
        /// <summary>
        /// Name under which SerializationHelper records and checks the supported serialization
        /// version for this type.
        /// </summary>
        private const string TYPE_NAME = "GeneralSettings";
        #endregion

        #region Serialization Variables

        /// <summary>
        /// Keys used in GetObjectData and read back by the deserializing constructor.
        /// </summary>
        private const string SERIALIZATION_IP_INTERFACE = "IPInterface";
        private const string SERIALIZATION_WCP = "WCP";
        private const string SERIALIZATION_KEY_UP = "KeyUpTimeout";
        private const string SERIALIZATION_KEY_UP_VISIBLE = "KeyUpTimeoutVisible";

        private const string SERIALIZATION_IDENTIFIER = "GeneralSerializationVersion";
        /// <summary>
        /// Version 2 streams carry all four values; version 1 carried only the IP interface and WCP
        /// flags.
        /// </summary>
        private const int SERIALIZATION_VERSION = 2;

        #endregion

        #region Member Variables
        protected bool m_keyUpTimeoutVisible = false;
        protected int m_keyUpTimeout = 0;
        protected bool m_ipInterface = true;
        protected bool m_wcp = true;
        /// <summary>
        /// Stays -1 when the stream has no version identifier.
        /// </summary>
        private int serializationVersion = -1;

        #endregion

        public GeneralSettings( 
            AbstractRF7800SStation parent ) : base( parent )
        {
            ExecuteRules();
        }

        /// <summary>
        /// Copies the four setting fields from other; serializationVersion is not copied and keeps
        /// -1.
        /// </summary>
        public GeneralSettings( 
            AbstractRF7800SStation parent, 
            GeneralSettings        other ) : base( parent, other )
        {
            m_ipInterface = other.m_ipInterface;
            m_wcp = other.m_wcp;
            m_keyUpTimeout = other.m_keyUpTimeout;
            m_keyUpTimeoutVisible = other.m_keyUpTimeoutVisible;
            ExecuteRules();
        }  

        /// <summary>
        /// Displayed through BooleanTypeConverter, which shows the resource strings under
        /// Bool.Enabled and Bool.Disabled instead of True/False.
        /// </summary>
        [DisplayOrder(40)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool IPInterface
        {
            get
            {
                return m_ipInterface;
            }
            set
            {
                m_ipInterface = value;
            }
        }

        [DisplayOrder(50)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool WCP
        {
            get
            {
                return m_wcp;
            }
            set
            {
                m_wcp = value;
            }
        }

        [DisplayOrder(60)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool KeyUpTimeoutVisible
        {
            get
            {
                return m_keyUpTimeoutVisible;
            }
            // Only this setter raises OnPropertyValueChanged; the IPInterface, WCP and
            // KeyUpTimeout setters just assign.
            set
            {
                m_keyUpTimeoutVisible = value;
                OnPropertyValueChanged();
            }
        }

        /// <summary>
        /// Edited as an integer and limited by the validator attribute to 0 through
        /// MAX_KEY_UP_TIMEOUT (300).
        /// </summary>
        [PropertyViewerAttribute( typeof( IntegerPropertyViewer ) )]
        [DisplayOrder(70)]
        [PropertyEditorAttribute( "IntegerPropertyEditor" )]
        [IntegerPropertyValidatorAttribute(0, MAX_KEY_UP_TIMEOUT)]
        public int KeyUpTimeout
        {
            get
            {
                return m_keyUpTimeout;
            }
            set
            {
                // Assigning the current value skips validation. Validate gets the property name
                // KeyUpTimeout and runs before the field is written, so the field changes only
                // once Validate returns.
                if ( m_keyUpTimeout!=value )
                {
                    SPG.Validation.PropertyValidator.Validate(this, SERIALIZATION_KEY_UP, value);
                    m_keyUpTimeout = value;
                }
            }
        }

        #region IXmlPlugin Interface

        /// <summary>
        /// This method will initialize an XmlNode element
        /// </summary>
        /// <param name="parentNode">The parent XmlNode</param>

        public override void ToXml( XmlNode parentNode )
        {
            // Appends rndis and wcp elements with an enable attribute, then a key-up element with
            // a timeout attribute; KeyUpTimeoutVisible is not written, and FromXml derives it from
            // the timeout's range.
            XmlDocument ownerDocument = parentNode.OwnerDocument;

            XmlElement ipInterfaceElement = ownerDocument.CreateElement( XML_IP_NODE );
            XmlAttribute ipInterfaceEnable = ownerDocument.CreateAttribute( XML_ENABLE_ATTR );

            ipInterfaceEnable.Value = BooleanTranslator.BooleanToTrueFalse(m_ipInterface);
            ipInterfaceElement.Attributes.Append( ipInterfaceEnable );
            parentNode.AppendChild( ipInterfaceElement );

            XmlElement wcpElement = ownerDocument.CreateElement( XML_WCP_NODE );
            XmlAttribute wcpEnable = ownerDocument.CreateAttribute( XML_ENABLE_ATTR ) ;

            wcpEnable.Value = BooleanTranslator.BooleanToTrueFalse( m_wcp );
            wcpElement.Attributes.Append( wcpEnable );
            parentNode.AppendChild( wcpElement );

            // The key-up timeout element is not written for LR channels
            // since it isn't supported there.

            if ( !Parent.FriendlyName.EndsWith( "-LR" ) )
            {
                // Written for every parent whose FriendlyName doesn't end in -LR, even when the
                // timeout is 0.
                XmlElement keyUpElement = ownerDocument.CreateElement(XML_KEY_UP_NODE);
                XmlAttribute keyUpTimeoutAttribute = ownerDocument.CreateAttribute(XML_TIMEOUT_ATTR);

                keyUpTimeoutAttribute.Value = m_keyUpTimeout.ToString();
                keyUpElement.Attributes.Append(keyUpTimeoutAttribute);
                parentNode.AppendChild(keyUpElement);
            }
        }

        /// <summary>
        /// The the node represents the proper element this method will initialize this object
        /// </summary>
        /// <param name="parentNode">The parent Xml node</param>
        /// <returns>True if initialized, False if not</returns>
        public bool FromXml( XmlNode parentNode )
        {
            // Starts true and turns false when any of the three elements is missing, though the
            // values that are present are still loaded. ToXml output for a -LR parent has no
            // key-up element, so reading it back returns false.
            bool init = true;

            XmlNode ipInterfaceNode = parentNode.SelectSingleNode( XML_IP_NODE );
            if ( ipInterfaceNode != null )
            {
                // BooleanTranslator turns the enable attribute text back into a bool, the reverse
                // of ToXml.
                m_ipInterface = BooleanTranslator.TrueFalseToBoolean( ipInterfaceNode.Attributes[ XML_ENABLE_ATTR ].Value );
            }
            else
            {
                init = false;
            }

            XmlNode wcpNode = parentNode.SelectSingleNode( XML_WCP_NODE );
            if ( wcpNode != null )
            {
                m_wcp = BooleanTranslator.TrueFalseToBoolean( wcpNode.Attributes[XML_ENABLE_ATTR].Value );

            }
            else
            {
                init = false;
            }

            // Visibility is reset here and set again only for a timeout in 1..300. For example,
            // timeout="120" sets both fields, while "0" or "400" leaves m_keyUpTimeout at its
            // prior value and hides it. Convert.ToInt32 throws FormatException on non-numeric
            // text.
            m_keyUpTimeoutVisible = false;
            
            XmlNode keyUpNode = parentNode.SelectSingleNode(XML_KEY_UP_NODE);
            if ( keyUpNode != null )
            {
                int keyUpTimeout = Convert.ToInt32(keyUpNode.Attributes[XML_TIMEOUT_ATTR].Value);
                if ( keyUpTimeout > 0 && keyUpTimeout <= MAX_KEY_UP_TIMEOUT )
                {
                    m_keyUpTimeout = keyUpTimeout;
                    m_keyUpTimeoutVisible = true;
                }
            }
            else
            {
                init = false;
            }
            
            // Adding Call to Execute Rules to ensure ObjectContainers get updated and Attributes for properties
            ExecuteRules();
        
            return init;
        }

        #endregion

        #region ISerializable Members

        protected GeneralSettings( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
            // Serializable Version 2
            try
            {
                // GetInt32 throws SerializationException when the key is absent; that is caught
                // and leaves serializationVersion at -1.
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            // Version 2 data, or a version SerializationHelper reports as supported for TYPE_NAME,
            // reads all four keys.
            if (serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_ipInterface = info.GetBoolean(SERIALIZATION_IP_INTERFACE);
                m_wcp = info.GetBoolean(SERIALIZATION_WCP);
                m_keyUpTimeout = info.GetInt32(SERIALIZATION_KEY_UP);
                m_keyUpTimeoutVisible = info.GetBoolean(SERIALIZATION_KEY_UP_VISIBLE);

            }
            // Serializable Version 1
            else if (serializationVersion == 1)
            {
                // Version 1 streams lack the key-up keys, so m_keyUpTimeout stays 0 and
                // m_keyUpTimeoutVisible false.
                m_ipInterface = info.GetBoolean(SERIALIZATION_IP_INTERFACE);
                m_wcp = info.GetBoolean(SERIALIZATION_WCP);
            }
            // This means that no version was set...(ie old version with no serialization identifier)
            else if (serializationVersion == -1)
            {
                // Load values with default values...
                // No work necessary here.
                // this will be taken care of when initialized.
            }
            else
            {
                // Any other identifier that SerializationHelper doesn't accept ends
                // deserialization with UnsupportedObjectVersionException.
                throw new UnsupportedObjectVersionException(this.GetType(), serializationVersion);
            }
        }

        /// <summary>
        /// This method is used for serialization purposes
        /// </summary>
        [System.Security.Permissions.SecurityPermissionAttribute( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true )]
        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            // Writes the base state, then the version identifier, the helper's version record and
            // all four values, matching what the version 2 branch of the constructor reads.
            base.GetObjectData( info, context );

            // Serializable Version 2
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, SERIALIZATION_VERSION);
            info.AddValue( SERIALIZATION_IP_INTERFACE, m_ipInterface );
            info.AddValue(SERIALIZATION_KEY_UP, m_keyUpTimeout);
            info.AddValue(SERIALIZATION_KEY_UP_VISIBLE, m_keyUpTimeoutVisible);
            info.AddValue( SERIALIZATION_WCP, m_wcp );
        }

        /// <summary>
        /// The deserializing constructor doesn't run ExecuteRules, so it runs here once the object
        /// graph is complete, and only when Parent is set.
        /// </summary>
        protected override void OnObjectDeserializationComplete()
        {
            base.OnObjectDeserializationComplete();

            if (Parent != null)
            {
                // Adding Call to Execute Rules to ensure ObjectContainers get updated and Attributes for properties
                ExecuteRules();
            }
        }
        #endregion
    }
}
