/*
 * Three option holders store the limits for a text box's integer, unsigned and decimal input, each
 * shown in a property grid as an expandable object. Each keeps private fields with defaults: a
 * range of 0 to 100 and leading zeros disallowed, plus two decimal places and no trailing zeros
 * for decimals. CopyFrom copies every field from another instance, and ToString gives the
 * collapsed summary.
 */
using System.ComponentModel;
using System.Windows;


namespace TorteMex.PPS.UI.Core
{
	/// <summary>
	/// ExpandableObjectConverter lets a property grid list Min, Max and AllowLeadingZeros as child
	/// rows under the owning property. NotifyParentProperty on each makes an edit to a child
	/// refresh that parent row.
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
	public class TextBoxExIntegerOptions
	{
		int m_min = 0;
		int m_max = 100;
		bool m_allowLeadingZeros = false;

		public TextBoxExIntegerOptions()
		{
		}

		/// <summary>
		/// Reads the private fields of other directly, so the receiver ends up equal to it. A null
		/// other throws NullReferenceException at the first read.
		/// </summary>
		public void CopyFrom(TextBoxExIntegerOptions other)
		{
			m_min = other.m_min;
			m_max = other.m_max;
			m_allowLeadingZeros = other.m_allowLeadingZeros;
		}

		[Description("The minimum allowed integer value.")]
		[NotifyParentProperty(true)]
		public int Min
		{
			get { return m_min; }
			set { m_min = value; }
		}

		[Description("The maximum allowed integer value.")]
		[NotifyParentProperty(true)]
		public int Max
		{
			get { return m_max; }
			set { m_max = value; }
		}

		[NotifyParentProperty(true)]
		[Description("Whether leading zeros are allowed or not.")]
		public bool AllowLeadingZeros
		{
			get { return m_allowLeadingZeros; }
			set { m_allowLeadingZeros = value; }
		}

		public override string ToString()
		{
			// The leading empty string makes every + a string concatenation, so the defaults show
			// as "0-100" in the collapsed row.
			return "" + m_min + "-" + m_max;
		}
	}

	[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
	public class TextBoxExUnsignedIntegerOptions
	{
		uint m_min = 0;
		uint m_max = 100;
		bool m_allowLeadingZeros = false;

		public TextBoxExUnsignedIntegerOptions()
		{
		}

		/// <summary>
		/// Works like the signed CopyFrom. Because the fields are uint, neither limit can hold a
		/// negative value.
		/// </summary>
		public void CopyFrom(TextBoxExUnsignedIntegerOptions other)
		{
			m_min = other.m_min;
			m_max = other.m_max;
			m_allowLeadingZeros = other.m_allowLeadingZeros;
		}

		[Description("The minimum allowed unsigned integer value.")]
		[NotifyParentProperty(true)]
		public uint Min
		{
			get { return m_min; }
			set { m_min = value; }
		}

		[Description("The maximum allowed unsigned integer value.")]
		[NotifyParentProperty(true)]
		public uint Max
		{
			get { return m_max; }
			set { m_max = value; }
		}

		[NotifyParentProperty(true)]
		[Description("Whether leading zeros are allowed or not.")]
		public bool AllowLeadingZeros
		{
			get { return m_allowLeadingZeros; }
			set { m_allowLeadingZeros = value; }
		}

		public override string ToString()
		{
			return "" + m_min + "-" + m_max;
		}
	}

	[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
	public class TextBoxExDecimalOptions
	{
		double m_min = 0;
		double m_max = 100;
		int m_precision = 2;
		double m_multipleOf = 0.0;
		bool m_allowLeadingZeros = false;
		bool m_allowTrailingZeros = false;

		public TextBoxExDecimalOptions()
		{
		}

		/// <summary>
		/// Copies all six fields. A field added to this class must be added here too, or copies
		/// keep its default.
		/// </summary>
		public void CopyFrom(TextBoxExDecimalOptions other)
		{
			m_min = other.m_min;
			m_max = other.m_max;
			m_precision = other.m_precision;
			m_multipleOf = other.m_multipleOf;
			m_allowLeadingZeros = other.m_allowLeadingZeros;
			m_allowTrailingZeros = other.m_allowTrailingZeros;
		}

		[NotifyParentProperty(true)]
		[Description("The minimum allowed decimal value.")]
		public double Min
		{
			get { return m_min; }
			set { m_min = value; }
		}

		[NotifyParentProperty(true)]
		[Description("The maximum allowed decimal value.")]
		public double Max
		{
			get { return m_max; }
			set { m_max = value; }
		}

		[NotifyParentProperty(true)]
		[Description("The maximum number of decimal places that may be defined.")]
		public int Precision
		{
			get { return m_precision; }
			set { m_precision = value; }
		}

		[Description("A value the decimal value must be a multiple of.")]
		[NotifyParentProperty(true)]
		public double MultipleOf
		{
			get { return m_multipleOf; }
			set { m_multipleOf = value; }
		}

		[Description("Whether leading zeros are allowed or not.")]
		[NotifyParentProperty(true)]
		public bool AllowLeadingZeros
		{
			get { return m_allowLeadingZeros; }
			set { m_allowLeadingZeros = value; }
		}

		[Description("Whether trailing zeros are allowed or not.")]
		[NotifyParentProperty(true)]
		public bool AllowTrailingZeros
		{
			get { return m_allowTrailingZeros; }
			set { m_allowTrailingZeros = value; }
		}

		public override string ToString()
		{
			// Also shows precision and multiple, so the defaults render as "0-100, Precision=2,
			// MultipleOf=0". The doubles are formatted with the current culture, so 0.5 may appear
			// as "0,5".
			return "" + m_min + "-" + m_max + ", Precision=" + m_precision + ", MultipleOf=" + m_multipleOf;
		}
	}
}
