/*
 * Holds the six situational awareness settings of a net and converts them to and from an sa
 * element. The parameterless constructor takes every value from FillFileParameters, the XmlElement
 * constructor starts from those defaults and overrides only the attributes present, and ToXml
 * writes all six back, so reading an element and writing it again fills any missing attribute with
 * its default. Equals compares all six fields, while GetHashCode mixes only three of them.
 */
using System.Xml;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// The situational awareness settings of a net, stored as the attributes of its sa element.
	/// </summary>
	public class SAData
	{
		private string voiceGroup;
		private string autoGroup;
		private int interval;
		private int range;
		private string symbol;
		private string flag;

		public SAData()
		{
			voiceGroup = FillFileParameters.DefaultSaVoiceGroup;
			autoGroup = FillFileParameters.DefaultSaAutoGroup;
			interval = FillFileParameters.DefaultInterval;
			range = FillFileParameters.DefaultRange;
			symbol = FillFileParameters.DefaultSymbol;
			flag = FillFileParameters.DefaultFlag;
		}

		/// <summary>
		/// Copies field by field; the fields are strings and ints, so changing the copy's values
		/// never changes the original.
		/// </summary>
		public SAData(SAData other)
		{
			voiceGroup = other.voiceGroup;
			autoGroup = other.autoGroup;
			interval = other.interval;
			range = other.range;
			symbol = other.symbol;
			flag = other.flag;
		}

		/// <summary>
		/// A missing attribute keeps its default; a non-numeric interval or range throws.
		/// </summary>
		public SAData(XmlElement saNode)
			: this()
		{
			// HasAttribute is checked first because GetAttribute returns an empty string for a
			// missing attribute, which would overwrite a default with "" or make int.Parse throw.
			if (saNode.HasAttribute(FillFileParameters.SaNodeVoiceGroupAttributeName))
				voiceGroup = saNode.GetAttribute(FillFileParameters.SaNodeVoiceGroupAttributeName);
			if (saNode.HasAttribute(FillFileParameters.SaNodeAutoGroupAttributeName))
				autoGroup = saNode.GetAttribute(FillFileParameters.SaNodeAutoGroupAttributeName);
			if (saNode.HasAttribute(FillFileParameters.SaNodeIntervalAttributeName))
				interval = int.Parse(saNode.GetAttribute(FillFileParameters.SaNodeIntervalAttributeName));
			if (saNode.HasAttribute(FillFileParameters.SaNodeRangeAttributeName))
				range = int.Parse(saNode.GetAttribute(FillFileParameters.SaNodeRangeAttributeName));
			if (saNode.HasAttribute(FillFileParameters.SaNodeSymbolAttributeName))
				symbol = saNode.GetAttribute(FillFileParameters.SaNodeSymbolAttributeName);
			if (saNode.HasAttribute(FillFileParameters.SaNodeFlagAttributeName))
				flag = saNode.GetAttribute(FillFileParameters.SaNodeFlagAttributeName);
		}

		/// <summary>
		/// Builds a new sa element in a document of its own; the caller imports it.
		/// </summary>
		public XmlNode ToXml()
		{
			XmlElement saNode = (new XmlDocument()).CreateElement(FillFileParameters.SaNodeName);
			saNode.SetAttribute(FillFileParameters.SaNodeVoiceGroupAttributeName, voiceGroup);
			saNode.SetAttribute(FillFileParameters.SaNodeAutoGroupAttributeName, autoGroup);
			saNode.SetAttribute(FillFileParameters.SaNodeIntervalAttributeName, interval.ToString());
			saNode.SetAttribute(FillFileParameters.SaNodeRangeAttributeName, range.ToString());
			saNode.SetAttribute(FillFileParameters.SaNodeSymbolAttributeName, symbol);
			saNode.SetAttribute(FillFileParameters.SaNodeFlagAttributeName, flag);
			return saNode;
		}

		public override bool Equals(object obj)
		{
			SAData other = obj as SAData;
			return other != null
				&& voiceGroup == other.voiceGroup
				&& autoGroup == other.autoGroup
				&& interval == other.interval
				&& range == other.range
				&& symbol == other.symbol
				&& flag == other.flag;
		}

		public override int GetHashCode()
		{
			// Objects that Equals matches have the same voiceGroup, interval and range, so they
			// always get the same hash even though symbol, flag and autoGroup are left out.
			return voiceGroup.GetHashCode() ^ interval ^ range;
		}
	}
}
