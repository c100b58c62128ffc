/*
 * Reads the current net's name, beacon mode, channel state, frequency, bandwidth, radio mode,
 * covert and plain text flags and power from the status element of a response. The constructor
 * parses only when the base response is valid. ParseXml turns any failure into an invalid response
 * instead of an exception.
 */
using System.Xml;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// A net change status response: the current net's name and settings. channel_disabled is
	/// optional and false when absent; any other missing element or unparsable value makes
	/// IsValid return false.
	/// </summary>
	public class NetChangeStatusResponse : StatusResponse
	{
		public string NetName { get { return netName; } }
		public bool Beacon { get { return beacon; } }
		public bool ChannelDisabled { get { return channelDisabled; } }
		public int Frequency { get { return frequency; } }
		public string Bandwidth { get { return bandwidth; } }
		public string RadioMode { get { return radioMode; } }
		public bool Covert { get { return covert; } }
		public bool PlainText { get { return plainText; } }
		public int Power { get { return power; } }

		public NetChangeStatusResponse(XmlNode responseNode) : base(responseNode)
		{
			// Set first so the IsValid call below depends on the base check alone; ParseXml may
			// then clear it. When the base is invalid, every property keeps its default: null
			// text, false and zero.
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
				XmlElement statusElement = responseDocument.SelectSingleNode(StatusNodeName) as XmlElement;
				netName = statusElement.SelectSingleNode(NetNameNodeName).InnerText;
				// The texts true and false parse in any case; anything else throws FormatException
				// and makes the response invalid.
				beacon = bool.Parse(statusElement.SelectSingleNode(BeaconNodeName).InnerText.ToLower());
				XmlNode disabledNode = statusElement.SelectSingleNode(ChannelDisabledNodeName);
				// An absent element means false, but an element that is present and is not true or
				// false still makes the response invalid.
				channelDisabled = disabledNode != null && bool.Parse(disabledNode.InnerText.ToLower());
				frequency = int.Parse(statusElement.SelectSingleNode(FrequencyNodeName).InnerText);
				bandwidth = statusElement.SelectSingleNode(BandwidthNodeName).InnerText;
				radioMode = statusElement.SelectSingleNode(RadioModeNodeName).InnerText;
				covert = bool.Parse(statusElement.SelectSingleNode(CovertNodeName).InnerText.ToLower());
				plainText = bool.Parse(statusElement.SelectSingleNode(PlainTextNodeName).InnerText.ToLower());
				power = int.Parse(statusElement.SelectSingleNode(PowerNodeName).InnerText);
			}
			catch (System.Exception)
			{
				// A missing element gives a null node and a NullReferenceException, and a bad
				// number gives a FormatException; both end up here. Fields parsed before the
				// failure keep their values.
				responseValid = false;
			}
		}

		#region Member Variables
		private const string NetNameNodeName = "net_name";
		private const string BeaconNodeName = "beacon_mode";
		private const string ChannelDisabledNodeName = "channel_disabled";
		private const string FrequencyNodeName = "frequency";
		private const string BandwidthNodeName = "bandwidth";
		private const string RadioModeNodeName = "radio_mode";
		private const string CovertNodeName = "covert";
		private const string PlainTextNodeName = "plain_text";
		private const string PowerNodeName = "power";

		private string netName;
		private bool beacon;
		private bool channelDisabled;
		private int frequency;
		private string bandwidth;
		private string radioMode;
		private bool covert;
		private bool plainText;
		private int power;
		private bool responseValid;
		#endregion
	}
}
