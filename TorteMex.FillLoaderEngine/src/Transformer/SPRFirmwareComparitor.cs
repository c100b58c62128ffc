namespace TorteMex.FillLoaderEngine.Transformer
{
	/// <summary>
	/// This class implements the IFirmwareComparitor interface for RF-7800S radios. Their versions
	/// ("07.04.00") have the major, minor and tertiary numbers of multiband versions, and are
	/// compared the same way.
	/// </summary>
	public class SPRFirmwareComparitor : MultibandFirmwareComparitor
	{
	}
}
