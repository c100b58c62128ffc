namespace TorteMex.FillLoaderEngine.Transformer
{
	/// <summary>
	/// Knows the plan versions that the transformers turn into fill scripts.
	/// </summary>
	public class TransformerFactory
	{
		/// <summary>
		/// The version of the radio plans these transformers read: 3.1, the version whose plans carry
		/// the VHFRPA_31_Plan content that RPAPlan passes over.
		/// </summary>
		private static readonly string[] supportedPlanVersions = { "3.1" };

		public static string[] GetSupportedPlanVersions()
		{
			return (string[])supportedPlanVersions.Clone();
		}
	}
}
