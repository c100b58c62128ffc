using System.Collections.Generic;
using System.Xml;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// The radio's built-in test results: a bit element with a version attribute, the overall
	/// result element and one test element for each top level test (see BitResult).
	/// </summary>
	public class BitResponse
	{
		public string Version { get { return version; } }
		public string Result { get { return result; } }
		public List<BitResult> BitResults { get { return bitResults; } }

		public BitResponse(XmlNode responseNode)
		{
			XmlElement bitElement = responseNode == null ? null : responseNode.SelectSingleNode("descendant-or-self::" + BitNodeName) as XmlElement;
			if (bitElement != null)
			{
				version = bitElement.GetAttribute(BitResult.VersionAttributeName);
				XmlNode resultNode = bitElement.SelectSingleNode(ResultNodeName);
				result = resultNode == null ? string.Empty : resultNode.InnerText;
				foreach (XmlElement testElement in bitElement.SelectNodes(BitResult.TestNodeName))
				{
					bitResults.Add(new BitResult(testElement));
				}
				responseValid = true;
			}
		}

		public bool IsValid()
		{
			return responseValid;
		}

		private const string BitNodeName = "bit";
		private const string ResultNodeName = "result";

		private string version = string.Empty;
		private string result = string.Empty;
		private List<BitResult> bitResults = new List<BitResult>();
		private bool responseValid;
	}

	/// <summary>
	/// One test: a test element with type, version and result (pass or fail) attributes, an
	/// optional failure element with a description attribute and named detail elements, and the
	/// inner test elements.
	/// </summary>
	public class BitResult
	{
		public string Type { get { return type; } }
		public string Version { get { return version; } }
		public string FailureDescription { get { return failureDescription; } }
		public Dictionary<string, string> FailureDetails { get { return failureDetails; } }
		public List<BitResult> InnerTestResults { get { return innerTestResults; } }

		public BitResult(XmlElement testElement)
		{
			type = testElement.GetAttribute("type");
			version = testElement.GetAttribute(VersionAttributeName);
			successful = testElement.GetAttribute("result") == PassValue;
			XmlElement failureElement = testElement.SelectSingleNode("failure") as XmlElement;
			if (failureElement != null)
			{
				failureDescription = failureElement.GetAttribute("description");
				foreach (XmlElement detailElement in failureElement.SelectNodes("detail"))
				{
					failureDetails[detailElement.GetAttribute("name")] = detailElement.InnerText;
				}
			}
			foreach (XmlElement innerElement in testElement.SelectNodes(TestNodeName))
			{
				innerTestResults.Add(new BitResult(innerElement));
			}
		}

		public bool IsSuccessful()
		{
			return successful;
		}

		internal const string TestNodeName = "test";
		internal const string VersionAttributeName = "version";
		private const string PassValue = "pass";

		private string type;
		private string version;
		private bool successful;
		private string failureDescription = string.Empty;
		private Dictionary<string, string> failureDetails = new Dictionary<string, string>();
		private List<BitResult> innerTestResults = new List<BitResult>();
	}
}
