namespace TorteMex.PPS.Utility
{
	using System;
	using System.Linq;
	using TorteMex.PPS.CPA.Contracts;
	using TorteMex.PPS.Plugin.Core;

	/// <summary>
	/// Contains logic associated with sovereign key versioning
	/// </summary>
	public static class SovereignKeyValidationHelper
	{
		//Radio Names
		private static readonly string RADIO_152 = "AN/PRC-152";
		private static readonly string RADIO_310M = "RF-310M-HH";

		//Value of Properties
		private static readonly string CRYPTO_MODE = "CryptoMode";
		private static readonly string DES = "SOV";
		private static readonly string AES128 = "AESSOV128";
		private static readonly string AES256 = "AESSOV256";

		//CPA versions
		private static readonly string CPA_152_1_6_RC1 = "1.1.627.1417";
		private static readonly string CPA_310M_1_1_RC1 = "1.0.342.1554";
		private static readonly string CPA_310M_1_2_RC1 = "1.0.685.602";

		//Validation Keys
		private static readonly string SOVEREIGN_KEY_VALIDATION = "SovereignKeyInUseNotSupported";

		/// <summary>
		/// Validates if the sovereign key versioning if wrong with the current CPA version.
		/// </summary>
		/// <param name="waveform"></param>
		/// <param name="status"></param>
		public static void Validate(AbstractWaveformManager waveform, IValidatorStatus status)
		{
			Version station152 = GetStationVersion(waveform, RADIO_152);
			Version station310M = GetStationVersion(waveform, RADIO_310M);

			string cryptoMode = waveform.GetPropertyValue(CRYPTO_MODE);
			// Plain sovereign mode has a lower minimum version for the 310M radio than the AES
			// modes. The 152 radio needs the same minimum version for every mode.
			if (cryptoMode == DES)
			{
				// A station that is not in the network gives null and is skipped. The comparison
				// is strict, so a radio at exactly the minimum version passes.
				if (station152 != null && station152 < (new Version(CPA_152_1_6_RC1)))
				{
					AddSovereignKeyWarning(waveform, status, RADIO_152, cryptoMode);
				}

				if (station310M != null && station310M < (new Version(CPA_310M_1_1_RC1)))
				{
					AddSovereignKeyWarning(waveform, status, RADIO_310M, cryptoMode);
				}
			}
			else if (cryptoMode == AES128 || cryptoMode == AES256)
			{
				if (station152 != null && station152 < (new Version(CPA_152_1_6_RC1)))
				{
					AddSovereignKeyWarning(waveform, status, RADIO_152, cryptoMode);
				}

				// The AES modes need the newer 310M version.
				if (station310M != null && station310M < (new Version(CPA_310M_1_2_RC1)))
				{
					AddSovereignKeyWarning(waveform, status, RADIO_310M, cryptoMode);
				}
			}
		}

		private static void AddSovereignKeyWarning(AbstractWaveformManager waveform, IValidatorStatus status, string friendlyName, string cryptoMode)
		{
			//If we haven't attached the top level version wide warning, do it now
			if (!status.ValidationData.ContainsKey(SOVEREIGN_KEY_VALIDATION))
			{
				var result = new ValidationResult
				{
					Type = ValidationResultType.Warning,
					Description = waveform.ResourceManager.GetString("SovereignKeyInUseNotSupported_Title"),
					DefaultState = ValidationResultState.Hidden,
				};

				status.AddResult(result);

				status.ValidationData.Add(SOVEREIGN_KEY_VALIDATION, result);
			}

			//Attach a detailed radio/sovereign key version warning
			var parentResult = (IValidationResult)status.ValidationData[SOVEREIGN_KEY_VALIDATION];

			var validationResult = new ValidationResult
			{
				Type = ValidationResultType.Warning,
				SourcePlugin = waveform,
				SourceObject = waveform,

				Description = String.Format(waveform.ResourceManager.GetString("SovereignKeyInUseNotSupported_Message"), friendlyName, waveform.GetDisplayString(CRYPTO_MODE, cryptoMode)),
				PropertyName = CRYPTO_MODE,
				PropertyDisplayName = waveform.GetDisplayName(CRYPTO_MODE).DisplayName
			};

			// Each radio that fails adds its own child warning, so a second call for the same
			// radio adds a duplicate child.
			parentResult.AddChildResult(validationResult);
		}

		/// <summary>
		/// Returns the version of the member station with the specified friendly name.
		/// </summary>
		/// <param name="waveform"></param>
		/// <param name="friendlyName"></param>
		/// <returns></returns>
		private static Version GetStationVersion(AbstractWaveformManager waveform, string friendlyName)
		{
			Version version = null;

			// Only the first member station with a matching friendly name counts.
			var station = waveform.GetAssociatedNetwork().MemberStations.FirstOrDefault(s => s.FriendlyName == friendlyName);
			if (station != null)
			{
				// The Version constructor throws if the station's version string is not in the
				// form "a.b[.c[.d]]".
				version = new Version(station.Version);
			}

			return version;
		}
	}
}
