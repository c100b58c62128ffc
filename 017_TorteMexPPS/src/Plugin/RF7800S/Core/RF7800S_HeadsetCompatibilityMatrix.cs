/*
 * Adds no members; all compatibility matrix behaviour is inherited from
 * AbstractHeadsetCompatibilityMatrix.
 */
using TorteMex.PPS.CPA.Contracts;



namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	public class RF7800S_HeadsetCompatibilityMatrix : AbstractHeadsetCompatibilityMatrix
	{
		#region Declares
		#endregion

		#region Constructor
		#endregion

	}
}
