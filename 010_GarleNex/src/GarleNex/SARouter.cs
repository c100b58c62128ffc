using System;
using System.Collections.Generic;
using TorteMex.SUS.Interfaces.SA;

namespace GarleNex
{
    /// <summary>
    /// Manages the flow of SA report information from device to device
    /// Sources have 0 or more destination devices that SA data is routed to/for 
    /// one consumer (or 1 source) may support multiple SA protocols 
    /// 
    /// This was designed to work around synchronization problems created when multiple
    /// protocols write to the same situation awareness object.
    /// the reports are queued by their protocol and then passed (per destination)
    /// to the destination object
    /// </summary>
    public class SARouter
    {
        #region Member Variables
        protected Dictionary<string, IRawSADataConsumer> m_dictConsumers;
        protected Dictionary<string, IRawSADataSource> m_dictSources;
        #endregion

        #region Constructors
        public SARouter()
        {
            m_dictConsumers = new Dictionary<string, IRawSADataConsumer>();
            m_dictSources = new Dictionary<string, IRawSADataSource>();
        }
        #endregion

        #region Class Constants
        protected const string FILE_PREFIX = "file:///";
        protected const string BINARY_FILE_SUFFIX = ".bin";
        #endregion

        #region Accessors / Modifiers
        private string m_lastError = string.Empty;
        public string LastError
        {
            get { return m_lastError; }
        }
        #endregion

        /// <summary>
        /// Refreshes the router paths based on the routes contained in the 
        /// RouterManager
        /// This operation closes and re-opens drivers. This may 
        /// result in errors. Ex: COM port cannot be opened (due to not being closed in time)
        /// if this happens, data would not come through until GUI is restarted
        /// If new routers are defined, the routers should be initialized at this time
        /// </summary>
        /// <returns>boolean indicating success / failure</returns>
        public bool Refresh(ISPRSARadio radio)
        {            
            //Uninitialize and clear routers
            Uninitialize();
            // Uninitialize leaves both dictionaries null, so they are rebuilt before any route is
            // added.
            m_dictConsumers = new Dictionary<string, IRawSADataConsumer>();
            m_dictSources = new Dictionary<string, IRawSADataSource>();

            // m_lastError keeps only the most recent failure. Every remaining route is still
            // built, and any failure shows up only in the return value.
            Boolean rval = true;

            //Get initialized from RouterManager
            RouterManager rm = new RouterManager();
            ThirdPartyPrefsManager tpm = new ThirdPartyPrefsManager();
            int numSources = rm.GetSources().Length;
            
            foreach (RouterConfigItem source in rm.GetSources())
            {
                //Lookup if source already exists.  create a new SA protocol for that device
                IRawSADataSource srcDevice;
                IRawSADataConsumer consumerDevice;
                object cfg;
                // Sources are keyed by Name. A repeated name reuses the existing instance and only
                // gains more destinations.
                if (!m_dictSources.ContainsKey(source.Name))
                {
                    switch (source.Ident)
                    {
                        case "SPR":
                            srcDevice = new SPRSADataProtocol();
                            if (!srcDevice.Initialize(radio))
                            {
                                m_lastError = srcDevice.LastError;
                                rval = false;
                            }
                            break;
                        case "SOLBENIA":
                            srcDevice = new SOLBENIADataProtocol();
                            if (!srcDevice.Initialize(source))
                            {
                                m_lastError = srcDevice.LastError;
                                rval = false;
                            }
                            break;

                        case "FII":
                            srcDevice = new FalconIISADataProtocol();
                            if (!srcDevice.Initialize(source))
                            {
                                m_lastError = srcDevice.LastError;
                                rval = false;
                            }
                            break;

                        case "COT":
                            srcDevice = new CoTDataProtocol();
                            if (!srcDevice.Initialize(source))
                            {
                                m_lastError = srcDevice.LastError;
                                rval = false;
                            }
                            break;

                        // Unknown source identifiers fall back to the SPR protocol bound to the
                        // radio.
                        default:
                            srcDevice = new SPRSADataProtocol();
                            if (!srcDevice.Initialize(radio))
                            {
                                m_lastError = srcDevice.LastError;
                                rval = false;
                            }                            
                            break;
                    }
                    m_dictSources.Add(source.Name, srcDevice);
                }
                else
                {
                    srcDevice = m_dictSources[source.Name];
                }

                foreach (RouterConfigItem dest in rm.GetDestinations(source.Name))
                {
                    cfg = dest;
                    //Create a new protocol if it's never been created before
                    if (!m_dictConsumers.ContainsKey(dest.Name))
                    {
                        // SPR consumers are configured with the radio. Every other type gets its
                        // own RouterConfigItem.
                        switch (dest.Ident)
                        {
                            case "SPR":
                                consumerDevice = new SPRSADataProtocol();
                                cfg = radio;                                
                                break;
                            case "SOLBENIA":
                                consumerDevice = new SOLBENIADataProtocol();
                                cfg = dest;
                                break;
                            case "FII":
                                consumerDevice = new FalconIISADataProtocol();
                                cfg = dest;
                                break;
                            case "COT":
                                consumerDevice = new CoTDataProtocol();
                                cfg = dest;
                                break;
                            // Unknown destination identifiers fall back to the SOLBENIA protocol.
                            default:
                                consumerDevice = new SOLBENIADataProtocol();
                                cfg = dest;
                                break;
                        }
                        m_dictConsumers.Add(dest.Name, consumerDevice);
                    }
                    else
                    {
                        // A consumer named by several routes is one shared instance, and it
                        // receives Initialize once per route.
                        consumerDevice = m_dictConsumers[dest.Name];
                    }

                    //Record a failed initialization; the handler is added either way
                    if (!consumerDevice.Initialize(cfg))
                    {
                        m_lastError = consumerDevice.LastError;
                        rval = false;
                    }
                    // Each route adds one handler. A source with three destinations raises Update
                    // to three consumers, and a destination listed twice under the same source
                    // receives each report twice.
                    srcDevice.Update += new UpdateDelegate(consumerDevice.UpdateHandler_A);
                }
            }

            return rval;
        }


        /// <summary>
        /// Sources are stopped before consumers. Both dictionaries are left null, and only Refresh
        /// recreates them.
        /// </summary>
        public void Uninitialize()
        {
            if (m_dictSources == null || m_dictConsumers == null)
            {
                return;
            }
            foreach (IRawSADataSource sad in m_dictSources.Values)
            {
                sad.Uninitialize();
            }
            foreach (IRawSADataConsumer cons in m_dictConsumers.Values)
            {
                cons.Uninitialize();
            }
            m_dictConsumers.Clear();
            m_dictSources.Clear();
            m_dictConsumers = null;
            m_dictSources = null;
        }
    }
}
