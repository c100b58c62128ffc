using System.ComponentModel;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// This mirrors TextBoxExIntegerOptions but uses uint, so negative bounds cannot be set.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TextBoxExUnsignedIntegerOptions
    {
        private uint m_min;
        /// <summary>
        /// The default range is 0 to 100. The minimum can never go below 0, but nothing here checks
        /// that Min is not greater than Max.
        /// </summary>
        private uint m_max = 100;
        private bool m_allowLeadingZeros;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TextBoxExUnsignedIntegerOptions()
        {
        }

        /// <summary>
        /// Makes a copy of this object.
        /// </summary>
        /// <param name="other">The other object to copy.</param>
        public void CopyFrom(TextBoxExUnsignedIntegerOptions other)
        {
            // A null argument throws NullReferenceException.
            m_min = other.m_min;
            m_max = other.m_max;
            m_allowLeadingZeros = other.m_allowLeadingZeros;
        }

        /// <summary>
        /// Gets or sets the minimum unsigned integer value.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("The minimum allowed unsigned integer value.")]
        public uint Min
        {
            get { return m_min; }
            set { m_min = value; }
        }

        /// <summary>
        /// Gets or sets the maximum unsigned integer value.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("The maximum allowed unsigned integer value.")]
        public uint Max
        {
            get { return m_max; }
            set { m_max = value; }
        }

        /// <summary>
        /// Gets or sets whether or not leading zeros are allowed or not.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("Whether leading zeros are allowed or not.")]
        public bool AllowLeadingZeros
        {
            get { return m_allowLeadingZeros; }
            set { m_allowLeadingZeros = value; }
        }

        /// <summary>
        /// Gets a textual representation of this object.
        /// To be used in property grids, etc.
        /// </summary>
        /// <returns>A textual representation of this object.</returns>
        public override string ToString()
        {
            // Example: with the defaults this gives "0-100". AllowLeadingZeros does not appear in
            // the text.
            return m_min + "-" + m_max;
        }
    }
}
