/*
 * Bridges SA reports between the plug-in and a UDP pipeline. Outgoing reports and shutdown
 * requests passed to the _A methods are queued on an AsyncCaller and run later, where they reach
 * the pipeline's SendData or ShutDown. Incoming reports arrive through ReceivedSAReport and are
 * raised to listeners of the Update event. Initialize must run first to create the pipeline;
 * Uninitialize closes both the pipeline and the caller, and a later Initialize builds a fresh
 * caller. Failures are kept as a localized text in LastError, and AsyncCaller fatalities are
 * forwarded to the plug-in.
 */
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using TorteMex.Utility.Threading;

namespace GarleNex
{
    internal class SOLBENIADataProtocol:IRawSADataConsumer,IRawSADataSource, ISAHandler
    {

        #region member variables
        public const string PROTOCOL_IDENTIFIER = "SOLBENIA";
        /// <summary>
        /// Queue on which the _A methods run their work; Initialize replaces it once Uninitialize
        /// has closed it.
        /// </summary>
        protected TorteMex.Utility.Threading.AsyncCaller m_ASCaller;
        /// <summary>
        /// Set by Initialize and cleared by Uninitialize; while it is non-null, further Initialize
        /// calls fail.
        /// </summary>
        protected UDPPipeLine m_udpPipeline;
        protected string m_lastError = string.Empty;
        /// <summary>
        /// True after Uninitialize has closed m_ASCaller, telling Initialize to build a new one.
        /// </summary>
        private bool m_ASCallerClosed = false;
        #endregion
        #region Public Methods
        public SOLBENIADataProtocol()
        {
            this.m_ASCaller = new TorteMex.Utility.Threading.AsyncCaller("SOLBENIADataProtocol",
                                                                         new TorteMex.Utility.Threading.AsyncCaller.FatalityDel(ReportFatality));
        }

        /// <summary>
        /// Queues the reports and returns at once. The send happens when the AsyncCaller runs
        /// UpdateHandler(AsyncInput), which relies on the pipeline that Initialize created.
        /// </summary>
        public void UpdateHandler_A(List<SAReport> Reports)
        {
            TorteMex.Utility.Threading.AsyncCaller.AsyncDel del = new TorteMex.Utility.Threading.AsyncCaller.AsyncDel(UpdateHandler);
            m_ASCaller.AddInvocation(del, new TorteMex.Utility.Threading.AsyncInput(new object[] { Reports }));
        }
        /// <summary>
        /// Queues Uninitialize on the same AsyncCaller that carries the updates.
        /// </summary>
        public void Uninitialize_A()
        {
            TorteMex.Utility.Threading.AsyncCaller.AsyncDel del = new TorteMex.Utility.Threading.AsyncCaller.AsyncDel(Uninitialize);
            m_ASCaller.AddInvocation(del, new TorteMex.Utility.Threading.AsyncInput());
        }
        private void Uninitialize(TorteMex.Utility.Threading.AsyncInput ai)
        {
            this.Uninitialize();
        }
        /// <summary>
        /// Shuts the pipeline down and drops it so Initialize can run again, then closes the caller
        /// and records that it is closed.
        /// </summary>
        public void Uninitialize()
        {
            m_udpPipeline.ShutDown();
            m_udpPipeline = null;
            m_ASCaller.Close();
            m_ASCallerClosed = true;

        }
        private void UpdateHandler(List<SAReport> Reports)
        {
            m_udpPipeline.SendData(Reports);
        }
        /// <summary>
        /// Unpacks the list that UpdateHandler_A placed as the single element of the AsyncInput.
        /// </summary>
        private void UpdateHandler(TorteMex.Utility.Threading.AsyncInput ai)
        {
            UpdateHandler((List<SAReport>)ai[0]);
        }
        /// <summary>
        /// Passes sa data received by the pipeline on to the listeners
        /// </summary>
        /// <param name="sa"></param>
        private void ReceivedSAReport(List<SAReport> sa)
        {
            // Raised on whatever thread the pipeline delivers on. Skipped if no listener is
            // registered.
            UpdateDelegate handler = this.Update;
            if (handler != null)
            {
                handler(sa);
            }
        }

        #region Dump
        public void Dump_A()
        {
        }
        #endregion
        #region Initialize
        /// <summary>
        /// Returns false and sets LastError if a pipeline already exists. The message names the
        /// router when objInit is a RouterConfigItem and quotes the current receive port in either
        /// case.
        /// </summary>
        public bool Initialize(object objInit)
        {

            bool initOk = true;
            RouterConfigItem routerConfiguration = objInit as RouterConfigItem;
            int receivePort = 0;
            if (m_udpPipeline != null)
            {
                initOk = false;
                if (routerConfiguration != null)
                {
                    m_lastError = string.Format(SOLBENIAPlugIn.RM.GetString("ProtocolAlreadyInitializedWithName"), routerConfiguration.Name, m_udpPipeline.ReceivePort);
                }
                else
                {
                    m_lastError = string.Format(SOLBENIAPlugIn.RM.GetString("ProtocolAlreadyInitialized"), m_udpPipeline.ReceivePort);
                }

            }
            else
            {
                if (m_ASCallerClosed)
                {
                    this.m_ASCaller = new TorteMex.Utility.Threading.AsyncCaller("SOLBENIADataProtocol",
                                                                                 new TorteMex.Utility.Threading.AsyncCaller.FatalityDel(ReportFatality));
                    m_ASCallerClosed = false;
                }

                // Ports come from the RouterConfigItem when one is given. Any other objInit, null
                // included, falls back to app config values, with defaults of 11100 for receiving
                // and 11000 for sending.
                if (routerConfiguration != null)
                {
                    receivePort = routerConfiguration.ReceivePort;
                    // The pipeline constructor reports its success through initOk.
                    m_udpPipeline = new UDPPipeLine(routerConfiguration.ReceivePort, routerConfiguration.TransmitPort, ReceivedSAReport, ref initOk);
                }
                else
                {
                    receivePort = Jalvelin.Utility.Config.AppConfig.GetIntegerVal("SOLBENIA_RECEIVE_PORT", 11100);

                    m_udpPipeline = new UDPPipeLine(receivePort,
                                                            Jalvelin.Utility.Config.AppConfig.GetIntegerVal("SOLBENIA_SEND_PORT", 11000),
                                                            ReceivedSAReport,
                                                            ref initOk);
                }
                if (!initOk)
                {
                    // The error text quotes the receive port that was attempted.
                    this.m_lastError = string.Format(SOLBENIAPlugIn.RM.GetString("UnableToInitSOLBENIAProtocol"), receivePort);
                }
            }

            return initOk;
        }
        #endregion       
        #endregion
        #region public events

        #region UpdateDelegate events
        /// <summary>
        /// Register interest in the Update event.
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterListener(UpdateDelegate callback)
        {
            this.Update += callback;
        }

        /// <summary>
        /// Un-Register interest in the Update event.
        /// </summary>
        /// <param name="callback"></param>
        public void UnRegisterListener(UpdateDelegate callback)
        {
            this.Update -= callback;
        }
        /// <summary>
        /// Raised when sa reports are received.
        /// </summary>
        public event UpdateDelegate Update;
        #endregion 
        #endregion;
        /// <summary>
        /// Called by the AsyncCaller on a fatal error; passes the message and stack on to the
        /// plug-in.
        /// </summary>
        public void ReportFatality(string msg, string stack)
        {
            SOLBENIAPlugIn.ReportFatality(msg, stack);
        }
        public string LastError
        {
            get
            {
                return this.m_lastError;
            }
        }
    }

}
