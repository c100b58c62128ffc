using System;

namespace TorteMex.FillLoaderEngine.Transformer
{
	/// <summary>
	/// Thrown by ComparitorFactory for a radio type string that is not in its list.
	/// </summary>
	public class NoSuchComparitorException : Exception
	{
		public NoSuchComparitorException(string message) : base(message)
		{
		}
	}
	/// <summary>
	/// Summary description for FirmwareComparitorFactory.
	/// </summary>
	public class ComparitorFactory
	{
		/// <summary>
		/// The radio type must match one of the listed strings exactly, case included; null or any
		/// other value throws NoSuchComparitorException.
		/// </summary>
		public static IFirmwareComparitor GetComparitor(string radioType)
		{
				IFirmwareComparitor rval = null;

			// If we are programming the AN/PRC-117F or a multiband manpack, use the multiband firmware comparitor.
			if(radioType == "AN/PRC-117F" || radioType == "RF-5800M-MP" || radioType == "RF-5800U-MP")
				rval = new MultibandFirmwareComparitor();

			// If we are programming any other type of handheld or VHF manpack, use the VUL/OS firmware comparitor
			else if(radioType == "RF-5800V-MP" || radioType == "RF-5800V-HH" || 
				radioType == "RF-5800M-HH" || radioType == "RF-5400V-SR")
				rval = new VULOSFirmwareComparitor();

			// MTR firmware comparitor
			else if(radioType == "RF-7800S")
				rval = new SPRFirmwareComparitor();

			// HF comparitor
			else if(radioType == "RF-5800H-MP" || radioType == "RF-7800H-MP" || radioType == "MPR-9600-MP" || radioType == "AN/PRC-150C")
				rval = new HFFirmwareComparitor();

			else
				throw new NoSuchComparitorException("No IFirmwareComparitor exists for " + radioType + ".");

			return rval;
		}
	}
}
