/*
 * Reads radio plan XML files in two ways: a full load into an XmlDocument for later queries, and a
 * streaming summary that collects the plan's top-level text, its stations and whether it carries
 * keys. The full file load and the summary share one FileStream with a background Reporter thread,
 * which polls the stream position and posts progress to an IRPAPlanStatus client. The loader
 * starts Reporter and waits on m_statusEvent until Reporter has posted PlanBusy. It then reads and
 * aborts Reporter, whose finally posts PlanReady unless the loader set m_planNotReady after
 * posting a failure. The _A methods queue the same work on an AsyncCaller; in the load and query
 * methods a caught failure goes to the client as a PlanFailureType, or is rethrown when there is
 * no client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Threading;
using System.Globalization;
using TorteMex.Utility.Log;
using TorteMex.Utility.Threading;
using TorteMex.FillLoaderEngine.Transformer;

namespace TorteMex.FillLoaderEngine
{
    public class RPAPlan : IDisposable
    {
        #region "  Class-Level Declarations  "
        /// <summary>
        /// Interface set handed to each station whose radio type equals RADIOTYPE_VMP; every such
        /// station receives this same array instance, so changing its contents changes all of them.
        /// </summary>
        protected static InterfaceType[] VMP_INTERFACES = new InterfaceType[] { InterfaceType.ComPort, InterfaceType.PPP };
        /// <summary>
        /// One-element array holding the enum's default value, handed as one shared instance to
        /// each station whose radio type equals RADIOTYPE_VHH.
        /// </summary>
        protected static InterfaceType[] VHH_INTERFACES = new InterfaceType[1];

        /// <summary>
        /// Milliseconds Reporter sleeps between polls of the stream position, so the client gets at
        /// most one PlanProgress about every 0.7 seconds.
        /// </summary>
        protected const int		m_statusInterval =  700;

        protected const string	ROOTNODE_HPLAN =            "HPlan";    // root node of exported from Jalvelin
        protected const string	ROOTNODE_PLAN =             "Plan";     // root node of exported from CPB-2000C
        protected const string	NODENAME_STATIONS =         "Stations";
        protected const string	NODENAME_STATION =          "Station";
        protected const string	ATTRNAME_VERSION =          "version";
        protected const string	ATTRNAME_DOMAIN =           "domain";

        //Don't show this tag info
        protected const string  NODENAME_VINIFILE =         "VHFRPA_31_Plan";   // (SR967) tag containing .ini file contents
        protected const string  NODENAME_EXPORTREST =       "ExportRestriction";
        protected const string	NODENAME_STATIONNAME =      "Name";
        protected const string	NODENAME_STATIONTYPE =      "RadioType";

        protected const string	NODENAME_KEYPACK =          "KeyPack";
        protected const string	NODENAME_KEY =              "KeyRing";
        protected const string	NODENAME_CONTENT =          "Content";
        /// <summary>
        /// CheckForKeys treats a Content element as holding keys only when its inner XML is longer
        /// than this: 192 characters gives false, 193 gives true.
        /// </summary>
        protected const int		EMPTYCONTENT_LENGTH =       192;

        protected const string	RADIOTYPE_VMP =             "RF-5800V-MP";
        protected const string	RADIOTYPE_VHH =             "RF-5800V-HH";

        protected const string	RPA_PLAN =					"RPAPlan";

        /// <summary>
        /// Queue that receives the _A requests; AbortLoad closes and replaces it, and Dispose
        /// closes it and sets it to null.
        /// </summary>
        protected AsyncCaller m_asyncCaller;

        protected XmlDocument       m_xmlDoc;
        protected FileStream		m_fileStream = null;
        protected Thread			m_statusThread;             // common streaming read status thread
        protected AutoResetEvent	m_statusEvent;              // stream start event
        protected long				m_streamSize;
        /// <summary>
        /// Last stream position Reporter posted; a poll posts PlanProgress only when the position
        /// differs, so a stalled read sends nothing new.
        /// </summary>
        protected long				m_lastStreamPos =           -1;
        protected IRPAPlanStatus	m_statusClient;
        protected string			m_planInfoText;
        protected List<ProgrammableStation> m_stationList;
        protected bool              m_doesPlanHaveKeys;
        protected string		    m_filePath;
        protected bool              m_isFullyLoaded;
        protected bool              m_planNotReady;             // a failure was posted, so Reporter posts no PlanReady
        protected object            m_lock = new object();

        protected ILogProvider      m_applicationLog = LogProvider.LogProviderSingleton;

        /// <summary>
        /// Root element names a plan may use; each scan accepts whichever of them it meets first.
        /// </summary>
        protected string[]          m_knownRootNodes;
        #endregion

        public RPAPlan()
        {
            m_knownRootNodes = new string[2] { ROOTNODE_HPLAN, ROOTNODE_PLAN };

            m_asyncCaller = new AsyncCaller(RPA_PLAN, ReportFatality);
            m_asyncCaller.ApplicationLog = m_applicationLog;
            m_isFullyLoaded = false;
        }

        public ILogProvider ApplicationLog
        {
            get
            {
                return m_applicationLog;
            }
            set 
            {
                // A null log falls back to the shared singleton, and the async caller gets the
                // same log so its failure reports land beside this class's own.
                m_applicationLog = value == null ? LogProvider.LogProviderSingleton : value;
                m_asyncCaller.ApplicationLog = m_applicationLog;
            }
        }

        public string FilePath
        {
            get { return m_filePath; }
        }

        public XmlDocument XmlDoc
        {
            get { return m_xmlDoc; }
        }

        public bool HasKeys
        {
            get
            {
                return m_doesPlanHaveKeys;
            }
        }

        /// <summary>
        /// Text built by ReadPlanInfo during the last LoadPlanSummary, as tab-separated name and
        /// value lines; null until a summary reaches a known root element, and empty if the version
        /// was rejected.
        /// </summary>
        public string GetPlanInfo()
        {
            return m_planInfoText;
        }

		/// <summary>
		/// LoadPlanSummary replaces this list on each call, so a reference kept from an earlier
		/// summary does not see later stations; null before the first summary.
		/// </summary>
		public List<ProgrammableStation> GetStationInfo() 
		{
			return m_stationList;
		}

		/// <summary>
		/// Stops queued or running async work, then rebuilds the queue with the same fatality
		/// handler and log so later _A calls still run.
		/// </summary>
		public void AbortLoad() 
		{
			m_asyncCaller.Abort();
            if (m_asyncCaller != null)
            {
                // cleanup and reinit
                m_asyncCaller.Close();
                m_asyncCaller = null;
            }
            m_asyncCaller = new AsyncCaller(RPA_PLAN, ReportFatality);
            m_asyncCaller.ApplicationLog = m_applicationLog;

			// Raises ThreadAbortException in Reporter, whose finally then posts PlanReady to the
			// client unless the load posted PlanNotReady.
			if (m_statusThread != null)
				m_statusThread.Abort();
		}

		/// <summary>
		/// Loads an already initialized plan and posts status to client
		/// </summary>
		/// <param name="planDoc"></param>
		public void LoadPlanFile(XmlDocument planDoc, IRPAPlanStatus client)
		{
            if (planDoc == null)
            {
                throw new ArgumentNullException("planDoc");
            }

			try
			{
                // Once a plan is loaded, later calls keep the stored document and client and
                // ignore the arguments; only the status sequence below is posted again.
                if (!m_isFullyLoaded)
                {
                    m_isFullyLoaded = false;
                    m_filePath = null;
                    m_statusClient = client;
                    m_xmlDoc = planDoc;

                    m_isFullyLoaded = true;
                }

                // Nothing is streamed here, so the stored client gets Busy, an immediate 100 of
                // 100 and Ready in one go, even when a different client was passed.
                if (m_statusClient != null)
                {
                    m_statusClient.PlanBusy();
                    m_statusClient.PlanProgress(100, 100);
                    m_statusClient.PlanReady();
                }
			}
			catch(Exception ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
                if (m_statusClient != null)
                {
                    m_statusClient.PlanNotReady(PlanFailureType.Unknown);
                }
                else
                {
                    throw ex;
                }
			}
		}

		/// <summary>
		/// Loads a plan for complete programming and posts status to client
		/// </summary>
		/// <param name="path"></param>
		public void LoadPlanFile(string path, IRPAPlanStatus client)
		{
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

			try
			{
                // Same rule as the document overload: once loaded, the file is not read again, and
                // a new path or client passed later is ignored.
                if (!m_isFullyLoaded)
                {
                    m_isFullyLoaded = false;
                    m_filePath = path;
                    m_statusClient = client;
                    m_xmlDoc = new XmlDocument();
                    // With no resolver, Load does not fetch external resources such as DTDs or
                    // entities that the file refers to.
                    m_xmlDoc.XmlResolver = null;

                    // Opened read-only and shared for reading; Reporter polls Position on this
                    // same stream while Load advances it.
                    m_fileStream = new FileStream(m_filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    m_streamSize = m_fileStream.Length;
                    m_statusThread = new Thread(this.Reporter);
                    m_statusEvent = new AutoResetEvent(false);
                    m_statusThread.IsBackground = true;
                    m_statusThread.CurrentCulture = new CultureInfo("en-US", false);
                    m_statusThread.Start();
                    // Blocks until Reporter has posted PlanBusy and reset m_planNotReady, so a
                    // failure flagged later in this method is not cleared, and Busy reaches the
                    // client before any Ready or NotReady from this load.
                    m_statusEvent.WaitOne();

                    // Whitespace nodes are kept in the document, so InnerXml later reproduces the
                    // file's layout.
                    m_xmlDoc.PreserveWhitespace = true;
                    m_xmlDoc.Load(m_fileStream);
                    // Set only after Load succeeds; a failed parse leaves the flag false, so the
                    // next call reads the file again.
                    m_isFullyLoaded = true;
                }
                else if (m_statusClient != null)
                {
                    m_statusClient.PlanBusy();
                    m_statusClient.PlanProgress(100, 100);
                    m_statusClient.PlanReady();
                }
			}
			catch(FileNotFoundException ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.FileNotFound);
					// Set after PlanNotReady is posted, so aborting Reporter in the finally does
					// not follow the failure with PlanReady.
					m_planNotReady = true;
				}
                else
                {
                    throw ex;
                }
			}
			catch(DirectoryNotFoundException ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.FileNotFound);
					m_planNotReady = true;
				}
                else
                {
                    throw ex;
                }
			}
			catch(IOException ex)
			{
                // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
                // their handlers must stay above this one; the remaining IO errors map to
                // AccessDenied.
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.AccessDenied);
					m_planNotReady = true;
				}
                else
                {
                    throw ex;
                }
			}
			catch(Exception ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.Unknown);
					m_planNotReady = true;
				}
                else
                {
                    throw ex;
                }
			}
			finally
			{
				// Stopping the reporter makes its finally post PlanReady, unless a failure was
				// posted above.
				if(m_statusThread != null)
					m_statusThread.Abort();
				if(m_fileStream != null)
				{
					// The stream is closed and cleared on every path, so the file is not held
					// open, and the next load opens a fresh one.
					m_fileStream.Close();
					m_fileStream = null;
				}
			}
		}

		public void LoadPlanFile_A(string path, IRPAPlanStatus client)
		{
			// Queues the path overload; the shared LoadPlanFile(AsyncInput) picks the overload
			// from the type of the first input.
			AsyncCaller.AsyncDel	del = new AsyncCaller.AsyncDel(LoadPlanFile);

            m_asyncCaller.AddInvocation(del, new AsyncInput(new object[] { path, client }));
		}

		public void LoadPlanFile_A(XmlDocument planDoc, IRPAPlanStatus client)
		{
			AsyncCaller.AsyncDel	del = new AsyncCaller.AsyncDel(LoadPlanFile);

            m_asyncCaller.AddInvocation(del, new AsyncInput(new object[] { planDoc, client }));
		}

		private void LoadPlanFile(AsyncInput ai)
		{
            // Dispatch by runtime type: a document goes to the document overload and anything else
            // is cast to string, so a null first input reaches the path overload and throws
            // ArgumentNullException.
            if (ai[0] is XmlDocument) 
            {
                LoadPlanFile((XmlDocument)ai[0], (IRPAPlanStatus)ai[1]);
            }
            else
            {
			    LoadPlanFile((string)ai[0], (IRPAPlanStatus)ai[1]);
            }
		}

		public void LoadPlanSummary(string path, IRPAPlanStatus client)
		{
			XmlReader xrdr = null;
			try
			{
				// Each summary starts from no keys and an empty station list, which ReadStations
				// and CheckForKeys fill while the root is read.
				m_doesPlanHaveKeys = false;
				m_statusClient = client;
				m_stationList = new List<ProgrammableStation>();
				m_fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
				m_streamSize = m_fileStream.Length;
				m_statusThread = new Thread(this.Reporter);
				m_statusEvent = new AutoResetEvent(false);
				m_statusThread.IsBackground = true;
				m_statusThread.CurrentCulture = new CultureInfo("en-US", false);
				m_statusThread.Start();
				// Same handshake as the full load: wait until Reporter has posted PlanBusy before
				// reading.
				m_statusEvent.WaitOne();

				// The reader pulls from the shared stream, so its reads move the position that
				// Reporter reports as progress.
				xrdr = XmlReader.Create(m_fileStream);

                xrdr.Read();
                while (!xrdr.EOF)
                {
                    // Only the first known root element is processed: ReadPlanInfo consumes it and
                    // the loop ends. Without such a root the loop runs to EOF, and m_planInfoText
                    // keeps its previous value.
                    if ((Array.IndexOf(m_knownRootNodes, xrdr.Name) != -1) && (xrdr.NodeType == XmlNodeType.Element))
                    {
					    m_planInfoText = ReadPlanInfo(xrdr);
					    m_applicationLog.AppendLineToLog(m_planInfoText);
					    break;
                    }

                    // Skip passes over a whole element subtree, or moves one node for non-elements
                    // such as the XML declaration, so nested elements with root names are not
                    // mistaken for the root.
                    xrdr.Skip();
                }
			}
			catch(FileNotFoundException ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.FileNotFound);
					m_planNotReady = true;
				}
                else
                {
                    throw ex;
                }
			}
			catch(DirectoryNotFoundException ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.FileNotFound);
					m_planNotReady = true;
				}
                else
                {
                    throw ex;
                }
			}
			catch(IOException ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.AccessDenied);
					m_planNotReady = true;
				}
                else
                {
                    throw ex;
                }
			}
			catch(Exception ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.Unknown);
					m_planNotReady = true;
				}
                else
                {
                    throw ex;
                }
			}
			finally
			{
				if(m_statusThread != null)
				{
					m_statusThread.Abort();
					// Join waits for Reporter's finally, so any PlanReady has reached the client
					// before this method returns.
					m_statusThread.Join();
				}
				if (xrdr != null)
				{
					xrdr = null;
				}
				if(m_fileStream != null)
				{
					m_fileStream.Close();
					m_fileStream = null;
				}
				GC.Collect();
			}
		}

		public void LoadPlanSummary_A(string path, IRPAPlanStatus client)
		{
			AsyncCaller.AsyncDel	del = new AsyncCaller.AsyncDel(LoadPlanSummary);

            m_asyncCaller.AddInvocation(del, new AsyncInput(new object[] { path, client }));
		}

		protected void LoadPlanSummary(AsyncInput ai)
		{
			LoadPlanSummary((string)ai[0], (IRPAPlanStatus)ai[1]);
		}

		public string LoadPlanVersion(string path)
		{
			// Reads only the version attribute of the first known root element, without loading
			// the document or starting Reporter; returns empty when no root is found and null when
			// the root lacks the attribute.
			int			start_tc = Environment.TickCount;
            string      sFileVersion = "";
            XmlReader   xrdr = null;

			try
			{
				m_fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                xrdr = XmlReader.Create(m_fileStream);

                xrdr.Read();
                while (!xrdr.EOF)
				{
                    if ((Array.IndexOf(m_knownRootNodes, xrdr.Name) != -1) && (xrdr.NodeType == XmlNodeType.Element))
					{
						sFileVersion = xrdr.GetAttribute(ATTRNAME_VERSION);
						break;
                    }

                    xrdr.Skip();
				}
			}
			catch(FileNotFoundException ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				// Failures go to whatever client an earlier load stored; m_planNotReady is not
				// touched here.
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.FileNotFound);
				}
                else
                {
                    throw ex;
                }
			}
			catch(DirectoryNotFoundException ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.FileNotFound);
				}
                else
                {
                    throw ex;
                }
			}
			catch(IOException ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.AccessDenied);
				}
                else
                {
                    throw ex;
                }
			}
			catch(Exception ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.Unknown);
				}
                else
                {
                    throw ex;
                }
			}
			finally
			{
				if (xrdr != null)
				{
					xrdr.Close();
				}
				if (m_fileStream != null)
				{
					m_fileStream.Close();
					m_fileStream = null;
				}
			}
			m_applicationLog.AppendLineToLog(string.Format("get version took {0} msec", (Environment.TickCount - start_tc)));
			return sFileVersion;
		}

		/// <summary>
		/// gets file version from the loaded plan document
		/// </summary>
		/// <returns></returns>
		public string GetPlanVersion()
		{
            int start_tc = Environment.TickCount;
			string sFileVersion = "";

			try
			{
				// Works on the loaded document by serialising InnerXml to ASCII bytes and
				// rescanning them; empty when no known root element exists. If no plan was loaded,
				// m_xmlDoc is null and the resulting exception is posted as Unknown or rethrown.
				MemoryStream mstream = new MemoryStream(Encoding.ASCII.GetBytes(m_xmlDoc.InnerXml));
				XmlReader xrdr = XmlReader.Create(mstream);
				while (xrdr.Read())
				{
                    if ((Array.IndexOf(m_knownRootNodes, xrdr.Name) != -1) && (xrdr.NodeType == XmlNodeType.Element))
					{
						sFileVersion = xrdr.GetAttribute(ATTRNAME_VERSION);
						break;
					}
				}

			}
			catch(IOException ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.AccessDenied);
				}
                else
                {
                    throw ex;
                }
			}
			catch(Exception ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.Unknown);
				}
                else
                {
                    throw ex;
                }
			}
			m_applicationLog.AppendLineToLog(string.Format("get version took {0} msec", (Environment.TickCount - start_tc)));
			return sFileVersion;
		}


		/// <summary>
		/// gets plan domain from the loaded plan document
		/// </summary>
		/// <returns></returns>
		public string GetPlanDomain()
		{
			int 	start_tc =  Environment.TickCount;
			string	sFileDomain = "";

			try
			{
				MemoryStream mstream = new MemoryStream(Encoding.ASCII.GetBytes(m_xmlDoc.InnerXml));
				XmlReader xrdr = XmlReader.Create(mstream);
				while (xrdr.Read())
				{
                    if ((Array.IndexOf(m_knownRootNodes, xrdr.Name) != -1) && (xrdr.NodeType == XmlNodeType.Element))
					{
						// Same scan as GetPlanVersion, but returns the domain attribute of the
						// first known root element; null when that attribute is missing.
						sFileDomain = xrdr.GetAttribute(ATTRNAME_DOMAIN);
						break;
					}
				}
			}
			catch(IOException ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.AccessDenied);
				}
                else
                {
                    throw ex;
                }
			}
			catch(Exception ex)
			{
                m_applicationLog.AppendLineToLog(ex.Message);
                m_applicationLog.AppendLineToLog(ex.StackTrace);
				if (m_statusClient != null)
				{
					m_statusClient.PlanNotReady(PlanFailureType.Unknown);
				}
                else
                {
                    throw ex;
                }
			}
			m_applicationLog.AppendLineToLog(string.Format("get version took {0} msec", (Environment.TickCount - start_tc)));
			return sFileDomain;
		}

		/// <summary>
		/// Called with the reader on a known root element. Rejects plan versions the transformer
		/// factory cannot handle, then appends a name:tab:text line for each non-empty direct child
		/// with text, reading Stations and KeyPack children through their own methods. Example:
		/// version X and a child Name with text Alpha give "Version:\tX\r\nName:\tAlpha\r\n".
		/// </summary>
		protected string ReadPlanInfo(XmlReader xrdr)
		{
			StringBuilder sbInfo = new StringBuilder();

            try
            {
                string sPlanVersion = xrdr.GetAttribute(ATTRNAME_VERSION);

                // The list serves only this membership test; a version absent from it, including a
                // missing attribute (null), is rejected.
                List<string> fileTransformSequence = new List<string>(TransformerFactory.GetSupportedPlanVersions());
                // flag unsupported versions
                if (!fileTransformSequence.Contains(sPlanVersion))
                {
                    // The message text is matched in the catch below to tell this rejection apart
                    // from other InvalidOperationExceptions, so both must change together.
                    throw new InvalidOperationException("Invalid Plan Version.");
                }

                fileTransformSequence.Clear();

                sbInfo.Append(string.Format("Version:\t{0}\r\n", sPlanVersion));

                // Depth of the root's direct children; deeper nodes are skipped, so only top-level
                // text is collected.
                int iNodeDepth = xrdr.Depth + 1;
                bool bExpectingStation = false;
                bool bFoundStations = false;
                string sHoldDescription = "";
                // Both flags are set together, so the loop ends at the first read after a
                // non-empty Stations element; top-level children after Stations never reach the
                // text.
                while (xrdr.Read() && (!bExpectingStation || !bFoundStations))
                {
                    // The root's end tag ends the scan when no non-empty Stations element came
                    // first.
                    if ((Array.IndexOf(m_knownRootNodes, xrdr.Name) != -1) && (xrdr.NodeType == XmlNodeType.EndElement))
                        break;

                    if ((xrdr.Name == NODENAME_STATIONS) && (xrdr.NodeType == XmlNodeType.Element))
                    {
                        // An empty Stations element has no children to read and does not end the
                        // loop.
                        if (!xrdr.IsEmptyElement)
                        {
                            ReadStations(xrdr);
                            bFoundStations = true;
                            bExpectingStation = true;
                        }
                        continue;
                    }

                    // check for KeyPacks
                    if ((xrdr.Name == NODENAME_KEYPACK) && (xrdr.NodeType == XmlNodeType.Element))
                    {
                        // Each KeyPack call restarts from no keys, so when a plan has several, the
                        // last non-empty one decides HasKeys.
                        if (!xrdr.IsEmptyElement)
                        {
                            CheckForKeys(xrdr);
                        }
                        continue;
                    }

                    // skip over any subnodes
                    if (xrdr.Depth > iNodeDepth)
                    {
                        xrdr.Skip();
                        continue;
                    }

                    if (xrdr.NodeType == XmlNodeType.Element)
                    {
                        string sName = xrdr.Name;
                        string sVal = "";

                        // Don't skip if this is a RF-7800V (SR967) plan.
                        // because it contains the child ini file contents directly in string form
                        if (sName != NODENAME_VINIFILE)
                        {
                            // ReadString consumes the element's text; an element without text
                            // gives an empty string, which is dropped below.
                            sVal = xrdr.ReadString();
                        }
                        else
                        {
                            // Just skip over RF-7800V specific ini file content nodes.
                            xrdr.Skip();
                        }
                        sVal = sVal.Trim();
                        sName = sName.Trim();
                        if (sVal.Length > 0)
                        {
                            if ((sName != NODENAME_EXPORTREST) && (sName != NODENAME_VINIFILE))
                            {
                                if (sName == "Description")
                                {
                                    // Description is held back and written last, on its own
                                    // indented line; a later Description replaces an earlier one.
                                    sHoldDescription = sVal;
                                    continue;
                                }
                                sbInfo.Append(string.Format("{0}:\t{1}\r\n", sName, sVal));
                            }
                        }
                    }
                }

                // Example: Description "Test plan" ends the text with "Description:\r\n\tTest
                // plan\r\n".
                if (sHoldDescription.Length > 0)
                {
                    sbInfo.Append(string.Format("{0}:\r\n\t{1}\r\n", "Description", sHoldDescription));
                }
            }
            catch (InvalidOperationException ex)
            {
                if (ex.Message == "Invalid Plan Version.")
                {
                    // The version line was never appended, so a rejected plan returns an empty
                    // string, and the flag stops Reporter from following this with PlanReady.
                    m_statusClient.PlanNotReady(PlanFailureType.UnsupportedVersion);
                    m_planNotReady = true;
                }
                else
                {
                    throw ex;
                }
            }
			return sbInfo.ToString();
		}

		/// <summary>
		/// Reads from just inside a Stations element to its end tag, handing each Station start tag
		/// to ReadAStation; if the end tag never comes, it reads on to the end of the document.
		/// </summary>
		protected void ReadStations(XmlReader xrdr)
		{
			while (xrdr.Read())
			{
                if ((xrdr.Name == NODENAME_STATIONS) && (xrdr.NodeType == XmlNodeType.EndElement))
                {
					return;
                }

                if ((xrdr.Name == NODENAME_STATION) && (xrdr.NodeType == XmlNodeType.Element))
                {
					ReadAStation(xrdr);
                }
			}
		}

		/// <summary>
		/// Collects the Name and RadioType text among the Station's direct children and adds a
		/// ProgrammableStation for the two supported radio types. A station lacking either child
		/// adds nothing, and an unsupported type is only logged.
		/// </summary>
		protected void ReadAStation(XmlReader xrdr)
		{
			string		sStation =      "";
			string		sRadioType =    "";

			int			iNodeDepth =    xrdr.Depth + 1;
			bool		bFoundName =    false;
			bool		bFoundType =    false;

			// Stops once both values are found, leaving the rest of the station for ReadStations
			// to pass over.
			while (xrdr.Read() && (!bFoundName || !bFoundType))
			{
                if ((xrdr.Name == NODENAME_STATION) && (xrdr.NodeType == XmlNodeType.EndElement))
					break;

				// skip over any subnodes
				if (xrdr.Depth > iNodeDepth)
				{
					xrdr.Skip();
					continue;
				}
				if (xrdr.NodeType == XmlNodeType.Element)
                {
					if (xrdr.Name == NODENAME_STATIONNAME)
                    {
						bFoundName = true;
						sStation = xrdr.ReadString().Trim();
                    }
					else if (xrdr.Name == NODENAME_STATIONTYPE)
                    {
						bFoundType = true;
						sRadioType = xrdr.ReadString().Trim();
                    }
                }
			}
			if (bFoundName && bFoundType)
			{
				if (sRadioType == RADIOTYPE_VMP)
				{
					m_stationList.Add(new ProgrammableStation(sStation, sRadioType, VMP_INTERFACES, null));
				}
				else if (sRadioType == RADIOTYPE_VHH)
				{
					m_stationList.Add(new ProgrammableStation(sStation, sRadioType, VHH_INTERFACES, null));
				}
				else
				{
					m_applicationLog.AppendLineToLog(string.Format("Found unsupported type [{0}]", sRadioType));
				}
			}
		}


        /// <summary>
        /// Reads inside a KeyPack: any KeyRing start tag sets the flag, but the first Content
        /// element overrides it by length and ends the scan; without Content, the flag stands when
        /// the KeyPack end tag is reached.
        /// </summary>
        protected void CheckForKeys(XmlReader xrdr)
        {
            m_doesPlanHaveKeys = false;
            while (xrdr.Read())
            {
                if ((xrdr.Name == NODENAME_KEYPACK) && (xrdr.NodeType == XmlNodeType.EndElement))
                {
                    return;
                }

                if ((xrdr.Name == NODENAME_KEY) && (xrdr.NodeType == XmlNodeType.Element))
                {
                    m_doesPlanHaveKeys = true;
                    continue;
                }
                if ((xrdr.Name == NODENAME_CONTENT) && (xrdr.NodeType == XmlNodeType.Element))
                {
                    string sVal = xrdr.ReadInnerXml();
                    // The length of the raw inner XML, markup included, decides: more than
                    // EMPTYCONTENT_LENGTH characters means keys are present.
                    m_doesPlanHaveKeys = (sVal.Length > EMPTYCONTENT_LENGTH);
                    return;
                }
            }
        }

		/// <summary>
		/// Runs on its own thread and loops until aborted; the abort ends up in the empty catch,
		/// and the finally posts PlanReady unless the load posted PlanNotReady. Without a client it
		/// only releases the waiting loader.
		/// </summary>
		protected void Reporter()
		{
			if (m_statusClient != null)
			{
				try
				{
					// Reset before the event is set, while the loader still waits, so a failure
					// flag the loader sets afterwards survives until the finally.
					m_planNotReady = false;
					m_statusClient.PlanBusy();
					m_statusEvent.Set();
					// Loops until aborted; any other error in the loop, such as reading Position
					// from a closed stream, also lands in the catch and ends progress reporting.
					while (true)
					{
						System.Threading.Thread.Sleep(m_statusInterval);
						// Reads the Position of the stream the loader is consuming; each changed
						// value is posted as progress against the length taken when the file was
						// opened.
						long		lCurrentPos = m_fileStream.Position;
						if(lCurrentPos != m_lastStreamPos) 
						{
							m_lastStreamPos = lCurrentPos;
							m_statusClient.PlanProgress((int)lCurrentPos, (int)m_streamSize);
						}
					}
				}
				catch(Exception) {}
				finally
				{
					if (!m_planNotReady)
					{
						m_statusClient.PlanReady();
					}
				}
			}
			else
			{
				// There is no client to report to, but the loader still waits on the event, so it
				// must be released.
				m_statusEvent.Set();
			}
		}

        /// <summary>
        /// Handler given to the async caller: logs the message and stack, then throws a new
        /// Exception carrying only the message.
        /// </summary>
        public void ReportFatality(string msg, string stack)
        {
            m_applicationLog.AppendLineToLog(msg);
            m_applicationLog.AppendLineToLog(stack);
            throw new Exception(msg);
        }

        #region IDisposable Members

        /// <summary>
        /// Runs once under m_lock; a second call finds m_isDisposed set and does nothing.
        /// </summary>
        public void Dispose()
        {
            lock (m_lock)
            {
                if (!m_isDisposed)
                {
                    CleanUp();
                    m_xmlDoc = null;
                    m_isFullyLoaded = false;

                    if (m_stationList != null)
                    {
                        m_stationList.Clear();
                        m_stationList = null;
                    }

                    if (m_asyncCaller != null)
                    {
                        m_asyncCaller.Close();
                        m_asyncCaller = null;
                    }
                    m_isDisposed = true;
                }
            }
        }

        /// <summary>
        /// Drops the stream reference, aborts Reporter if one exists and closes the status event;
        /// callable when no load ever ran, since the thread and event are checked for null.
        /// </summary>
        protected void CleanUp()
        {
            m_fileStream = null;
            if (m_statusThread != null)
            {
                m_statusThread.Abort();
                m_statusThread = null;
            }
            if (m_statusEvent != null)
            {
                m_statusEvent.Close();
                m_statusEvent = null;
            }
        }
        #endregion

        protected bool m_isDisposed;
    }

}
