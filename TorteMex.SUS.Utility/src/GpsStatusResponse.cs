/*
 * Parses a GPS status reply into two results: a count of satellites with a nonzero signal reading,
 * and whether the fix value reaches 3. The constructor parses only if the base reports the reply
 * valid. Any parsing error marks the object invalid through IsValid instead of throwing.
 */
namespace TorteMex.SUS.Utility
{
	public class GpsStatusResponse : StatusResponse
	{
		public int NumberOfGoodSatellites 
		{
			get
			{
				return numberOfGoodSatellites;
			}
		}
		
		public bool IsGpsFixGood
		{
			get
			{
				// A fix value of 3 or more counts as good; 2 does not.
				return gpsFix >= GoodGpsFixValue;
			}
		}
		
		public GpsStatusResponse(System.Xml.XmlNode responseNode) : base(responseNode)
		{
			// Set before IsValid so that check reflects only the base validity; ParseXml may then
			// clear it.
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
		
		private void ParseXml()
		{
			try
			{
				System.Xml.XmlElement statusElement = responseDocument.SelectSingleNode(StatusNodeName) as System.Xml.XmlElement;
				
				// Get the number of satellites that are good.
				numberOfGoodSatellites = 0;
				System.Xml.XmlElement spaceVehicleInfoElement = statusElement.SelectSingleNode(SpaceVehicleNodeName) as System.Xml.XmlElement;
				// Example: satellites with cno values 0, 35 and 41 give a count of 2. A child that
				// is not an element, or that lacks a numeric cno, throws and makes the whole
				// response invalid.
				foreach (System.Xml.XmlNode childNode in spaceVehicleInfoElement.ChildNodes)
				{
					System.Xml.XmlElement satelliteElement = childNode as System.Xml.XmlElement;
					string cnoString = satelliteElement.GetAttribute(CnoAttributeName);
					int cnoInt = int.Parse(cnoString);
					// If the cno != 0, then it is a good satellite.
					if (cnoInt != 0)
					{
						numberOfGoodSatellites++;
					}
				}
				
				// Determine if the GPS is in good FIX
				System.Xml.XmlElement gpsFixElement = statusElement.SelectSingleNode(GpsFixNodeName) as System.Xml.XmlElement;
				string gpsFixString = gpsFixElement.GetAttribute(GpsFixValueAttributeName);
				gpsFix = int.Parse(gpsFixString);
			}
			catch (System.Exception)
			{
				responseValid = false;
			}
		}
		
		#region Member Variables
		private const string SpaceVehicleNodeName = "space_vehicle_info";
		private const string SatelliteNodeName = "satellite";
		private const string CnoAttributeName = "cno";
		
		private const string GpsFixNodeName = "gps_fix";
		private const string GpsFixValueAttributeName = "value";
		
		private const int GoodGpsFixValue = 3;
		
		private int numberOfGoodSatellites;
		private int gpsFix;
		private bool responseValid;
		#endregion
	}
}
