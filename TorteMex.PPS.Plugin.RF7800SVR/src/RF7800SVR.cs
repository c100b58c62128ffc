#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml;

using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Core;
using TorteMex.PPS.Plugin.RF7800S.Programming;
using TorteMex.PPS.Utility;
#endregion

namespace TorteMex.PPS.Plugin.RF7800SVR
{
    /// <summary>
    /// Represents an RF-7800S-VR station.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(SimpleConverter))]
    public class RF7800SVR
        : AbstractRF7800SStation, IDynamicAttributes
    {
        #region Static Members

        private const string SERIALIZATION_IDENTIFIER = "RF7800SVRSerializationVersion";
        private const string SERIALIZATION_SHOW_PROG_DIALOG = "showProgrammingDialog";
        private const int SERIALIZATION_VERSION = 1;        
        
        /// <summary>
        /// Stays -1 when the saved data has no version entry; the constructor reads -1 as an older
        /// save that stored nothing of its own, so the default dialog setting is kept.
        /// </summary>
        private int serializationVersion = -1;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Basic constructor.
        /// </summary>
        public RF7800SVR()
            :base() {}

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">The instance to be copied from.</param>
        public RF7800SVR(RF7800SVR other)
            :base((AbstractRF7800SStation)other) {}

        #endregion

        #region Overrides

        /// <summary>
        /// Clone.
        /// </summary>
        /// <returns>A clone of this instance.</returns>
        public override object Clone()
        {
            // Goes through the copy constructor, which copies only what the base copy constructor
            // copies.
            return new RF7800SVR(this);
        }

        /// <summary>
        /// Launch programmer.
        /// </summary>
        /// <param name="planData"></param>
        /// <param name="statusRecipient"></param>
        /// <param name="stationList"></param>
        public override void LaunchProgrammer(XmlDocument planData, IProgrammingStatus statusRecipient, IEnumerable<IStation> stationList)
        {
            // Let the programmer take care of it.
            RF7800SProgrammer.Instance.Program(this, planData, statusRecipient, stationList);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Constructor for use in serializing instances of this class.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected RF7800SVR(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Try to get the serialization version.  It's OK if it's not there.  
            // That just means we've got an older instance that didn't serialize it.
            try
            {
                // GetInt32 throws SerializationException for a missing name, so a save made before
                // this entry existed lands in the catch with the version still -1.
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER); // Will generate an exception if no entry found.
            }
            catch (SerializationException e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message); // We'll ignore it, though.
            }

            // Use the value of serializationVersion to figure out what to do in the next steps.
            if (serializationVersion == SERIALIZATION_VERSION) // We'll get back -1 if no entry found.
            {
                // Read only for version 1; this key and the version key are written together in
                // GetObjectData.
                m_showProgrammingDialog = info.GetBoolean(SERIALIZATION_SHOW_PROG_DIALOG);
            }
            else if (serializationVersion == -1)
            {
                // Previous version did not serialize anything - so we leave default values alone.
            }
            else
            {
                // Any version other than 1 or -1 is refused, so data saved with a newer version
                // number fails to load here.
                throw new UnsupportedObjectVersionException(this.GetType(), serializationVersion);
            }
        }

        /// <summary>
        /// Gets an object's serialization info.
        /// </summary>
        /// <param name="info">Serialization info for the specified object.</param>
        /// <param name="context">Serializzation context for the specified object.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base fields are written first, and the base serialization constructor reads its
            // own entries.
            base.GetObjectData(info, context);
            // Raising SERIALIZATION_VERSION needs a matching branch in the serialization
            // constructor, or data saved with the new number will throw on load.
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_SHOW_PROG_DIALOG, m_showProgrammingDialog);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// All supported key types
        /// </summary>
        [Browsable(false)]
        public override List<ISupportedKeyType> SupportedKeyTypes
        {
            get
            {
                // The list is a new copy, but the key type objects in it are the same ones the
                // base returns, so AddSupportedItem changes them too.
                List<ISupportedKeyType> types = new List<ISupportedKeyType>(base.SupportedKeyTypes);
                foreach (ISupportedKeyType type in types)
                {
                    // This runs on every get, so a key type may be given the same FriendlyName
                    // more than once.
                    type.AddSupportedItem(FriendlyName);
                }
                return types;
            }
        }

        #endregion
    }
}
