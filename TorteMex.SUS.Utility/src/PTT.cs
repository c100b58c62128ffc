namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// One push to talk button setting of a net or switch: the button number (1-based), its
	/// function and its group, as in the num, func and group attributes of a ptt element.
	/// </summary>
	public struct PTT
	{
		public int ButtonNumber;
		public string Function;
		public string Group;

		public PTT(int buttonNumber, string function, string group)
		{
			ButtonNumber = buttonNumber;
			Function = function;
			Group = group;
		}
	}
}
