using System.Xml;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Base of the radio's status responses: keeps its own copy of the response XML, whose root
	/// is a status element. Subclasses parse their elements below it.
	/// </summary>
	public class StatusResponse
	{
		protected const string StatusNodeName = "status";

		protected XmlDocument responseDocument;

		/// <summary>
		/// A null node, or one that is not well formed XML, leaves the response invalid.
		/// </summary>
		public StatusResponse(XmlNode responseNode)
		{
			if (responseNode != null)
			{
				try
				{
					XmlDocument document = new XmlDocument();
					document.XmlResolver = null;
					document.LoadXml(responseNode.OuterXml);
					responseDocument = document;
				}
				catch (XmlException)
				{
					responseDocument = null;
				}
			}
		}

		public virtual bool IsValid()
		{
			return responseDocument != null && responseDocument.SelectSingleNode(StatusNodeName) != null;
		}
	}
}
