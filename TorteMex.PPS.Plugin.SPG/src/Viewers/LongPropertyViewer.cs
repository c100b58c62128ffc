using TorteMex.PPS.Plugin.SPG.Viewers;
using VisualHint.SmartPropertyGrid;


namespace TorteMex.PPS.Plugin.SPG.Viewers
{
	/// <summary>
	/// Description of LongPropertyViewer.
	/// </summary>
	public class LongPropertyViewer : TextPropertyViewer
	{
		private int m_digits = 1;

		/// <summary>
		/// Constructor.
		/// </summary>
		public LongPropertyViewer()
			: base()
		{
		}


		/// <summary>
		/// Gets or sets the number of digits to display.
		/// </summary>
		public int Digits
		{
			get { return m_digits; }
            set { m_digits = value; }
		}


		/// <summary>
		/// Specifies how the value should be displayed
		/// </summary>
		/// <returns></returns>
		protected override string GenerateDisplayString()
		{
			string displayValue = null;
			object value = Value.GetValue();
			if ( value != null )
			{
                // Pads with leading zeros to m_digits places; for example, 42 with 4 digits shows
                // "0042".
                displayValue = ((long)value).ToString(new string('0', m_digits));
			}
			// A null value is shown as an empty string rather than null.
			return displayValue ?? string.Empty;
		}
	}
}
