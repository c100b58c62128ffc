/*
 * Parses a status reply holding signal strength and transmit, receive and voice-trigger flags.
 * Parsing runs only when the base reports the reply valid. Any missing element or unparsable text
 * marks the response invalid instead of throwing.
 */
namespace TorteMex.SUS.Utility
{
	public class InfoStatusResponse : StatusResponse
	{
		public int SignalStrength 
		{
			get
			{
				return signalStrength;
			}
		}
		
		public bool TxStatus
		{
			get
			{
				return txStatus;
			}
		}
		
		public bool RxStatus
		{
			get
			{
				return rxStatus;
			}
		}
		
		public bool VoxTriggered
		{
			get
			{
				return voxTriggered;
			}
		}
		
		public InfoStatusResponse(System.Xml.XmlNode responseNode) : base(responseNode)
		{
			// Set first so IsValid reflects only base validity before parsing.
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
				
				// Get the signal strength.
				System.Xml.XmlElement signalStrengthElement = statusElement.SelectSingleNode(SignalStrengthNodeName) as System.Xml.XmlElement;
				signalStrength = int.Parse(signalStrengthElement.InnerText);
				
				System.Xml.XmlElement txStatusElement = statusElement.SelectSingleNode(TxStatusNodeName) as System.Xml.XmlElement;
				// The text must read true or false in any letter case; anything else, such as 1,
				// throws.
				txStatus = bool.Parse(txStatusElement.InnerText.ToLower());
				
				System.Xml.XmlElement rxStatusElement = statusElement.SelectSingleNode(RxStatusNodeName) as System.Xml.XmlElement;
				rxStatus = bool.Parse(rxStatusElement.InnerText.ToLower());
				
				System.Xml.XmlElement voxTriggeredElement = statusElement.SelectSingleNode(VoxTriggeredNodeName) as System.Xml.XmlElement;
				voxTriggered = bool.Parse(voxTriggeredElement.InnerText.ToLower());
			}
			catch (System.Exception)
			{
				// Values parsed before the failure stay set, so the properties mean something only
				// when IsValid returns true.
				responseValid = false;
			}
		}
		
		#region Member Variables
		private const string SignalStrengthNodeName = "signal_strength";
		private const string TxStatusNodeName = "tx_status";
		private const string RxStatusNodeName = "rx_status";
		private const string VoxTriggeredNodeName = "vox_triggered";
		
		private int signalStrength;
		private bool txStatus;
		private bool rxStatus;
		private bool voxTriggered;
		private bool responseValid;
		#endregion
	}
}
