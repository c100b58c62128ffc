/*
 * Defines a serializable RF7800STR station that hands programming to the shared RF7800S
 * programmer, stores a version marker and the show-programming-dialog flag, and lists its
 * supported key types tagged with its own friendly name. When deserializing, it reads the version
 * marker first, and that result decides whether the flag is read, skipped or rejected.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Drawing.Design;
using System.ComponentModel;

using TorteMex.PPS.Utility;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Plugin.RF7800S.Core;
using TorteMex.PPS.Plugin.RF7800S.Programming;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.RF7800STR;

namespace TorteMex.PPS.Plugin.RF7800STR
{
    [Serializable()]
    [TypeConverter(typeof(SimpleConverter))]
    public class RF7800STR : AbstractRF7800SStation, IDynamicAttributes
    {
        #region Constant definitions
        //do not change
        private const string TYPE_NAME = "RF7800STR";
        private const string SERIALIZATION_IDENTIFIER = "RF7800STRSerializationVersion";
        private const string SERIALIZATION_SHOW_PROG_DIALOG = "showProgrammingDialog";
        private const int SERIALIZATION_VERSION = 1;

        #endregion

        #region Private members
        /// <summary>
        /// -1 means no version marker was read; it also stays -1 after Clone, because the copy
        /// constructor leaves it unset.
        /// </summary>
        private int serializationVersion = -1;
        #endregion

        #region Constructor/Destructor method definitions
        public RF7800STR()
            : base()
        {
        }

        public RF7800STR(RF7800STR other)
            : base(other)
        {
        }

        public override object Clone()
        {
            RF7800STR clone = new RF7800STR(this);

            return clone;
        }
        #endregion

        #region Operational methods

        #region Plugin configuration overrides

        #region IProgrammable Interface Implementation
        public override void LaunchProgrammer(XmlDocument planData, IProgrammingStatus statusRecipient, IEnumerable<IStation> stationList)
        {
            RF7800SProgrammer programmer = RF7800SProgrammer.Instance;
            // The one shared programmer instance gets this station, the plan XML, the status
            // recipient and the station list unchanged.
            programmer.Program(this, planData, statusRecipient, stationList);
        }
        #endregion
        
        #endregion

       #endregion

        #region Serialization method definitions
        protected RF7800STR(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Deserialization: restore members from info.
            try
            {
                // GetInt32 throws SerializationException when the key is absent, as in a stream
                // written without the marker; the exception is only traced, so the version stays
                // -1.
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException caught)
            {
                Trace.WriteLine(caught.Message);
            }

            // Stored version 1 restores the flag; a version of 2 that the helper rejects throws;
            // no marker (-1) with a rejecting helper reads nothing and keeps the flag's base
            // value.
            if (serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported( info, TYPE_NAME, SERIALIZATION_VERSION ) )
            {
                m_showProgrammingDialog = info.GetBoolean(SERIALIZATION_SHOW_PROG_DIALOG);
            }
            else if( serializationVersion != -1 )
                // unrecognized version...deserialize no more
                throw new UnsupportedObjectVersionException( this.GetType(), serializationVersion );
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Serialization: add members into info.
            // IMPORTANT NOTE: base.GetObjectData(info, context) must be called first.
            // If AbstractRF7800SStation changes, this should be 
            // updated to the correct base class.  Clone() would need to be updated
            // accordingly.
            base.GetObjectData(info, context);
            // These two keys are the ones the deserialization constructor reads back, so renaming
            // either constant leaves stored data unreadable.
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_SHOW_PROG_DIALOG, m_showProgrammingDialog);
        }
        #endregion


        #region Browsable/NonBrowsable properties and methods definitions


        #region NonBrowsable properties

        /// <summary>
        /// Need to add the plugin name to the end of the supported devices
        /// </summary>
        [Browsable(false)]
        public override List<ISupportedKeyType> SupportedKeyTypes
        {
            get
            {
                // A fresh list built from the base list is returned; every get call adds this
                // station's FriendlyName to each entry.
                List<ISupportedKeyType> types = new List<ISupportedKeyType>(base.SupportedKeyTypes);

                foreach (ISupportedKeyType type in types)
                {
                    type.AddSupportedItem(this.FriendlyName);
                }

                return types;
            }
        }
        #endregion
        #endregion
    }
}
