using System;

using TorteMex.FillLoaderEngine;

namespace TorteMex.FillLoaderEngine.Transformer
{
	/// <summary>
	/// This class implements the IFirmwareComparitor interface for HF radios.
	/// </summary>
	public class HFFirmwareComparitor : IFirmwareComparitor
	{
        /// <summary>
        /// This marker means the radio's version is not known yet; the value is compared exactly,
        /// so a different case or extra spaces make it a normal version that must parse.
        /// </summary>
        private const string UNKNOWN_FIRMWARE_VER = "UNKNOWN";

		#region Public Methods

		/// <summary>
		/// Create a new instance of the HFFirmwareComparitor class.
		/// </summary>
		public HFFirmwareComparitor()
		{
		}

		#endregion

		/// <summary>
		/// defines whether the left argument is less than the right argument
		/// </summary>
		/// <param name="left">left-hand string to compare</param>
		/// <param name="right">right-hand string to compare</param>
		/// <returns>
		/// <c>true</c>  when left is less than right
		/// <c>false</c> otherwise
		/// </returns>
		public static bool IsLessThan(string left, string right)
		{
			// Both strings are parsed as HF versions, so a string that does not parse leaves this
			// method as the parse exception, not as ArgumentException.
			if((left == null) || (right == null))
				throw new System.ArgumentNullException("Neither of the arguments may be null.");

			HFFirmware leftVer = new HFFirmware(left);
			HFFirmware rightVer = new HFFirmware(right);

			return ( leftVer < rightVer );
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
				throw new ArgumentNullException("The target argument of HFFirmwareComparitor.GetClosestFirmwareVersion cannot be null.");
			if(sources == null)
				throw new ArgumentNullException("The sources argument of HFFirmwareComparitor.GetClosestFirmwareVersion cannot be null.");

			string retval = null;

			// An unknown version makes this method choose the newest build, so an empty sources
			// array throws ArgumentException here instead of returning null.
			if( target == UNKNOWN_FIRMWARE_VER )
			{
				// We are attempting to program a radio from a passive state and do not (yet) know the firmware version
				// of the radio, so we need to choose the newest one that we have for this type of radio from
				// the list
				retval = this.GetNewestFirmwareVersion( sources );
			}
			else
			{
				try
				{
					HFFirmware targetFirmware = new HFFirmware(target);
					// All sources are parsed before any comparison, so a single bad string makes
					// the whole call fail instead of being skipped.
					HFFirmware[] sourceFirmwares = new HFFirmware[sources.Length];
					for (int i = 0; i < sources.Length; i++)
						sourceFirmwares[i] = new HFFirmware(sources[i]);

					// See if we have an exact match.
					foreach (HFFirmware fw in sourceFirmwares)
					{
						// An exact match comes first, and the source's own ToString() is returned,
						// so the result is always taken from the list and not from the target
						// text.
						if (fw == targetFirmware)
						{
							retval = fw.ToString();
							break;
						}
					}

					// If no exact match, pick the first one that is less than our target. Raise to highest value.
					if (retval == null)
					{
						HFFirmware bestMatch = null;
						foreach (HFFirmware fw in sourceFirmwares)
						{
							// The result is the highest source below the target, whatever the
							// array order; for example, target 3.0 with sources 2.1, 1.5, 2.8
							// gives 2.8.
							if (bestMatch == null && fw < targetFirmware)
								bestMatch = fw;
							else if (fw < targetFirmware && fw > bestMatch)
								bestMatch = fw;
						}
						// Null is returned when no source is at or below the target, or when
						// sources is empty.
						if (bestMatch != null)
							retval = bestMatch.ToString();
					}
				}
				catch (FormatException)
				{
					// Parse failures are changed to ArgumentException, so callers only need to
					// catch the argument exception types.
					throw new ArgumentException("One of the strings does not parse into a firmware version.");
				}
				catch (OverflowException)
				{
					throw new ArgumentException("One of the strings does not parse into a firmware version.");
				}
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
				throw new ArgumentNullException("The sources argument of HFFirmwareComparitor.GetNewestFirmwareVersion cannot be null.");
			if(sources.Length == 0)
				throw new ArgumentException("Cannot pass an empty array as an argument to HFFirmwareComparitor.GetNewestFirmwareVersion.");

			HFFirmware greatest = null;
			try
			{
				HFFirmware[] sourceFirmwares = new HFFirmware[sources.Length];
				for (int i = 0; i < sources.Length; i++)
					sourceFirmwares[i] = new HFFirmware(sources[i]);

				// The empty array is rejected above, so index 0 always exists; on ties the first
				// of the equal versions is kept.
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
