/*
 * Turns a plan XML document into a fill script of device requests on a background thread.
 * BeginTransform stores the plan and station list and starts ExecuteTransform, which reorders the
 * plan's Station nodes to match the list and then calls ConvertPlanToScript. That method reads the
 * Create* flags and checks whether the plan has a RoleID, and for each file it needs it runs an
 * XSLT transform through ApplyTransform, optionally marks the result for signing, escapes it into
 * a command envelope and adds it as a numbered request. The chain always ends with a configuration
 * check request. The started, progress and finished events are raised on the worker thread, and
 * GetFillScript and GetTransformOutput only have a result once the worker has built the script.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using TorteMex.PPS.Core.Contracts;
using TorteMex.Utility.Log;
using TorteMex.FillLoaderEngine;
using TorteMex.PPS.Plugin.RF7800S.Programming.Properties;
using TorteMex.PPS.CPA.Contracts;
using System.IO;
using System.Xml.Schema;
using System.Reflection;
using TorteMex.PPS.Plugin.RF7800S.Core;
using Transformer = TorteMex.FillLoaderEngine.Transformer;

namespace TorteMex.PPS.Plugin.RF7800S.Programming
{
    public class TransformEngine : IDisposable
    {
        /// <summary>
        /// Subfolder of the user's roaming application-data folder; every diagnostic output file is
        /// written here.
        /// </summary>
        private const string CPA_DIR = @"Jalvelin RF Communications\Communications Planning Application\1.0";

        /// <summary>
        /// Folder named "Transforms" next to this library, taken from the local path of its
        /// CodeBase URI; ApplyTransform looks up both the XSL stylesheets and the XSD schemas here.
        /// </summary>
        private static string TransformDirectory
        {
            get
            {
                // CodeBase is a URI: its local path is the folder the library was loaded from.
                string theAssemblyDir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
                String fullTransformDir = System.IO.Path.Combine(theAssemblyDir, "Transforms");

                // Remove the extra "file:\" from the path name
                string transformDir = fullTransformDir;
                // A leading file:\ marker, if present, is cut off so the result can be handed to
                // file APIs as a plain path.
                if (fullTransformDir.StartsWith(FILE_PREFIX))
                    transformDir = fullTransformDir.Remove(0, FILE_PREFIX.Length);

                return transformDir;
            }
        }

        /// <summary>
        /// Destination of the plan copy, the transform input and output dumps and the saved fill
        /// script; the prefix check is the same as in TransformDirectory.
        /// </summary>
        private static string TransformDiagDirectory
        {
            get
            {
                string cpaLogDirectory = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CPA_DIR);

                // Remove the extra "file:\" from the path name
                string fullTransformDiagDir = cpaLogDirectory;
                if (cpaLogDirectory.StartsWith(FILE_PREFIX))
                    fullTransformDiagDir = cpaLogDirectory.Remove(0, FILE_PREFIX.Length);

                return fullTransformDiagDir;
            }
        }

        /// <summary>
        /// Stylesheet file names, resolved against TransformDirectory by ApplyTransform.
        /// </summary>
        private const string FILL_FILE_TRANSFORM = "SPRFillTransform.xsl";
        private const string KEYS_FILE_TRANSFORM = "SPRKeysTransform.xsl";
        private const string ROLE_FILE_TRANSFORM = "SPRRoleTransform.xsl";
        private const string CAM_FILE_TRANSFORM = "SPRCamTransform.xsl";
        private const string CUSTOM_FILL_FILE_TRANSFORM = "SPRCustomFillTransform.xsl";

        /// <summary>
        /// Schemas that the output of the matching transform is validated against; the custom fill
        /// transform has no schema.
        /// </summary>
        private const string FILL_FILE_SCHEMA = "xmlfillschema.xsd";
        private const string ROLE_FILE_SCHEMA = "xmlroleschema.xsd";
        private const string KEYS_FILE_SCHEMA = "xmlkeyschema.xsd";
        private const string CAM_FILE_SCHEMA = "xmlcamvector.xsd";

        // Download Fill File parameter constants
        private const int DOWNLOAD_FILL_FILE_CODE = 16;  // Download File Message Type
        // Download Fill File destination constants
        private const int DOWNLOAD_FILL_FILE_DEST = 3;
        // Download Fill File payload constants
        private const string DOWNLOAD_FILL_FILE_PAYLOAD_FORMAT = @"<?xml version=""1.0"" encoding=""utf-8""?>{0}";
        // Check Download Fill File
        private const string DOWNLOAD_FILL_FILE_SUCCESS = "result code=\"0\" string=\"Succeeded\"";
        /// <summary>
        /// CreateRequest hands each success/failure pair to RequestResponse as the match strings
        /// for the device reply, with ResponseType.Success and ResponseType.Error respectively.
        /// </summary>
        private const string DOWNLOAD_FILL_FILE_FAILED = "result code=\"[^0]\"";

        // Check Fill File parameter constants
        private const int CHECK_FILL_CODE = 39;     // Check Configuration Message Type
        // Check Fill File destination constants
        private const int CHECK_FILL_DEST = 3;
        // Check Fill File payload constants
        private const string CHECK_FILL_PAYLOAD = "";
        // Check Fill File 
        private const string CHECK_FILL_SUCCESS = "result code=\"0\" string=\"Succeeded\"";
        /// <summary>
        /// Codes 5, 6 and 8 appear in this pattern, and CreateCheckFillRequest also gives each of
        /// them its own error response with a separate message.
        /// </summary>
        private const string CHECK_FILL_FAILED = "result code=\"[^0^5^6^8]\"";
        private const string CHECK_FILL_FAILED_NO_NET = "result code=\"8\"";
        private const string CHECK_FILL_FAILED_NO_KEY = "result code=\"6\"";
        private const string CHECK_FILL_FAILED_NO_ROLE = "result code=\"5\"";
        
        // Download Keys File parameter constants
        private const int DOWNLOAD_KEYS_FILE_CODE = 17;  // Download Keys File Message Type
        // Download Keys File destination constants
        private const int DOWNLOAD_KEYS_FILE_DEST = 3;
        // Download Keys File payload constants
        private const string DOWNLOAD_KEYS_FILE_PAYLOAD_FORMAT = @"<?xml version=""1.0"" encoding=""utf-8""?>{0}";
        // Check Download Keys File
        private const string DOWNLOAD_KEYS_FILE_SUCCESS = "result code=\"0\" string=\"Succeeded\"";
        private const string DOWNLOAD_KEYS_FILE_FAILED = "result code=\"[^0]\"";

        // Download Cam File parameter constants
        private const int CAM_CODE = 53;  // Download Cam File Message Type
        // Download Cam File destination constants
        private const int CAM_DEST = 3;
        // Download Cam File payload constants
        private const string CAM_PAYLOAD_FORMAT = @"<?xml version=""1.0"" encoding=""utf-8""?>{0}";
        // Check Download Cam File
        private const string CAM_SUCCESS = "result code=\"0\" string=\"Succeeded\"";
        private const string CAM_FAILED = "result code=\"[^0]\"";

        // Download Role File parameter constants
        private const int DOWNLOAD_ROLE_FILE_CODE = 21;  // Download Role File Message Type
        // Download Role File destination constants
        private const int DOWNLOAD_ROLE_FILE_DEST = 3;
        // Download Role File payload constants
        private const string DOWNLOAD_ROLE_FILE_PAYLOAD_FORMAT = @"<?xml version=""1.0"" encoding=""utf-8""?>{0}";
        // Check Download Role File
        private const string DOWNLOAD_ROLE_FILE_SUCCESS = "result code=\"0\" string=\"Succeeded\"";
        private const string DOWNLOAD_ROLE_FILE_FAILED = "result code=\"[^0]\"";

        /// <summary>
        /// Number of progress steps in ConvertPlanToScript: four optional file requests plus the
        /// check request. Each step reports progress whether or not its file was requested.
        /// </summary>
        private const int TRANSFORM_PROGRESS_MAX = 5;

        /// <summary>
        /// Used for both the send and the receive timeout of every request built by CreateRequest.
        /// </summary>
        private const int DEFAULT_TIMEOUT = 50000;

        /// <summary>
        /// Envelope for every request command: {0} is the message type code, {1} the destination
        /// and {2} the payload, which is already escaped; the source is fixed at 512.
        /// </summary>
        private const string COMMAND_FORMAT = @"<?xml version=""1.0"" encoding=""utf-8"" ?><ProtocolInfo>" +
           @"<MessageTypeCode>{0}</MessageTypeCode>" +
           @"<Source>512</Source>" +
           @"<Destination>{1}</Destination>" +
           @"<Payload>{2}</Payload>" +
           @"</ProtocolInfo>";

        private const string LEADER_RADIO_SUFFIX = "-LR";

        private const string FILE_PREFIX = @"file:\";

        /// <summary>
        /// Worker started by BeginTransform; AbortTransform and Dispose abort it.
        /// </summary>
        private Thread m_executionThread;
        /// <summary>
        /// The caller's own plan document, not a copy. ExecuteTransform reorders its Stations
        /// children in place, and RequestDownloadFillFile may save it to disk.
        /// </summary>
        private XmlDocument m_planData;
        private IEnumerable<IStation> m_stationList;
        /// <summary>
        /// Built by ConvertPlanToScript on the worker thread; it is null until the worker reaches
        /// that step.
        /// </summary>
        private FillScript m_fillScript;

        /// <summary>
        /// These events are raised on the worker thread, so Windows Forms handlers must marshal
        /// back to the UI thread before touching controls.
        /// </summary>
        public event Transformer.StartedHandler TransformStarted;
        public event Transformer.FinishedHandler TransformFinished;
        public event Transformer.ProgressHandler TransformProgress;

        /// <summary>
        /// The worker reads these flags while ConvertPlanToScript runs, so set them before calling
        /// BeginTransform.
        /// </summary>
        public bool CreatePlanFile { get; set; }
        public bool CreateKeyFile { get; set; }
        public bool CreateCamFile { get; set; }
        /// <summary>
        /// OutputDiagPlanFile saves the plan before the fill transform. OutputDiagFillFile dumps
        /// the input and output of every transform, which runs each transform twice.
        /// OutputDiagFillScriptFile saves the finished script as 7800FillScript.xml.
        /// </summary>
        public bool OutputDiagPlanFile { get; set; }
        public bool OutputDiagFillFile { get; set; }
        public bool OutputDiagFillScriptFile { get; set; }
        public bool Disposed { get; set; }
        /// <summary>
        /// When set, SignContents adds signContents="True" to the root element of each generated
        /// file before it is sent.
        /// </summary>
        public bool SignFile { get; set; }

        /// <summary>
        /// Returns at once. The en-US culture set on the worker also becomes the culture that
        /// TransformerResMgr captures when ConvertPlanToScript creates it on that thread.
        /// </summary>
        public void BeginTransform(XmlDocument planData, string stationName, IEnumerable<IStation> stationList)
        {
            m_planData = planData;
            m_stationList = stationList;
            m_executionThread = new Thread(ExecuteTransform) { IsBackground = true, CurrentCulture = new System.Globalization.CultureInfo("en-US", false) };
            m_executionThread.Start();
        }

        /// <summary>
        /// Raises a Failed TransformFinished on the calling thread even when no worker was ever
        /// started.
        /// </summary>
        public void AbortTransform()
        {
            if (m_executionThread != null)
            {
                m_executionThread.Abort();
            }

            // Can't use the standard interface to call back to the UI about
            // the process finishing, because the calling thread goes away if the
            // call isn't allowed to terminate normally
            if (TransformFinished != null)
            {
                TransformFinished(Transformer.TransformGenerationStatus.Failed, Resources.ProgrammingAborted);
            }
        }

        public FillScript GetFillScript()
        {
            return m_fillScript;
        }

        public string GetTransformOutput()
        {
            return m_fillScript.ToString();
        }

        /// <summary>
        /// Disposed is set first so that repeat calls return at once; Abort followed by Join blocks
        /// until the worker has actually ended.
        /// </summary>
        public virtual void Dispose()
        {
            if (!Disposed)
            {
                Disposed = true;
                if (m_executionThread != null)
                {
                    m_executionThread.Abort();
                    m_executionThread.Join();
                    m_executionThread = null;
                }
               
            }
        }

        /// <summary>
        /// Worker body: raises TransformStarted, then TransformFinished with either Succeeded or
        /// Failed plus a message. Any exception from the reordering or the script build becomes a
        /// Failed event instead of escaping the thread.
        /// </summary>
        private void ExecuteTransform()
        {
            bool hadException = false;

            // Call out to the UI that we are starting
            if ( TransformStarted != null ) TransformStarted();
    
            try
            {
                // Order the radios based on the station order defined in the station list window
                XmlNode origStationNode = m_planData.SelectSingleNode("/Plan/Stations");
                // The clone keeps the original Station children, so they can still be found by
                // name after the live node has been emptied.
                XmlNode newStationNode =  origStationNode.Clone();

                // Clear out the radios
                origStationNode.RemoveAll();
                               
                // walk through the stations, and add them to the plan in order
                foreach ( var station  in m_stationList )
                {
                   
                    String stationName = station.Name;

                    // AppendChild moves the matched node out of the clone and into the live
                    // Stations node.
                    origStationNode.AppendChild(FindStationNode(newStationNode, stationName));
                }

                ConvertPlanToScript();
            }
            catch (System.Threading.ThreadAbortException)
            {
                hadException = true;
                if (TransformFinished != null)
                {
                    TransformFinished(Transformer.TransformGenerationStatus.Failed, "The user has aborted the action.");
                }
            }
            catch (Exception e)
            {
                hadException = true;
                if (TransformFinished != null)
                {
                    TransformFinished(Transformer.TransformGenerationStatus.Failed, e.Message);
                }
            }

            // hadException stops a Succeeded report from following a Failed one.
            if (!hadException && TransformFinished != null)
            {
                TransformFinished(Transformer.TransformGenerationStatus.Succeeded, "Done with transform.");
            }
        }

        /// <summary>
        /// Returns the first Station child that has a Name child whose text equals stationName
        /// exactly (case-sensitive), or null when no station matches.
        /// </summary>
        private static XmlNode FindStationNode(XmlNode stationsNode, string stationName)
        {
            foreach (XmlNode candidate in stationsNode.SelectNodes("Station"))
            {
                foreach (XmlNode nameNode in candidate.SelectNodes("Name"))
                {
                    if (nameNode.InnerText == stationName)
                        return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds requests in a fixed order: fill, keys, CAM, role, then the check. currentRequestId
        /// starts at 1 and advances only when a request is added, and each added request points to
        /// its own ID plus one, so the chain has no gaps. Example: with only CreatePlanFile and
        /// CreateCamFile set and no RoleID, fill is 1 → 2, CAM is 2 → 3, and the check is 3 and
        /// ends the chain with -1.
        /// </summary>
        private void ConvertPlanToScript()
        {
            TransformerResMgr rMgr = new TransformerResMgr();
            
            int progress = 1;

            
            // A RoleID element directly under Plan is the only thing that turns on the role file
            // request; there is no flag for it.
            bool hasStationRole = (null != m_planData.SelectSingleNode("/Plan/RoleID"));

            int currentRequestId = 1;
            m_fillScript = new FillScript
            {
                StartRequestID = currentRequestId,
                AbortEntryPoint = -1   // Abort handling defined in FillLoaderEngine
            };

            if (CreatePlanFile)
            {
                RequestDownloadFillFile(currentRequestId);
                ++currentRequestId;
            }
            UpdateProgress(progress++, TRANSFORM_PROGRESS_MAX);

            if (CreateKeyFile)
            {
                RequestDownloadKeysFile(currentRequestId);
                ++currentRequestId;
            }
            UpdateProgress(progress++, TRANSFORM_PROGRESS_MAX);

            if (CreateCamFile)
            {
                RequestCam(currentRequestId);
                ++currentRequestId;
            }
            UpdateProgress(progress++, TRANSFORM_PROGRESS_MAX);

            if (hasStationRole)
            {
                RequestDowloadRoleFile(currentRequestId);
                ++currentRequestId;
            }
            UpdateProgress(progress++, TRANSFORM_PROGRESS_MAX);

            // The check request is always added, even when no file was requested, and it always
            // takes the last ID.
            RequestCheckFill(currentRequestId);

            UpdateProgress(progress, TRANSFORM_PROGRESS_MAX);

            // Create and save fill script
           
            try
            {
                FillScript fillScript = m_fillScript;
                XmlDocument doc = new XmlDocument();
                doc.AppendChild(fillScript.ToXml(doc));

         
                // The saved script is diagnostic only; any error while building or saving this XML
                // is logged and does not fail the transform.
                if (OutputDiagFillScriptFile)
                {
                     string diagFillScriptPath = Path.Combine(TransformDiagDirectory, @"7800FillScript.xml");
                   
                    doc.Save(diagFillScriptPath);
                }
            }
            catch (Exception e)
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append("TransformEngine create fill script: ");
                strBuilder.Append(e.Message);
                LogProvider.LogProviderSingleton.AppendLineToLog(strBuilder.ToString());
            }
        } 

        private void RequestCheckFill(int requestId)
        {
            // Passing -1 as the next ID, for success and for every error code, makes this request
            // the end of the script.
            m_fillScript.AddRequest(CreateCheckFillRequest(requestId, -1, Resources.CheckFill, Resources.CheckFillFailed, Resources.CheckFillFailedNoNet, Resources.CheckFillFailedNoKey, Resources.CheckFillFailedNoRole));
        }

        private void RequestDowloadRoleFile(int requestId)
        {
            // The role, CAM and keys files all follow the same path: transform the whole plan and
            // validate the result, optionally mark it for signing, then wrap it as a request whose
            // success and failure both lead to requestId + 1.
            XmlNode roleXmlData = ApplyTransform(ROLE_FILE_TRANSFORM, ROLE_FILE_SCHEMA, m_planData.DocumentElement);
            String fileContent = SignContents(roleXmlData);
            m_fillScript.AddRequest(CreateDownloadRoleFileRequest(requestId, requestId + 1, Resources.ProgrammingRoleFile, Resources.ProgrammingRoleFileFailed, fileContent));
        }

        private void RequestCam(int requestId)
        {
            XmlNode camXmlData = ApplyTransform(CAM_FILE_TRANSFORM, CAM_FILE_SCHEMA, m_planData.DocumentElement);

            String fileContent = SignContents(camXmlData);
            m_fillScript.AddRequest(CreateCamRequest(requestId, requestId + 1, Resources.ProgrammingCamFile, Resources.ProgrammingCamFileFailed, fileContent));
        }

        private void RequestDownloadKeysFile(int requestId)
        {
            XmlNode keysXmlData = ApplyTransform(KEYS_FILE_TRANSFORM, KEYS_FILE_SCHEMA, m_planData.DocumentElement);

            String fileContent = SignContents(keysXmlData);
            m_fillScript.AddRequest(CreateDownloadKeysFileRequest(requestId, requestId + 1, Resources.ProgrammingKeysFile, Resources.ProgrammingKeyFailed, fileContent));
        }

        private void RequestDownloadFillFile(int requestId)
        {
            if (OutputDiagPlanFile)
            {
                string planFileName = Path.Combine(TransformDiagDirectory, @"7800Plan.xml");
                m_planData.Save(planFileName);
            }

            // The fill file is built in two passes. The plan goes through the fill stylesheet and
            // is validated against the fill schema, then that result goes through the custom
            // stylesheet with no schema check.
            XmlNode fillXmlData = ApplyTransform(FILL_FILE_TRANSFORM, FILL_FILE_SCHEMA, m_planData.DocumentElement);

            XmlNode customFillXmlData = ApplyTransform(CUSTOM_FILL_FILE_TRANSFORM, null, fillXmlData);

            // Only the output of the custom transform is sent; the result of the first pass is not
            // used again.
            String fileContent = SignContents(customFillXmlData);
            m_fillScript.AddRequest(CreateDownloadFillFileRequest(requestId, requestId + 1, Resources.ProgrammingFillFile, Resources.ProgrammingFillFileFailed, fileContent));
        }

        /// <summary>
        /// Returns the node's outer XML. When SignFile is set, it first appends a signContents
        /// attribute with the value "True" (from true.ToString()) to the node, which also changes
        /// that node inside its owning document.
        /// </summary>
        private string SignContents(XmlNode fileNode)
        {
            XmlDocument xmlDoc = fileNode.OwnerDocument;
            String fileContent = fileNode.OuterXml;

            if (SignFile)
            {
                XmlAttribute signContents = xmlDoc.CreateAttribute("signContents");
                signContents.Value = true.ToString();
                fileNode.Attributes.Append(signContents);
                fileContent = fileNode.OuterXml;
            }

            return fileContent;
        }

        private void UpdateProgress(int progress, int progressMax)
        {
            if (TransformProgress != null)
            {
                TransformProgress(progress, progressMax);
            }
        }

        /// <summary>
        /// Loads the stylesheet from TransformDirectory on every call, runs it over inputData and
        /// returns the root element of a new document holding the output. A missing stylesheet
        /// throws FileNotFoundException with just the path, before the try block. A missing schema
        /// throws inside the try block and is rewrapped with a "File not found: " prefix. XSLT and
        /// XML parse errors become InvalidOperationException naming the stylesheet path.
        /// </summary>
        private XmlNode ApplyTransform(string transform, string schema, XmlNode inputData)
        {
            String transformPath = System.IO.Path.Combine(TransformDirectory, transform);

            if (!System.IO.File.Exists(transformPath))
            {
                System.Console.WriteLine(Directory.GetCurrentDirectory());
                throw new FileNotFoundException(transformPath);
            }

            try
            {
                string schemaPath = string.Empty;

                if (!string.IsNullOrEmpty(schema))
                {
                    schemaPath = System.IO.Path.Combine(TransformDirectory, schema);

                    if (!System.IO.File.Exists(schemaPath))
                    {
                        System.Console.WriteLine(Directory.GetCurrentDirectory());
                        throw new FileNotFoundException(schemaPath);
                    }
                }
                

                // The input node is written to a memory stream, rewound and read back, so the
                // transform sees an XPathDocument holding only that node's subtree rather than the
                // whole owning document.
                XmlTextWriter inputDataWriter = new XmlTextWriter(new MemoryStream(), null);

                inputData.WriteTo(inputDataWriter);
                inputDataWriter.Flush();
                inputDataWriter.BaseStream.Seek(0, SeekOrigin.Begin);

                XmlTextReader inputDataReader = new XmlTextReader(inputDataWriter.BaseStream);
                XPathDocument inputDataPath = new XPathDocument(inputDataReader);

                XslCompiledTransform transformer = new XslCompiledTransform();
                transformer.Load(transformPath);

                XmlTextWriter xformOut = new XmlTextWriter(new MemoryStream(), null);
                xformOut.Formatting = Formatting.Indented;

                // With diagnostics on, the input is written to "<input element
                // name>-<timestamp>.xml" and the output of a separate transform run to
                // "<stylesheet name>-<timestamp>.xml". Colons in the sortable "s" timestamp are
                // replaced because Windows file names cannot contain them.
                if (OutputDiagFillFile)
                {
                    StringBuilder diagFileName = new StringBuilder();

                    diagFileName.Append(inputData.Name);
                    diagFileName.Append("-");
                    diagFileName.Append(System.DateTime.Now.ToString("s"));
                    diagFileName.Append(".xml");
                    diagFileName.Replace(":", "-");
                    string diagFillFileInPath = System.IO.Path.Combine(TransformDiagDirectory, diagFileName.ToString());

                    XmlTextWriter xformInWriter = new XmlTextWriter(diagFillFileInPath, null);
                    xformInWriter.Formatting = Formatting.Indented;

                    inputData.WriteTo(xformInWriter);
                    xformInWriter.Flush();
                    xformInWriter.Close();

                    diagFileName.Length = 0;
                    diagFileName.Append(Path.GetFileNameWithoutExtension(transform));
                    diagFileName.Append("-");
                    diagFileName.Append(System.DateTime.Now.ToString("s"));
                    diagFileName.Append(".xml");
                    diagFileName.Replace(":", "-");
                    string diagFillFileOutPath = System.IO.Path.Combine(TransformDiagDirectory, diagFileName.ToString());

                    XmlTextWriter xformOutWriter = new XmlTextWriter(diagFillFileOutPath, null);
                    xformOutWriter.Formatting = Formatting.Indented;

                    transformer.Transform(inputDataPath, null, xformOutWriter);
                    xformOutWriter.Flush();
                    xformOutWriter.Close();
                }

                // This run, not the diagnostic one, produces the returned result; the stream is
                // rewound so the reader below starts at its beginning.
                transformer.Transform(inputDataPath, null, xformOut);
                xformOut.Flush();
                xformOut.BaseStream.Seek(0, SeekOrigin.Begin);

                XmlReaderSettings xmlSettings = new XmlReaderSettings();

                // With a schema, the reader validates while the document loads, so output that
                // breaks the schema fails inside outputDoc.Load.
                if (!string.IsNullOrEmpty(schema))
                {
                    xmlSettings.Schemas.Add(null, schemaPath);
                    xmlSettings.ValidationType = ValidationType.Schema;
                }
                else
                {
                    xmlSettings.ValidationType = ValidationType.None;
                }

                XmlReader reader = XmlReader.Create(xformOut.BaseStream, xmlSettings);

                XmlDocument outputDoc = new XmlDocument();
                outputDoc.Load(reader);

                return outputDoc.DocumentElement;
            }
            catch (XsltException)
            {
                throw new InvalidOperationException("Xslt Exception occurred with transform file " + transformPath);
            }
            catch (FileNotFoundException fnfe)
            {
                throw new FileNotFoundException("File not found: " + fnfe.Message);
            }
            catch (DirectoryNotFoundException)
            {
                throw new FileNotFoundException("Directory not found: " + transformPath);
            }
            catch (XmlException)
            {
                throw new InvalidOperationException("Xslt Exception occurred with transform file " + transformPath);
            }
            catch (UriFormatException)
            {
                throw new InvalidOperationException("Uri Format Exception occurred with transform file " + transformPath);
            }
            catch(System.Net.WebException)
            {
                throw new FileNotFoundException("Web Exception occurred with transform file " + transformPath);
            }

        }

        private static Request CreateDownloadFillFileRequest(int id, int nextId, string displayString, string failedString, string fillFile)
        {
            // Escape the payload:  The CDATA section is disabled because the InnerText get associated with the 
            // InnerXml get unevenly.  Escaping this information is acceptable because the ultimate
            // recipient of the payload string will be responsible for unescaping it and then extracting
            // the data using the <Payload> delimiters.
            string escapedPayload = System.Security.SecurityElement.Escape(string.Format(DOWNLOAD_FILL_FILE_PAYLOAD_FORMAT, fillFile));

            // The shorter CreateRequest overload gives the failure response nextId as its target,
            // the same as the success response.
            Request request = CreateRequest(id, nextId, DOWNLOAD_FILL_FILE_SUCCESS, DOWNLOAD_FILL_FILE_FAILED, displayString, failedString, DOWNLOAD_FILL_FILE_CODE, DOWNLOAD_FILL_FILE_DEST, escapedPayload);
            return request;
        }

        /// <summary>
        /// The check request has an empty payload. Besides the generic success and failure
        /// responses, it adds error responses for result codes 8, 6 and 5, each with its own
        /// message and each targeting nextId, which is -1 when called from RequestCheckFill.
        /// </summary>
        private static Request CreateCheckFillRequest(int id, int nextId, string displayString, string failedString, string noNetString, string noKeyString, string noRoleString)
        {
            Request request = CreateRequest(id, nextId, CHECK_FILL_SUCCESS, CHECK_FILL_FAILED, displayString, failedString, CHECK_FILL_CODE, CHECK_FILL_DEST, CHECK_FILL_PAYLOAD);

            RequestResponse noNetResponse = new RequestResponse(nextId, CHECK_FILL_FAILED_NO_NET, ResponseType.Error, noNetString);
            request.AddResponse(noNetResponse);

            RequestResponse noKeyResponse = new RequestResponse(nextId, CHECK_FILL_FAILED_NO_KEY, ResponseType.Error, noKeyString);
            request.AddResponse(noKeyResponse);

            RequestResponse noRoleResponse = new RequestResponse(nextId, CHECK_FILL_FAILED_NO_ROLE, ResponseType.Error, noRoleString);
            request.AddResponse(noRoleResponse);


            return request;
        }

        private static Request CreateDownloadKeysFileRequest(int id, int nextId, string displayString, string failedString, string keysFile)
        {
            // Escape the payload:  The CDATA section is disabled because the InnerText get associated with the 
            // InnerXml get unevenly.  Escaping this information is acceptable because the ultimate
            // recipient of the payload string will be responsible for unescaping it and then extracting
            // the data using the <Payload> delimiters.
            string escapedPayload = System.Security.SecurityElement.Escape(string.Format(DOWNLOAD_KEYS_FILE_PAYLOAD_FORMAT, keysFile));

            Request request = CreateRequest(id, nextId, DOWNLOAD_KEYS_FILE_SUCCESS, DOWNLOAD_KEYS_FILE_FAILED, displayString, failedString, DOWNLOAD_KEYS_FILE_CODE, DOWNLOAD_KEYS_FILE_DEST, escapedPayload);
            return request;
        }

        private static Request CreateCamRequest(int id, int nextId, string displayString, string failedString, string camFile)
        {
            // Escape the payload:  The CDATA section is disabled because the InnerText get associated with the 
            // InnerXml get unevenly.  Escaping this information is acceptable because the ultimate
            // recipient of the payload string will be responsible for unescaping it and then extracting
            // the data using the <Payload> delimiters.
            string escapedPayload = System.Security.SecurityElement.Escape(string.Format(CAM_PAYLOAD_FORMAT, camFile));

            Request request = CreateRequest(id, nextId, CAM_SUCCESS, CAM_FAILED, displayString, failedString, CAM_CODE, CAM_DEST, escapedPayload);
            return request;
        }

        private static Request CreateDownloadRoleFileRequest(int id, int nextId, string displayString, string failedString, string roleFile)
        {
            // Escape the payload:  The CDATA section is disabled because the InnerText get associated with the 
            // InnerXml get unevenly.  Escaping this information is acceptable because the ultimate
            // recipient of the payload string will be responsible for unescaping it and then extracting
            // the data using the <Payload> delimiters.
            string escapedPayload = System.Security.SecurityElement.Escape(string.Format(DOWNLOAD_ROLE_FILE_PAYLOAD_FORMAT, roleFile));

            Request request = CreateRequest(id, nextId, DOWNLOAD_ROLE_FILE_SUCCESS, DOWNLOAD_ROLE_FILE_FAILED, displayString, failedString, DOWNLOAD_ROLE_FILE_CODE, DOWNLOAD_ROLE_FILE_DEST, escapedPayload);
            return request;
        }

        /// <summary>
        /// Overload used by every request builder in this class: it passes nextId as failedId.
        /// </summary>
        private static Request CreateRequest(int id, int nextId, string successMatch, string failedMatch,
             string displayMessage, string failedMessage, int messageTypeCode, int destination, string payload)
        {
            return CreateRequest(id, nextId, nextId, successMatch, failedMatch, displayMessage, failedMessage, messageTypeCode, destination, payload);
        }

        /// <summary>
        /// Builds one request with DEFAULT_TIMEOUT for sending and receiving and a command made
        /// from COMMAND_FORMAT. It then attaches a success response that leads to nextId with an
        /// empty message and a failure response that leads to failedId and carries failedMessage.
        /// </summary>
        private static Request CreateRequest(int id, int nextId, int failedId, string successMatch, string failedMatch,
            string displayMessage, string failedMessage, int messageTypeCode, int destination, string payload)
        {
            Request request = new Request
            {
                ReceiveTimeout = DEFAULT_TIMEOUT,
                SendTimeout = DEFAULT_TIMEOUT,
                ID = id,
                DisplayName = displayMessage,
                Command = string.Format(COMMAND_FORMAT, messageTypeCode, destination, payload)
            };

            RequestResponse success = new RequestResponse(nextId, successMatch, ResponseType.Success, string.Empty);
            request.AddResponse(success);

            RequestResponse failed = new RequestResponse(failedId, failedMatch, ResponseType.Error, failedMessage);
            request.AddResponse(failed);

            return request;
        }
    }
}
