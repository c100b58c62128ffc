/*
 * Parses a mission status reply into role, echelon, fill, key and role file details and the
 * power-on BIT result code, all kept as raw element text. Parsing runs only when the base reports
 * the reply valid. A missing element makes IsValid return false; values read before it stay set
 * and later ones stay null.
 */
namespace TorteMex.SUS.Utility
{
	public class MissionStatusResponse : StatusResponse
	{
		public string RoleID
		{
			get
			{
				return roleID;
			}
		}
		
		public string EchelonID
		{
			get
			{
				return echelonID;
			}
		}
		
		public string FillFileDetails
		{
			get
			{
				return fillFileDetails;
			}
		}
		
		public string KeyFileDetails
		{
			get
			{
				return keyFileDetails;
			}
		}
		
		public string RoleFileDetails
		{
			get
			{
				return roleFileDetails;
			}
		}
		
		public string BitResult
		{
			get
			{
				return bitResult;
			}
		}
		
		public MissionStatusResponse(System.Xml.XmlNode responseNode) : base(responseNode)
		{
			// Set first so IsValid reflects only base validity.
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
				// Every value below is looked up as a direct child of the status element; the
				// first missing one throws and ends parsing.
				System.Xml.XmlElement statusElement = responseDocument.SelectSingleNode(StatusNodeName) as System.Xml.XmlElement;
				
				// Get Role ID,
				System.Xml.XmlElement roleIDElement = statusElement.SelectSingleNode(RoleIdNodeName) as System.Xml.XmlElement;
				roleID = roleIDElement.InnerText;
				
				// Get Echelon ID
				System.Xml.XmlElement echelonIDElement = statusElement.SelectSingleNode(EchelonIdNodeName) as System.Xml.XmlElement;
				echelonID = echelonIDElement.InnerText;
				
				// Get fill file details
				System.Xml.XmlElement fillFileDetailsElement = statusElement.SelectSingleNode(FillFileDetailsNodeName) as System.Xml.XmlElement;
				fillFileDetails = fillFileDetailsElement.InnerText;
				
				// Get key file details
				System.Xml.XmlElement keyFileDetailsElement = statusElement.SelectSingleNode(KeyFileDetailsNodeName) as System.Xml.XmlElement;
				keyFileDetails = keyFileDetailsElement.InnerText;
				
				// Get role file details
				System.Xml.XmlElement roleFileDetailsElement = statusElement.SelectSingleNode(RoleFileDetailsNodeName) as System.Xml.XmlElement;
				roleFileDetails = roleFileDetailsElement.InnerText;
				
				// Get BIT results.
				string innerTextToUse = string.Format("{0}/{1}", BitResultsNodeName, BitResultCodeNodeName);
				System.Xml.XmlElement bitResultsElement = statusElement.SelectSingleNode(innerTextToUse) as System.Xml.XmlElement;
				bitResult = bitResultsElement.InnerText;
			}
			catch (System.Exception)
			{
				responseValid = false;
			}
		}
		
		#region Member Variables
		private const string RoleIdNodeName = "role_id";
		private const string EchelonIdNodeName = "echelon_id";
		
		private const string FillFileDetailsNodeName = "fill_file_details";
		private const string KeyFileDetailsNodeName = "key_file_details";
		private const string RoleFileDetailsNodeName = "role_file_details";
		
		private const string BitResultsNodeName = "power_on_bit_results";
		private const string BitResultCodeNodeName = "result";
		
		private string roleID;
		private string echelonID;
		private string fillFileDetails;
		private string keyFileDetails;
		private string roleFileDetails;
		private string bitResult;
		private bool responseValid;
		#endregion
	}
}
