using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin;
using TorteMex.PPS.Plugin.Core;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{

	#region Advanced Params
	
	// Serializable Converted class
	[Serializable, TypeConverter( typeof(SimpleConverter) )]

    /// <summary>    
	/// This Class manages the Advanced Parameters for RF Compact Headset Plugin. 
	/// </summary>

	public class AdvancedParams : Configuration<HeadsetAdvanced>
	{
        #region Data Members

        private const string XML_THRESHOLD_NODE  = "vox-threshold";
        private const string XML_LEVEL_ATTR      = "level";
        private const string VOX_THRESHOLD_LEVEL = "50" ;

        /// <summary>
        /// This string also forms SERIALIZATION_IDENTIFIER and the key passed to the version
        /// helper. A change would orphan every stored version entry.
        /// </summary>
        private const string TYPE_NAME = "AdvancedParams";                // do, ***NOT*** change
        private const string SERIALIZATION_IDENTIFIER = TYPE_NAME + "SerializationVersion"; // do, ***NOT*** change
        // The serialization version - please remember to increment this for each release!
        private const int SERIALIZATION_VERSION = 2;

        // SerializationInfo variable identifiers
        private const string SERIALIZATION_VOLUME = "Volume";
        private const string SERIALIZATION_ATTENUATION = "Attenuation";

        #endregion
        #region Implementation Data Members

        // Subobject data types
        protected ParamsVolume m_volume;
        protected ParamsAttenuation       m_attenuation;

        /// <summary>
        /// -1 marks "no version found". The deserialization constructor overwrites it only if the
        /// Int32 entry can be read.
        /// </summary>
        private int serializationVersion = -1;
        #endregion

        #region Construction and Initialization
		public AdvancedParams( HeadsetAdvanced parent )
            : base(parent) 
        {
            // Both members must exist before AddSubConfigurations, which registers whatever the
            // fields hold.
            Initialize(parent);
            AddSubConfigurations();
		}


		/// <summary>
		/// Copy constructor. Volume is rebuilt with this copy as its owner, while attenuation gets
		/// the new parent. The base copy runs first, before the subobjects are copied.
		/// </summary>
		public AdvancedParams( HeadsetAdvanced parent, AdvancedParams other )
            : base(parent, other)
		{
            m_volume     = new ParamsVolume( this, other.m_volume );
            m_attenuation  = new ParamsAttenuation( parent, other.m_attenuation );

            AddSubConfigurations();
		}


        /// <summary> Primitive Initialization </summary>
        private void Initialize(HeadsetAdvanced parent)
        {
            // We construct ALL of our sub configuration data items
            // on initialization.
            m_volume = new ParamsVolume(this);
            m_attenuation = new ParamsAttenuation(parent);
        }

        /// <summary> Add Subconfigs (does not clear()) </summary>
        private void AddSubConfigurations()
        {
            // Registration order is attenuation, then volume. This may differ from the XML write
            // order.
            AddSubConfiguration(this.m_attenuation);
            AddSubConfiguration(this.m_volume);            
        }

        #endregion

        #region Public Access Methods

        [Reportable(DisplayMode.All)]
        public ParamsVolume Volume
        {
            get { return m_volume; }
        }
        
        [Reportable(DisplayMode.All)]
        public ParamsAttenuation Attenuation
        {
            get { return m_attenuation; }
        }

        #endregion

        #region ToXml

        /// <summary>
        /// Build the initial XML node which will be used to represent this data item.
        /// </summary>
        public override void ToXml(System.Xml.XmlNode parentNode)
        {

            // Sub-elements are written in the order volume, attenuation, then the threshold. All
            // three are appended directly under parentNode, not under a node of their own.
            m_volume.ToXml(parentNode);
            m_attenuation.ToXml(parentNode);

            System.Xml.XmlDocument doc = parentNode.OwnerDocument;
            System.Xml.XmlElement thresholdNode = doc.CreateElement(XML_THRESHOLD_NODE);
            System.Xml.XmlAttribute levelAttr = doc.CreateAttribute(XML_LEVEL_ATTR);
            // The threshold is always written as the constant "50", whatever the settings are.
            // FromXml never reads it back.
            levelAttr.Value = VOX_THRESHOLD_LEVEL;
            thresholdNode.Attributes.Append(levelAttr);
            parentNode.AppendChild(thresholdNode);
                     
        }
        #endregion
        #region FromXml


        /// <summary>
        /// Refresh/Initialize our data members from the node passed to us.
        /// </summary>
        public bool FromXml(System.Xml.XmlNode parentNode)
        {
            bool bResult = true;
                        
            // Both readers always run, even if the first one fails. The &= only makes the result
            // false when either of them returns false.
            bResult &= m_volume.FromXml(parentNode);                       
            bResult &= m_attenuation.FromXml(parentNode);
            return bResult;            
        }
        #endregion
       
        #region Serialization

        #region Serialization Constructor

        /// <summary>
        /// Restores state saved by GetObjectData. serializationVersion stays -1 when the version
        /// entry is absent, so data with no version falls into the "do nothing" branch. Members
        /// left null are then filled with defaults in OnObjectDeserializationComplete.
        /// </summary>
        protected AdvancedParams(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
		{          
            // Determine the serialization version
            try
            {
                // If the entry is missing, GetInt32 throws SerializationException. The exception
                // is traced and swallowed, and the version stays -1.
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (System.Runtime.Serialization.SerializationException se)
            {
                System.Diagnostics.Trace.WriteLine(se.Message);
            }

            // Handle the current version
            if (serializationVersion == SERIALIZATION_VERSION ||
                TorteMex.PPS.Utility.SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                // Deserialize class members here
                m_volume = (ParamsVolume)info.GetValue(SERIALIZATION_VOLUME, typeof(object));
                // This branch is taken when the stored version equals SERIALIZATION_VERSION or the
                // helper reports TYPE_NAME at that version as supported. Versions other than 1 and
                // -1 that fail both checks throw.
                m_attenuation = (ParamsAttenuation)info.GetValue(SERIALIZATION_ATTENUATION, typeof(object));
            }
            // Handle the version 1 serialization
            else if (serializationVersion == 1)
            {
                // Deserialize the ParamVolume
                m_volume = (ParamsVolume)info.GetValue(SERIALIZATION_VOLUME, typeof(ParamsVolume));

                // Deserialize the ParamAttenuation
                m_attenuation = (ParamsAttenuation)info.GetValue(SERIALIZATION_ATTENUATION, typeof(ParamsAttenuation));

            }
            else if (serializationVersion == -1)
            {
                // Do nothing  since there is either no plugin data or the data was just created with the 
                // default constructor and we just need to do nothing withthe serialization data.
            }
            else
            {
                // The exception carries the runtime type, so a derived class reports its own name
                // here.
                throw new TorteMex.PPS.Utility.UnsupportedObjectVersionException(this.GetType(), serializationVersion);
            }
            
        }

        #endregion

        #region GetObjectData

        // ISerializable interface

		/// <summary>
		/// Get the object data.
		/// </summary>
		/// <remarks>This method does all the serialization of the objects data members.</remarks>
        /// <param name="context">The streaming context to use.</param>
        /// <param name="info">Serialization information.</param>
        public override void  GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
            base.GetObjectData(info, context);

            #region Subclass dependent portion
            // The version is recorded both through the helper and as a plain Int32. The
            // deserialization constructor checks both of them.
            TorteMex.PPS.Utility.SerializationHelper.AddSupportedVersion(info, TYPE_NAME, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);

            // Both values are stored under typeof(object), matching the GetValue calls in the
            // current-version branch. Renaming these keys or TYPE_NAME makes previously saved data
            // unreadable.
            info.AddValue(SERIALIZATION_VOLUME, m_volume, typeof(object));
            info.AddValue(SERIALIZATION_ATTENUATION, m_attenuation, typeof(object));
            #endregion  // Subclass dependent portion
        }

        #endregion

        #region Object Deserialization Complete

        /// <summary>
        /// Helper method used by deserialization constructor. Invoked once our deserialization
        /// is complete. We will use this method to do two things: 1)create default params
        /// if there are no members set (which could happen on restoring custom presets), and
        /// 2) ensure that default params are added if there are no subconfigs.
        /// </summary>
        protected override void OnObjectDeserializationComplete()
        {
            // Ensure that default params are added if there are no members
            if (m_volume == null)
            {
                m_volume = new ParamsVolume(this);
            }


            if (m_attenuation == null)
            {
                m_attenuation = new ParamsAttenuation(this.Parent);
            }

            // Always do this
            AddSubConfigurations();

            // Call to base class is needed
            base.OnObjectDeserializationComplete();
        }

        #endregion

        #endregion //Serialization
    }

	#endregion  // Advanced Params
}
