/*
 * Picks reading or writing, with WaveRead as zero and WaveWrite as one.
 */
namespace TorteMex.SUS.Utility
{
	public enum WaveOpenMode
	{
		WaveRead		=	0,
		WaveWrite		=	1
	}
}
