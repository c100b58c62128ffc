using System;

namespace TorteMex.FillLoaderEngine.Transformer
{
	/// <summary>
	/// This class implements the IFirmwareComparitor interface for VHF handheld and manpack radios
	/// (VUL/OS versions such as "v2.13b").
	/// </summary>
	public class VULOSFirmwareComparitor : IFirmwareComparitor
	{
		/// <summary>
		/// Get the S/W revision from the passed-in collection that matches the target, or else the
		/// highest one below it (later S/W cannot be loaded onto an earlier radio); null when none is.
		/// </summary>
		public string GetClosestFirmwareVersion(string target, string[] sources)
		{
			if(target == null)
				throw new ArgumentNullException("The target argument of VULOSFirmwareComparitor.GetClosestFirmwareVersion cannot be null.");
			if(sources == null)
				throw new ArgumentNullException("The sources argument of VULOSFirmwareComparitor.GetClosestFirmwareVersion cannot be null.");

			VULOSFirmware[] sourceFirmwares = Parse(sources);
			VULOSFirmware targetFirmware = Parse(new string[] { target })[0];
			VULOSFirmware bestMatch = null;
			foreach (VULOSFirmware fw in sourceFirmwares)
			{
				if (fw == targetFirmware)
					return fw.ToString();
				if (fw < targetFirmware && (bestMatch == null || fw > bestMatch))
					bestMatch = fw;
			}
			return bestMatch == null ? null : bestMatch.ToString();
		}

		/// <summary>
		/// Get the "greatest" S/W revision from the passed-in collection of revisions.
		/// </summary>
		public string GetNewestFirmwareVersion(string[] sources)
		{
			if(sources == null)
				throw new ArgumentNullException("The sources argument of VULOSFirmwareComparitor.GetNewestFirmwareVersion cannot be null.");
			if(sources.Length == 0)
				throw new ArgumentException("Cannot pass an empty array as an argument to VULOSFirmwareComparitor.GetNewestFirmwareVersion.");

			VULOSFirmware[] sourceFirmwares = Parse(sources);
			VULOSFirmware greatest = sourceFirmwares[0];
			foreach (VULOSFirmware fw in sourceFirmwares)
			{
				if (fw > greatest)
					greatest = fw;
			}
			return greatest.ToString();
		}

		private static VULOSFirmware[] Parse(string[] versions)
		{
			try
			{
				return Array.ConvertAll(versions, version => new VULOSFirmware(version));
			}
			catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is IndexOutOfRangeException)
			{
				throw new ArgumentException("One of the strings does not parse into a firmware version.");
			}
		}
	}
}
