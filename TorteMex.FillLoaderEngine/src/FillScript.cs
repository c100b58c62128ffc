namespace TorteMex.FillLoaderEngine
{
	using System;
    using System.Collections.Generic;
	using System.Collections;
    using System.Xml;
    using TorteMex.Utility.Log;
    /// <summary>
    /// Represents a list of requests to be used by a IFillEngine instance
    /// </summary>
    public class FillScript : IFillScript, IDisposable
	{      
        /// <summary>
        /// Xml node name
        /// </summary>
        protected const string xmlNodeFillScript = "FillScript";
		
		/// <summary>
		/// Keyed by request ID, so each ID may appear only once; a second request with the same ID
		/// makes Dictionary.Add throw.
		/// </summary>
		private Dictionary<int, Request> requestDictionary;
        private int startReqID;
        private int abortEntryPointID;
		private ILogProvider applicationLog = LogProvider.LogProviderSingleton;
		
		/// <summary>
		/// Constructor
		/// </summary>
        public FillScript()
        {            
            this.requestDictionary = new Dictionary<int, Request>();
            // Lookups by command text start from this ID, so a request with this ID has to exist
            // before GetRequestByCommandText is called.
            this.startReqID = 1;
            this.abortEntryPointID = Request.EndID;

            // Every new script holds the end request under Request.EndID, so a script that is
            // never loaded still has the end of its request map.
            Request abortRequest = new Request( Request.EndID, 1, 1, "" );
            AddRequest( abortRequest );
		}
		
		///<summary>
		/// Sets the application logging provider used by the fill script to log messages.
		/// <remarks>If the specified log provider is null, the LogProvider.LogProviderSingleton object
		/// will be used to log messages.</remarks>
		/// </summary>
		public ILogProvider ApplicationLog
		{
			set 
			{
				// A null value never reaches the field, so the log calls in AddRequest and Dispose
				// never need a null check.
				if( value == null)
					applicationLog = LogProvider.LogProviderSingleton;
				else
					applicationLog = value;
			}
			get { return applicationLog; }
		}

        /// <summary>
        /// Adds a request to the FillScript.
        /// </summary>
        /// <param name="newReq"></param>
        public void AddRequest(Request newReq)
        {
			applicationLog.AppendLineToLog(String.Format("FillScript.AddRequest ID [{0}]",newReq.ID ));
            // Throws ArgumentException on a duplicate ID; the log line above is written first, so
            // a failed add still shows up in the log.
            requestDictionary.Add(newReq.ID, newReq);
		}

        /// <summary>
        /// Sets EngineOverride property to all Request instances contained in the FillScript, i.e. this IFillScript instance.
        /// </summary>
        /// <param name="fillEngine"></param>
        public void SetEngineOverride(IFillEngine fillEngine)
        {
            // Only requests present right now are changed; requests added later keep their own
            // EngineOverride.
            foreach (Request req in requestDictionary.Values)
            {
                req.EngineOverride = fillEngine.Name;
            }
        }
        /// <summary>
        /// Close FillScript
        /// </summary>
        public void Close()
        {
            Dispose();
        }
        /// <summary>
        /// Gets the representation of the FillScript object in XML format
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public XmlNode ToXml(XmlDocument doc)
        {
            // Children follow the dictionary's enumeration order, which this type does not define,
            // so readers should not rely on the request order in the XML.
            XmlNode rootNode = doc.CreateElement(xmlNodeFillScript);
            foreach (Request req in requestDictionary.Values)
            {
                rootNode.AppendChild(req.ToXml(doc));//gets the requests as XML node
            }
            return rootNode;
        }
        /// <summary>
        /// Sets the FillScript
        /// </summary>
        /// <param name="rootNode"></param>
        public void FromXml(XmlNode rootNode)
        {
            // The constructor's end request is dropped here as well, and is added back below only
            // if the loaded XML has no request with ID -1.
            requestDictionary.Clear(); //clear current Request objects
            XmlNodeList requestNodeList = rootNode.ChildNodes;
            Request newRequest;
            foreach (XmlNode requestNode in requestNodeList)
            {
                // Every child node is treated as a request, so the root should hold only request
                // elements.
                newRequest = new Request(requestNode);
                AddRequest(newRequest);//add them back, building up new object graph of Requests
            }
            // The check uses the literal -1 while the end request is built with Request.EndID;
            // both are taken to be the same ID, so a script always ends up holding one end
            // request.
            if (!requestDictionary.ContainsKey(-1))
            {
                Request abortRequest = new Request(Request.EndID, 1, 1, "");
                AddRequest(abortRequest);
            }
        }
        /// <summary>
        /// Gets Request object represented by nReqID, the request ID as key to the requestDictionary
        /// </summary>
        /// <param name="nReqID">The request ID</param>
        /// <returns></returns>
        public Request GetRequestByID(int nReqID)
        {
            // The indexer throws KeyNotFoundException for an unknown ID, and this also happens
            // when a Next response points at a missing request.
            return (Request)requestDictionary[nReqID];
        }
        /// <summary>
        /// Gets a Request object that has a Command member equal to the specified command, starting from the
        /// the entry point as defined by the user, which is StartRequestID property and end at the end Request object,
        /// which has 'End' string literal as the Command member value.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public Request GetRequestByCommandText(string command)
        {
            // The search follows only Next responses from the start request, so a request that
            // cannot be reached from it is never found even when it is in the dictionary.
            return GetRequestByCommandText(command, GetRequestByID(this.startReqID));
        }
        #region GetRequestByCommandText(...)
        private Request GetRequestByCommandText(string command, Request request)
        {
            return GetRequestByCommandText(command, request, new List<int>());
        }
        private Request GetRequestByCommandText(string command, Request request, List<int> visitedIds)
        {
            Request selectedRequest = null;
            // The visited list stops the walk from looping when Next responses form a cycle; each
            // request is checked at most once per search.
            bool visited = visitedIds.Contains(request.ID );
            if (!visited)
            {
                visitedIds.Add(request.ID);
                // The comparison ignores case, so "end" and "End" match, and it uses the current
                // culture's lower-casing.
                if (request.Command.ToLower() == command.ToLower())
                {
                    selectedRequest = request;
                }
                else
                {
                    foreach (RequestResponse resp in request.Responses)
                    {
                        if (resp.Type == ResponseType.Next)
                        {
                            // A Next response that points at ID -1 is not followed; other branches
                            // are still tried, so a null here can be replaced by a later response.
                            if (resp.RequestID == -1)
                            { 
                                //this is the end of the request map, so return null since the command
                                //should have been found prior to reaching the end of the script being processed.
                                selectedRequest = null;
                            }
                            else
                            {
                                selectedRequest = GetRequestByCommandText(command, GetRequestByID(resp.RequestID), visitedIds);
                                // The first match found depth-first in response order wins, even
                                // if another branch would have reached a closer match.
                                if (selectedRequest != null)
                                {
                                    //found the request, break out of enumerator.
                                    break;
                                }
                            }                           
                        }
                    }                   
                }
            }

            return selectedRequest;
        }
        #endregion
        /// <summary>
        /// Gets the enumerator for the FillScript object
        /// </summary>
        /// <returns>An enumerator for the FillScript object.</returns>
        public IEnumerator<KeyValuePair<int, Request>> GetEnumerator()
        {
            return this.requestDictionary.GetEnumerator();
        }
        /// <summary>
        /// Gets the number of requests being serviced.
        /// </summary>
        public int NumberOfRequests
        {
            get { return this.requestDictionary.Count; }
        }
        /// <summary>
        /// Gets or sets the start request ID to be used by the FillScript
        /// </summary>
        public int StartRequestID
        {
            get { return this.startReqID; }
            set { this.startReqID = value; }
        }
        /// <summary>
        /// Gets or sets the abort entry point with the specified ID.
        /// </summary>
        public int AbortEntryPoint
        {
            get { return this.abortEntryPointID; }
            set { this.abortEntryPointID = value; }
        }
        /// <summary>
        /// Disposes of FillScript.
        /// </summary>
        public void Dispose()
        {
			// Dispose writes to the log before its null check, so calling it a second time logs
			// again but does nothing else.
			applicationLog.DoTimeStamp();
			applicationLog.AppendLineToLog( "FillScript.Dispose()" );
            if( requestDictionary != null )
            {
                foreach( Request req in this.requestDictionary.Values )
                {
                    req.Dispose();
                }                
                requestDictionary.Clear();
                // After this the script cannot be used: any later AddRequest, lookup or
                // enumeration on the null dictionary throws NullReferenceException.
                requestDictionary = null;
            }
		}
	}
}
