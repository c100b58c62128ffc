using System.Xml;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// A net on a narrow band: its receive and transmit frequencies (freq/rx and freq/tx) and its
	/// band width.
	/// </summary>
	public class NarrowNet : Net
	{
		private int rxFrequency;
		private int txFrequency;
		private string bandWidth;

		/// <summary>
		/// A missing element keeps its default; a non-numeric frequency throws.
		/// </summary>
		public NarrowNet(XmlElement netNode) : base(netNode)
		{
			rxFrequency = FillFileParameters.DefaultRxFrequency;
			txFrequency = FillFileParameters.DefaultTxFrequency;
			bandWidth = FillFileParameters.DefaultNarrowBandwidth;

			XmlElement rx = netNode.SelectSingleNode("freq/rx") as XmlElement;
			if (rx != null)
			{
				rxFrequency = int.Parse(rx.GetAttribute("freq"));
			}
			XmlElement tx = netNode.SelectSingleNode("freq/tx") as XmlElement;
			if (tx != null)
			{
				txFrequency = int.Parse(tx.GetAttribute("freq"));
			}
			XmlElement band = netNode.SelectSingleNode("band") as XmlElement;
			if (band != null)
			{
				bandWidth = band.GetAttribute("width");
			}
		}

		/// <summary>
		/// Writes the base values, then the band width and frequencies into elements that exist.
		/// </summary>
		public override XmlNode ToXml()
		{
			base.ToXml();
			XmlElement band = NetNode.SelectSingleNode("band") as XmlElement;
			if (band != null)
			{
				band.SetAttribute("width", bandWidth);
			}
			XmlElement rx = NetNode.SelectSingleNode("freq/rx") as XmlElement;
			if (rx != null)
			{
				rx.SetAttribute("freq", rxFrequency.ToString());
			}
			XmlElement tx = NetNode.SelectSingleNode("freq/tx") as XmlElement;
			if (tx != null)
			{
				tx.SetAttribute("freq", txFrequency.ToString());
			}
			return NetNode.CloneNode(true);
		}

		public override bool Equals(object obj)
		{
			NarrowNet other = obj as NarrowNet;
			return other != null && base.Equals(obj)
				&& rxFrequency == other.rxFrequency
				&& txFrequency == other.txFrequency
				&& bandWidth == other.bandWidth;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
