using System.ComponentModel;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// This is shown in the grid as an expandable node, and the collapsed row shows "Min-Max".
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TextBoxExIntegerOptions
    {
        private int m_min;
        /// <summary>
        /// The default range is 0 to 100. Nothing here checks that Min is not greater than Max.
        /// </summary>
        private int m_max = 100;
        private bool m_allowLeadingZeros;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TextBoxExIntegerOptions()
        {
        }

        /// <summary>
        /// Makes a copy of this object.
        /// </summary>
        /// <param name="other">The other object to copy.</param>
        public void CopyFrom(TextBoxExIntegerOptions other)
        {
            // A null argument throws NullReferenceException.
            m_min = other.m_min;
            m_max = other.m_max;
            m_allowLeadingZeros = other.m_allowLeadingZeros;
        }

        /// <summary>
        /// Gets or sets the Minimum integer value.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("The minimum allowed integer value.")]
        public int Min
        {
            get { return m_min; }
            set { m_min = value; }
        }

        /// <summary>
        /// Gets or sets the Maximum integer value.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("The maximum allowed integer value.")]
        public int Max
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
