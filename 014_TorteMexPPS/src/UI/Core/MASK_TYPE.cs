namespace TorteMex.PPS.UI.Core
{
    /// <summary>
	/// Enumerated mask types
	/// </summary>
	public enum MASK_TYPE:int
	{
		/// <summary>
		/// Says which mask, if any, the IP address input applies.
		/// </summary>
		NONE, 
		SUBNET,
		EDIT
	} ; 
}
