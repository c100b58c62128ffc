namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Values run 0 to 3, so the default is MilStd188113.
	/// </summary>
	public enum CvsdMode
	{
		MilStd188113					= 0x0,
		SincGars117dv2Compatible		= 0x1,
		Ky57117dcCompatible				= 0x2,
		FedStd1023						= 0x3,
		// The mode SoundManager converts user sound files in.
		User							= MilStd188113
	}
}
