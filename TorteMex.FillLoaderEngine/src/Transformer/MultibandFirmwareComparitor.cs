using System;
namespace TorteMex.FillLoaderEngine.Transformer
{
	/// <summary>
	/// This class implements the IFirmwareComparitor interface for Multiband radios.
	/// </summary>
	public class MultibandFirmwareComparitor : IFirmwareComparitor
	{
		/// <summary>
		/// Create a new instance of the MultibandFirmwareComparitor class.
		/// </summary>
		public MultibandFirmwareComparitor()
		{
		}

		#region IFirmwareComparitor implementation

		/// <summary>
		/// Get the S/W revision from the passed-in collection that most closely matches the target
		/// string without being greater than the target (no way to load later S/W onto an earlier
		/// radio).
		/// </summary>
		/// <param name="target">Target revision string.</param>
		/// <param name="sources">Array of S/W revision strings to choose from.</param>
		/// <returns>Closest-matching revision string.</returns>
		public string GetClosestFirmwareVersion(string target, string[] sources)
		{
			// Check for nulls.
			if(target == null)
				throw new ArgumentNullException("The target argument of MultibandFirmwareComparitor::GetClosestFirmwareVersion cannot be null.");
			if(sources == null)
				throw new ArgumentNullException("The sources argument of MultibandFirmwareComparitor::GetClosestFirmwareVersion cannot be null.");

			string retval = null;

			try
			{
				// The target is always parsed, so Multiband has no unknown-version path; a target
				// that does not parse gives ArgumentException.
				MultibandFirmware targetFirmware = new MultibandFirmware(target);
				MultibandFirmware[] sourceFirmwares = new MultibandFirmware[sources.Length];
				for (int i = 0; i < sources.Length; i++)
					sourceFirmwares[i] = new MultibandFirmware(sources[i]);

				// See if we have an exact match.
				foreach (MultibandFirmware fw in sourceFirmwares)
				{
					if (fw == targetFirmware)
					{
						retval = fw.ToString();
						break;
					}
				}

				// If no exact match, pick the first one that is less than our target. Raise to highest value.
				if (retval == null)
				{
					// The highest source below the target is picked; for example, target 4.2 with
					// sources 3.9, 4.0, 4.5 gives 4.0.
					MultibandFirmware bestMatch = null;
					foreach (MultibandFirmware fw in sourceFirmwares)
					{
						if (bestMatch == null && fw < targetFirmware)
							bestMatch = fw;
						else if (fw < targetFirmware && fw > bestMatch)
							bestMatch = fw;
					}
					// Null is returned when no source is at or below the target, or when sources
					// is empty.
					if (bestMatch != null)
						retval = bestMatch.ToString();
				}
			}
			catch (FormatException)
			{
				throw new ArgumentException("One of the strings does not parse into a firmware version.");
			}
			catch (OverflowException)
			{
				throw new ArgumentException("One of the strings does not parse into a firmware version.");
			}
			return retval;
		}

		/// <summary>
		/// Get the "greatest" S/W revision from the passed-in collection of revisions.
		/// </summary>
		/// <param name="sources">Array of revision strings.</param>
		/// <returns>Greatest revision string</returns>
		public string GetNewestFirmwareVersion(string[] sources)
		{
			// Check for nulls and insufficient length.
			if(sources == null)
				throw new ArgumentNullException("The sources argument of MultibandFirmwareComparitor::GetNewestFirmwareVersion cannot be null.");
			if(sources.Length == 0)
				throw new ArgumentException("Cannot pass an empty array as an argument to MultibandFirmwareComparitor::GetNewestFirmwareVersion.");

			MultibandFirmware greatest = null;
			try
			{
				MultibandFirmware[] sourceFirmwares = new MultibandFirmware[sources.Length];
				for (int i = 0; i < sources.Length; i++)
					sourceFirmwares[i] = new MultibandFirmware(sources[i]);

				// The empty array is rejected above, so index 0 exists; on ties the earliest
				// version is kept.
				greatest = sourceFirmwares[0];
				for (int i = 1; i < sourceFirmwares.Length; i++)
				{
					if (sourceFirmwares[i] > greatest)
						greatest = sourceFirmwares[i];
				}
			}
			catch (FormatException)
			{
				throw new ArgumentException("One of the strings does not parse into a firmware version.");
			}
			catch (OverflowException)
			{
				throw new ArgumentException("One of the strings does not parse into a firmware version.");
			}
			return greatest.ToString();
		}

		#endregion
	}
}
