using System.Xml;

namespace TorteMex.SUS.Utility
{
	public class WideNet : Net
	{
		#region properties
		private string slotMap;

		public string SlotMap
		{
			get { return slotMap; }
			set { slotMap = value; }
		}

		private int dataLimitSlots;

		public int DataLimitSlots
		{
			get { return dataLimitSlots; }
			set { dataLimitSlots = value; }
		}

		private int dataShareGroup;

		public int DataShareGroup
		{
			get { return dataShareGroup; }
			set { dataShareGroup = value; }
		}
			

		private int primaryFrequency;

		public int PrimaryFrequency
		{
			get { return primaryFrequency; }
			set { primaryFrequency = value; }
		}
		
		private string bandWidth;
		/// <summary>
		/// the band width
		/// </summary>
		public string BandWidth
		{
			get { return bandWidth; }
			set { bandWidth = value; }
		}
		#endregion
		#region constructors
		/// <summary>
		/// default constructor
		/// </summary>
		public WideNet()
			: base()
		{
			// The default node holds the band, freq/primary and slot elements that ToXml writes
			// into without null checks.
			this.NetNode = CreateDefaultNetNode();
			InitializeWithDefaults();
		}

		/// <summary>
		/// copy constructor
		/// </summary>
		/// <param name="otherNet">the other net</param>
		public WideNet(Net otherNet) : base(otherNet)
		{
			WideNet wn = otherNet as WideNet;
			if (wn == null)
			{
				// this is for when we get a Net and want to convert it to a WideNet
				NetNode = CreateDefaultNetNode();
				InitializeWithDefaults();
			}
			else
			{
				this.slotMap = wn.slotMap;
				this.dataLimitSlots = wn.dataLimitSlots;
				this.dataShareGroup = wn.dataShareGroup;
				this.primaryFrequency = wn.primaryFrequency;
				this.bandWidth = wn.bandWidth;
				// A deep copy, so edits through ToXml on this object never change the source net's
				// node.
				this.NetNode = wn.NetNode.CloneNode(true) as XmlElement;
			}
		}

		public WideNet(XmlElement netNode) : base (netNode)
		{
			// start from the defaults for any attributes the node does not hold
			InitializeWithDefaults();

			// extract the TDMA speciific data
			XmlElement slot = netNode.SelectSingleNode("slot") as XmlElement;
			if (slot != null)
			{
				this.slotMap = slot.GetAttribute("map");
			}
			XmlElement limit = netNode.SelectSingleNode("data/limit") as XmlElement;
			if (limit != null)
			{
				// int.Parse throws when the attribute is missing or not a number.
				this.dataLimitSlots = int.Parse(limit.GetAttribute("slots"));
			}

			XmlElement datagrp = netNode.SelectSingleNode("data/data-group") as XmlElement;
			if (datagrp != null)
			{
				this.dataShareGroup = int.Parse(datagrp.GetAttribute("num"));
			}

			XmlElement prim = netNode.SelectSingleNode("freq/primary") as XmlElement;
			if (prim != null)
			{
				this.primaryFrequency = int.Parse(prim.GetAttribute("freq"));
			}
			XmlElement band = netNode.SelectSingleNode("band") as XmlElement;
			if (band != null)
			{
				this.bandWidth = band.GetAttribute("width");
			}
		}
		#endregion

