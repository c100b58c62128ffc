using System.Xml;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// A battery status response: a li_ion element with the lithium battery's readings, or an
	/// aa_pack element with the alkaline pack's status (ok, low or critical). A li_ion block wins
	/// when both are present. A missing or unparsable value makes IsValid return false.
	/// </summary>
	public class BatteryStatusResponse : StatusResponse
	{
		public BatteryType Type { get { return type; } }
		public BatteryStatus Status { get { return status; } }
		public string DisplayableStatus { get { return status.ToString(); } }
		public int Temperature { get { return temperature; } }
		public string Id { get { return id; } }
		public int NominalCapacity { get { return nominalCapacity; } }
		public int CompensatedCapacity { get { return compensatedCapacity; } }
		public int DesignCapacity { get { return designCapacity; } }
		public int LastDischarge { get { return lastDischarge; } }
		public int Volts { get { return volts; } }

		public BatteryStatusResponse(XmlNode responseNode) : base(responseNode)
		{
			responseValid = true;
			if (IsValid())
			{
				ParseXml();
			}
		}

		public override bool IsValid()
		{
			return (base.IsValid() && responseValid);
		}

		/// <summary>
		/// Charge in percent: compensated over design capacity for a lithium battery, capped at
		/// 100; 85, 35 or 0 for an alkaline pack that is ok, low or critical.
		/// </summary>
		public int GetBatteryLevel()
		{
			int level = 0;
			if (type == BatteryType.LithiumIon)
			{
				level = System.Math.Min((compensatedCapacity * 100) / designCapacity, 100);
			}
			else if (status == BatteryStatus.Ok)
			{
				level = 85;
			}
			else if (status == BatteryStatus.Low)
			{
				level = 35;
			}
			return level;
		}

		private void ParseXml()
		{
			try
			{
				XmlElement statusElement = responseDocument.SelectSingleNode(StatusNodeName) as XmlElement;
				XmlElement liIonElement = statusElement.SelectSingleNode(LiIonNodeName) as XmlElement;
				XmlElement aaPackElement = statusElement.SelectSingleNode(AaPackNodeName) as XmlElement;
				if (liIonElement != null)
				{
					type = BatteryType.LithiumIon;
					compensatedCapacity = int.Parse(liIonElement.SelectSingleNode(CompensatedCapacityNodeName).InnerText);
					designCapacity = int.Parse(liIonElement.SelectSingleNode(DesignCapacityNodeName).InnerText);
					nominalCapacity = int.Parse(liIonElement.SelectSingleNode(NominalCapacityNodeName).InnerText);
					temperature = int.Parse(liIonElement.SelectSingleNode(TemperatureNodeName).InnerText);
					lastDischarge = int.Parse(liIonElement.SelectSingleNode(LastDischargeNodeName).InnerText);
					volts = int.Parse(liIonElement.SelectSingleNode(VoltsNodeName).InnerText);
					id = liIonElement.SelectSingleNode(IdNodeName).InnerText;
					// A design capacity of zero gives no charge level.
					responseValid = designCapacity != 0;
					status = BatteryStatus.Ok;
					XmlNode liIonStatus = liIonElement.SelectSingleNode(StatusNodeName);
					if (liIonStatus != null)
					{
						status = ParseStatus(liIonStatus.InnerText);
					}
				}
				else
				{
					type = BatteryType.Alkaline;
					status = ParseStatus(aaPackElement.SelectSingleNode(StatusNodeName).InnerText);
				}
			}
			catch (System.Exception)
			{
				responseValid = false;
			}
		}

		/// <summary>
		/// The status text must be ok, low or critical in lower case; anything else throws.
		/// </summary>
		private static BatteryStatus ParseStatus(string statusText)
		{
			switch (statusText)
			{
				case "ok": return BatteryStatus.Ok;
				case "low": return BatteryStatus.Low;
				case "critical": return BatteryStatus.Critical;
				default: throw new System.FormatException(statusText);
			}
		}

		#region Member Variables
		private const string LiIonNodeName = "li_ion";
		private const string AaPackNodeName = "aa_pack";
		private const string CompensatedCapacityNodeName = "compensated_available_capacity";
		private const string DesignCapacityNodeName = "design_capacity";
		private const string NominalCapacityNodeName = "nominal_available_capacity";
		private const string TemperatureNodeName = "temperature";
		private const string LastDischargeNodeName = "last_discharge";
		private const string VoltsNodeName = "voltage";
		private const string IdNodeName = "id";

		private BatteryType type = BatteryType.Unknown;
		private BatteryStatus status = BatteryStatus.Unknown;
		private int temperature;
		private string id = string.Empty;
		private int nominalCapacity;
		private int compensatedCapacity;
		private int designCapacity;
		private int lastDischarge;
		private int volts;
		private bool responseValid;
		#endregion
	}
}
