using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace TorteMex.FillLoaderEngine
{
    /// <summary>
    /// One command of a fill script, with the responses that may answer it. Each response names
    /// the request that follows it; the request with ID EndID ends the script.
    /// </summary>
    public class Request : IDisposable
    {
        public const int EndID = -1;

        protected const string xmlNodeRequest = "Request";
        protected const string xmlNodeCommand = "Command";

        private List<RequestResponse> responses = new List<RequestResponse>();

        public Request()
        {
        }

        public Request(int id, int sendTimeout, int receiveTimeout, string command)
        {
            ID = id;
            SendTimeout = sendTimeout;
            ReceiveTimeout = receiveTimeout;
            Command = command;
        }

        /// <summary>
        /// Reads a request written by ToXml.
        /// </summary>
        public Request(XmlNode requestNode)
        {
            XmlElement element = (XmlElement)requestNode;
            ID = int.Parse(element.GetAttribute("ID"), CultureInfo.InvariantCulture);
            SendTimeout = int.Parse(element.GetAttribute("SendTimeout"), CultureInfo.InvariantCulture);
            ReceiveTimeout = int.Parse(element.GetAttribute("ReceiveTimeout"), CultureInfo.InvariantCulture);
            DisplayName = element.GetAttribute("DisplayName");
            EngineOverride = element.HasAttribute("EngineOverride") ? element.GetAttribute("EngineOverride") : null;
            CommsLossIsOKForThisRequest = element.GetAttribute("CommsLossIsOK") == bool.TrueString;
            Command = element[xmlNodeCommand].InnerText;
            foreach (XmlNode responseNode in element.SelectNodes(RequestResponse.xmlNodeResponse))
            {
                AddResponse(new RequestResponse(responseNode));
            }
        }

        public int ID { get; set; }

        public string Command { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Milliseconds allowed for sending the command.
        /// </summary>
        public int SendTimeout { get; set; }

        /// <summary>
        /// Milliseconds allowed for a response to arrive once the command is sent.
        /// </summary>
        public int ReceiveTimeout { get; set; }

        /// <summary>
        /// The name of the fill engine that sends this request; null sends it through the
        /// session's default engine.
        /// </summary>
        public string EngineOverride { get; set; }

        /// <summary>
        /// A lost link while this request waits is taken as an empty reply, not as a failure.
        /// </summary>
        public bool CommsLossIsOKForThisRequest { get; set; }

        /// <summary>
        /// The response received for the request when it last ran, with the reply text.
        /// </summary>
        public RequestResponse RXdResponse { get; set; }

        public IList<RequestResponse> Responses
        {
            get { return responses; }
        }

        public void AddResponse(RequestResponse response)
        {
            responses.Add(response);
        }

        public XmlNode ToXml(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(xmlNodeRequest);
            element.SetAttribute("ID", ID.ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("SendTimeout", SendTimeout.ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("ReceiveTimeout", ReceiveTimeout.ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("DisplayName", DisplayName);
            if (EngineOverride != null)
            {
                element.SetAttribute("EngineOverride", EngineOverride);
            }
            element.SetAttribute("CommsLossIsOK", CommsLossIsOKForThisRequest.ToString());
            element.AppendChild(doc.CreateElement(xmlNodeCommand)).InnerText = Command;
            foreach (RequestResponse response in responses)
            {
                element.AppendChild(response.ToXml(doc));
            }
            return element;
        }

        public void Dispose()
        {
            responses.Clear();
            RXdResponse = null;
        }
    }

    /// <summary>
    /// A reply a request may get: a regular expression that the reply text matches, its type, the
    /// message shown for it and the ID of the request that follows it.
    /// </summary>
    public class RequestResponse
    {
        internal const string xmlNodeResponse = "Response";

        public RequestResponse(int requestID, string expectedResponse, ResponseType type, string message)
        {
            RequestID = requestID;
            ExpectedResponse = expectedResponse;
            Type = type;
            Message = message;
        }

        public RequestResponse(XmlNode responseNode)
        {
            XmlElement element = (XmlElement)responseNode;
            RequestID = int.Parse(element.GetAttribute("RequestID"), CultureInfo.InvariantCulture);
            Type = (ResponseType)Enum.Parse(typeof(ResponseType), element.GetAttribute("Type"));
            Message = element.GetAttribute("Message");
            ExpectedResponse = element.InnerText;
        }

        public int RequestID { get; set; }

        public string ExpectedResponse { get; set; }

        public ResponseType Type { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The reply text that was received, on the response a request got.
        /// </summary>
        public string ResponseText { get; set; }

        public XmlNode ToXml(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(xmlNodeResponse);
            element.SetAttribute("RequestID", RequestID.ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("Type", Type.ToString());
            element.SetAttribute("Message", Message);
            element.InnerText = ExpectedResponse;
            return element;
        }
    }
}