		#region methods
		/// <summary>
		/// put any updated data into the Xml node for this object
		/// </summary>
		public override XmlNode ToXml()
		{
			// The base values are written into NetNode before the wide-net fields.
			base.ToXml();

			// do the band first, since it is the only thing that can throw an exception
			// if the bandwidth value is invalid.  Exceptions will only be thown internally
			// if someone screws up the XLS spread sheet
			XmlElement band = NetNode.SelectSingleNode("band") as XmlElement;
			// band, freq/primary and slot must exist in NetNode, or the SetAttribute calls throw.
			band.SetAttribute("width", bandWidth);

			XmlElement primary = NetNode.SelectSingleNode("freq/primary") as XmlElement;
			primary.SetAttribute("freq", primaryFrequency.ToString());

			XmlElement slot = NetNode.SelectSingleNode("slot") as XmlElement;
			slot.SetAttribute("map", slotMap);

			// note that there may or may not be data/limit and data/group nodes, depending
			// on whether or not there was a key in the original data
			XmlElement limit = NetNode.SelectSingleNode("data/limit") as XmlElement;
			if (limit != null)
			{
				limit.SetAttribute("slots", dataLimitSlots.ToString());
			}
			else if ( (limit == null) && (dataLimitSlots != 0) )
			{
				// apparently this net did not have a key, and there is now a data limit
				// (which was 0, default single key net, until now)
				limit = NetNode.OwnerDocument.CreateElement("limit");
				limit.SetAttribute("slots", dataLimitSlots.ToString());
				// The limit and data-group elements share one data parent, created only on first
				// need.
				GetOrCreateDataNode().AppendChild(limit);
			}

			XmlElement group = NetNode.SelectSingleNode("data/data-group") as XmlElement;
			if (group != null)
			{
				group.SetAttribute("num", dataShareGroup.ToString());
			}
			else if ( (group == null) && (dataShareGroup != 0) )
			{
				group = NetNode.OwnerDocument.CreateElement("data-group");
				group.SetAttribute("num", dataShareGroup.ToString());
				GetOrCreateDataNode().AppendChild(group);
			}
			// A copy is returned, so callers cannot change the node this object keeps.
			return NetNode.CloneNode(true);
		}

		
		#endregion
		#region overridden object methods (Equals, GetHashCode)
		/// <summary>
		/// equality comparison
		/// </summary>
		/// <param name="obj">the other object</param>
		/// <returns>true if equal</returns>
		public override bool Equals (object obj)
		{
			// let base class implementation evaluate base class values
			bool ret;
			ret = base.Equals(obj);
			if (obj is WideNet)
			{
				WideNet n = obj as WideNet;
				// slotMap and bandWidth must be non-null here, or Equals throws.
				ret &= slotMap.Equals(n.slotMap);
				ret &= dataLimitSlots.Equals(n.dataLimitSlots);
				ret &= dataShareGroup.Equals(n.dataShareGroup);
				ret &= primaryFrequency.Equals(n.primaryFrequency);
				ret &= bandWidth.Equals(n.bandWidth);
			}
			else
				ret = false;
			return ret;
		}

		/// <summary>
		/// generates a hash code
		/// </summary>
		/// <returns>the hash code</returns>
		public override int GetHashCode ()
		{
			// Uses only the base hash. Objects equal here are also equal under the base
			// comparison, so equal objects still hash alike.
			return base.GetHashCode ();
		}
		#endregion
		#region private helper functions
		private XmlElement CreateDefaultNetNode()
		{
			XmlDocument xmlDoc = new XmlDocument();

			// The element is left unattached, but its OwnerDocument is set, so GetOrCreateDataNode
			// can still create children.
			XmlElement element = xmlDoc.CreateElement("net");

			element.AppendChild(xmlDoc.CreateElement("key"));
			element.AppendChild(xmlDoc.CreateElement("band"));
			XmlElement freq = xmlDoc.CreateElement("freq");
			freq.AppendChild(xmlDoc.CreateElement("primary"));
			element.AppendChild(freq);
			element.AppendChild(xmlDoc.CreateElement("power"));
			element.AppendChild(xmlDoc.CreateElement("slot"));

			return element;
		}
		private XmlElement GetOrCreateDataNode()
		{
			XmlElement data = NetNode.SelectSingleNode("data") as XmlElement;
			if (data == null)
			{
				data = NetNode.OwnerDocument.CreateElement("data");
				NetNode.AppendChild(data);
			}
			return data;
		}
		private void InitializeWithDefaults()
		{
			// set the defaults
			slotMap = "111222";							// full duplex
			dataLimitSlots = 0;							// single key
			dataShareGroup = 0;							// doesn't matter for same reason
			primaryFrequency = 366000000;				// VHF center
			bandWidth = "wide500";						// 150KHz * 4 in one slot
		}
		#endregion
	}
}
