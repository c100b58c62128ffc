using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// A waveform configuration option for abstract waveform managers.
    /// </summary>
    [Serializable]
    [Browsable(false)]
    public class AbstractWaveformManagerConfigOption : DefaultWaveformConfigurationOption, ISerializable
    {
        #region Constnats

        /// <summary>
        /// Identifies the version information used during serialization.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "AbstractWaveformManagerConfigOption";

        /// <summary>
        /// The current version of this object.
        /// </summary>
        private const int SERIALIZATION_VERSION = 1;

        /// <summary>
        /// The warning dialog option serialization identifier.
        /// </summary>
        private const string SERIALIZATION_WARNING_DIALOG_OPTION = "WarningDialogOption";

        #endregion

        #region Enumerations

        /// <summary>
        /// Represents the options for displaying dialogs to warn users when displaying a waveform dialog.
        /// </summary>
        public enum WarningDialogOptions
        {
            /// <summary>
            /// Causes dialogs to which this option is applicable to be 
            /// displayed before they ar normally displayed.
            /// </summary>
            Yes,

            /// <summary>
            /// Causes dialogs to which this option is applicable to be 
            /// suppressed before they ar normally displayed.
            /// </summary>
            No,

            /// <summary>
            /// Lists the related changes an edit causes and asks before they are made.
            /// </summary>
            WarnAndNotify,

            /// <summary>
            /// Makes the related changes without asking.
            /// </summary>
            Notify,

            /// <summary>
            /// Shows none of the warning dialogs.
            /// </summary>
            DisableWarningDialogs
        }

        #endregion

        #region Data

        /// <summary>
        /// The current option for displaying a warning dialog when editing this waveform after
        /// it has been placed in a network.
        /// </summary>
        private WarningDialogOptions m_warningDialogOption;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the current option for displaying a warning dialog when editing this waveform after
        /// it has been placed elsewhere.
        /// </summary>
        [DisplayName("Show warning dialog")]
        [Category("General")]
        [Description("Set this to 'No' if you do not wish to see warnings when modifying this network.")]
        public WarningDialogOptions WarningDialogOption
        {
            // Plain pass-through accessor. The value is persisted only through GetObjectData and
            // the serialization constructor, not through XML attributes.
            get
            {
                return m_warningDialogOption;
            }
            set
            {
                m_warningDialogOption = value;
            }
        }



        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the AbstractWaveformManagerConfigOption class.
        /// </summary>
        public AbstractWaveformManagerConfigOption()
        {

        }

        /// <summary>
        /// Intializes a new instance of the AbstractWaveformManagerConfigOption class.
        /// </summary>
        /// <param name="other">Another instance from which to draw initial values.</param>
        public AbstractWaveformManagerConfigOption(AbstractWaveformManagerConfigOption other) :
            base(other)
        {
            // Copy the warning dialog option. 
            this.m_warningDialogOption = other.m_warningDialogOption;
        }

        #endregion

        #region Clone

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        public override object Clone()
        {
            // Goes through the copy constructor so the base option's values and the warning choice
            // both carry over to the clone.
            return new AbstractWaveformManagerConfigOption(this);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Assists the formatter in serializing this object.
        /// </summary>
        /// <param name="info">Contains the information needed to serialize the object.</param>
        /// <param name="context">Describes the source and destination of the serialized stream.</param>
        protected AbstractWaveformManagerConfigOption(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            // Only a SerializationException is caught and traced, for example a missing entry. In
            // that case the warning option keeps its default, Yes, the first enum member.
            try
            {
                // Get the serialization identifiers.
                int version = info.GetInt32(SERIALIZATION_IDENTIFIER);

                // Get the values associated with this object.
                if (version == SERIALIZATION_VERSION)
                {
                    // Read only when the stored version equals the current one. A new field needs
                    // a new version number and a branch here so older streams stay readable.
                    m_warningDialogOption = (WarningDialogOptions)info.GetValue(
                        SERIALIZATION_WARNING_DIALOG_OPTION, typeof(WarningDialogOptions));
                }

                // Generate an exception for unsupported versions.
                else
                {
                    // Any other stored version raises UnsupportedObjectVersionException.
                    throw new Utility.UnsupportedObjectVersionException(GetType(), version);
                }
            }
            catch (SerializationException ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Populates the SerializationInfo with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">Contains the information needed to serialize the object.</param>
        /// <param name="context">Describes the source and destination of the serialized stream.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Call the base method for serialization.
            base.GetObjectData(info, context);

            // Add the serialization identifiers
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);

            // Add the display option identifier to the info.
            info.AddValue(SERIALIZATION_WARNING_DIALOG_OPTION, m_warningDialogOption);
        }

        #endregion
    }
}
