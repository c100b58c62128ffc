/*
 * Holds the audio prompts tool's one user setting, whether a warning dialog appears before a
 * download, and carries it through copying and serialization on top of ConfigOptionManager. The
 * copy constructor and Clone let the base copy its state, then copy the setting. GetObjectData
 * writes a version number and the setting as an int, and the protected deserialization constructor
 * reads them back in that form.
 */
using System;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Utility;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Diagnostics;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    [Serializable]
    [Browsable(false)]
    public class AudioPromptsConfigOption : ConfigOptionManager
    {
        /// <summary>
        /// Key for the format version, written from SERIALIZATION_VERSION and checked on
        /// deserialization.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "AudioPromptsConfigOption";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_WARNING_DIALOG_OPTION = "WarningDialogOption";

        /// <summary>
        /// YES is the zero value, so a new option shows the warning by default.
        /// </summary>
        public enum WarningDialogOptions
        {
            YES,
            NO
        }

        #region MemberVariables

        /// <summary>
        /// Stays -1 when the stream has no version key, so the setting is left at its default.
        /// </summary>
        private int serializationVersion = -1;
        private WarningDialogOptions m_warningDialogOption;

        #endregion

        #region Constructors
        public AudioPromptsConfigOption()
        {
        }

        public AudioPromptsConfigOption(AudioPromptsConfigOption other)
            : base(other)
        {
            this.m_warningDialogOption = other.m_warningDialogOption;
        }

        #endregion

        #region Properties

        [Description("Set this to 'No' if you do not wish to see warnings before you download audio prompts.")]
        [Category("General")]
        [DisplayName("Show warning dialog")]
        public WarningDialogOptions WarningDialogOption
        {
            get { return m_warningDialogOption; }
            set { m_warningDialogOption = value; }
        }

        #endregion

        #region ICloneable Members


        public override object Clone()
        {
            return new AudioPromptsConfigOption(this);
        }


        #endregion

        #region Serialization Methods

        protected AudioPromptsConfigOption(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // .NET CF doesn't come with GetValue, so we'll have to catch the 
            // exception to determine if the value exists or not.
            try
            {
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException se)
            {
                Trace.WriteLine(se.Message);
            }
            // Version 1 reads the stored int and casts it back, so a stored 1 becomes NO; -1 keeps
            // YES, and any other version, such as 2, throws.
            if (serializationVersion == 1)
            {
                m_warningDialogOption = (WarningDialogOptions)info.GetInt32(SERIALIZATION_WARNING_DIALOG_OPTION);
            }
            else if (serializationVersion != -1)
            {
                throw new UnsupportedObjectVersionException(this.GetType(), serializationVersion);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            // Stored as an int so the deserialization constructor can read it back with GetInt32.
            info.AddValue(SERIALIZATION_WARNING_DIALOG_OPTION, (int)m_warningDialogOption);
        }

        #endregion
    }
}
