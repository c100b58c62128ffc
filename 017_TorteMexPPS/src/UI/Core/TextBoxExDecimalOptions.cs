using System.ComponentModel;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Min, Max and MultipleOf are stored as double, so values like 0.1 cannot be held exactly. Any
    /// multiple-of test based on them must allow for rounding error.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TextBoxExDecimalOptions
    {
        /// <summary>
        /// A value of 0 is the default. Dividing by 0 is not a usable multiple-of test, so code
        /// that checks MultipleOf has to handle 0 separately.
        /// </summary>
        private const double DEFAULT_MULTIPLE_OF = 0;

        private double m_min;
        private double m_max = 100;
        /// <summary>
        /// The default is two decimal places. Nothing here stops the value from being negative.
        /// </summary>
        private int m_precision = 2;
        private double m_multipleOf = DEFAULT_MULTIPLE_OF;
        private bool m_allowLeadingZeros;
        private bool m_allowTrailingZeros;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TextBoxExDecimalOptions()
        {
        }

        /// <summary>
        /// Makes a copy of this object.
        /// </summary>
        /// <param name="other">The other object to copy.</param>
        public void CopyFrom(TextBoxExDecimalOptions other)
        {
            // A null argument throws NullReferenceException. All six fields must be copied, so a
            // new field also has to be added here.
            m_min = other.m_min;
            m_max = other.m_max;
            m_precision = other.m_precision;
            m_multipleOf = other.m_multipleOf;
            m_allowLeadingZeros = other.m_allowLeadingZeros;
            m_allowTrailingZeros = other.m_allowTrailingZeros;
        }

        /// <summary>
        /// Gets or sets the minimum decimal value.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("The minimum allowed decimal value.")]
        public double Min
        {
            get { return m_min; }
            set { m_min = value; }
        }

        /// <summary>
        /// Gets or sets the maximum decimal value.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("The maximum allowed decimal value.")]
        public double Max
        {
            get { return m_max; }
            set { m_max = value; }
        }
        /// <summary>
        /// Gets or sets the maximum decimal places allowed in the string.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("The maximum number of decimal places that may be defined.")]
        public int Precision
        {
            get { return m_precision; }
            set { m_precision = value; }
        }

        /// <summary>
        /// Gets or sets the value that the decimal must be a multiple of.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("A value the decimal value must be a multiple of.")]
        public double MultipleOf
        {
            get { return m_multipleOf; }
            set { m_multipleOf = value; }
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
        /// Gets or sets whether or not trailing zeros are allowed or not.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("Whether trailing zeros are allowed or not.")]
        public bool AllowTrailingZeros
        {
            get { return m_allowTrailingZeros; }
            set { m_allowTrailingZeros = value; }
        }

        /// <summary>
        /// Gets a textual representation of this object.
        /// To be used in property grids, etc.
        /// </summary>
        /// <returns>A textual representation of this object.</returns>
        public override string ToString()
        {
            // Example: with the defaults this gives "0-100, Precision=2, MultipleOf=0". The
            // numbers are formatted with the current culture, so the decimal separator may be a
            // comma.
            return m_min + "-" + m_max + ", Precision=" + m_precision + ", MultipleOf=" + m_multipleOf;
        }
    }
}
