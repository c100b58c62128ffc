using System;
using System.Text;
using System.Drawing;
using TorteMex.Utility.Misc;
using System.Collections.Generic;
using System.Threading;
using Jalvelin.Utility.Config;
using TorteMex.Utility.Interop;
using System.Windows.Forms;
using TorteMex.Utility.Threading;

namespace GarleNex
{
    /// <summary>
    /// A single instance in charge of managing the lifetime of location data and allowing
    /// read/write access to that data. Situation should call back to any registered views
    /// when new data is available.
    /// </summary>
    public class Situation : ISituation
    {
        #region Member Variables
        private ISAView m_CurrentView;
        protected AsyncCaller m_ASCaller;       //Situation awareness caller
        

        /// <summary>
        /// Collection of units displayed on the map. 
        /// </summary>
        protected Dictionary<string, LinkedList<Dot>> m_dictDots;
        /// <summary>
        /// The latitude of the self. used for draw delegate
        /// </summary>
        protected double m_dSelfLat;
        /// <summary>
        /// self longitude - used for draw delegate
        /// </summary>
        protected double m_dSelfLon;
        /// <summary>
        /// The UID that the user is interested in focusing on as the 'origin'
        /// </summary>
        protected string m_sSelfID;
        /// <summary>
        /// Receiver of incomming UDP packets
        /// </summary>
        protected UDPPipeLine m_udpPipeline;
        /// <summary>
        /// mutext to deal with sharing the m_dictDots object between threads
        /// </summary>
        protected Mutex m_dotDictionaryMutex;
        /// <summary>
        /// mutex to deal with addition of reports on UI thread and removal on worker thread (during update)
        /// </summary>
        protected Mutex m_dotReceivedMutex;
        /// <summary>
        /// Used to temporarily store reports received from the cast that need to be 
        /// added (in the constructor) to the UI (finite) for processing
        /// </summary>
        protected List<SAReport> m_lReceivedReports;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Situation"/> class.
        /// </summary>
        /// <param name="SelfID">The UID that the UI will focus on by default</param>
        public Situation(string SelfID)
        {
            ///Init Members
            m_ASCaller = new AsyncCaller("SOLBENIADataProtocol",
                          new AsyncCaller.FatalityDel(ReportFatality));

            m_dotDictionaryMutex = new Mutex();
            m_dotReceivedMutex = new Mutex();
            // Keyed by unit identifier. Each list holds that unit's track, newest report first.
            m_dictDots = new Dictionary<string, LinkedList<Dot>>();
            m_lReceivedReports = new List<SAReport>();

            //NOTE: temporary init to NaN
            m_dSelfLat = double.NaN;
            // Self latitude and longitude stay NaN until a report accepted as the origin supplies
            // a position.
            m_dSelfLon = double.NaN;
            m_sSelfID = SelfID;

            /// Init Pipeline to listen on network
            bool retVal = true;
            // Ports come from AppConfig and default to 11000 for sending and 11100 for receiving.
            m_udpPipeline = new UDPPipeLine(
                AppConfig.GetIntegerVal("SOLBENIA_SEND_PORT", 11000),
                AppConfig.GetIntegerVal("SOLBENIA_RECEIVE_PORT", 11100),
                new UDPPipeLine.PacketReceivedCallBack(ReceivedSAReport), ref retVal);

            // A failed pipeline still leaves a constructed Situation; only a message box reports
            // it.
            if (!retVal)
            {
                //Report an error
                MessageBox.Show(SOLBENIAPlugIn.RM.GetString("UnableToInitSOLBENIADisplay"));
            }
            // This stays empty until the first accepted report becomes the origin in
            // UpdateComplete.
            m_sTemporarySelfID = string.Empty;
        }
        #endregion
        #region Support Methods
        private void ReceivedSAReport(List<SAReport> sa)
        {
            // This runs on the pipeline's callback. Reports are only queued here, and the whole
            // batch is then processed by one UpdateComplete through m_ASCaller.
            foreach (SAReport session in sa)
            {
                Update(session);
            }
            UpdateComplete_A();
        }

        private void ComputeAllDistances(double lat, double lon)
        {
            m_dotDictionaryMutex.WaitOne();

            foreach (LinkedList<Dot> dots in m_dictDots.Values)
            {
                foreach (Dot dot in dots)
                {
                    // The configured self sits at the origin and is skipped. A GeoMathException
                    // leaves that dot with its previous coordinates.
                    if (!dot.UniqueID.Equals(m_sSelfID, StringComparison.Ordinal))
                    {
                        try
                        {
                            dot.CartesianCoords = GeoMath.GetCartesianCoords(lat, lon,
                                dot.Latitude, dot.Longitude);
                        }
                        catch (GeoMathException exception)
                        {
                            SOLBENIAPlugIn.Log.AppendLineToLog(string.Format("Math exception in ComputeAllDistances, {0}, {1}",
                                dot.UniqueID, exception.Message));
                        }
                    }
                }
            }
            m_dotDictionaryMutex.ReleaseMutex();
        }

        #endregion

        #region ISituation Members

        #region Accessor / Modifier Members
        public Dictionary<string, LinkedList<Dot>> DOTS
        {
            // This is the live dictionary. Readers must hold DOTSMutex while enumerating, because
            // UpdateComplete changes it on another thread.
            get { return m_dictDots; }
        }

        public System.Threading.Mutex DOTSMutex
        {
            get { return m_dotDictionaryMutex; }
        }

        public string SelfID
        {
            // This returns the unit currently used as origin, which may differ from the configured
            // self ID.
            get { return m_sTemporarySelfID; }
        }

        /// <summary>
        /// Gets a value indicating whether [self report received].
        /// default address is not proper when the radio has not connected yet 
        /// (or does not provide self location)
        /// </summary>
        /// <value>
        /// <c>true</c> if [self report received]; otherwise, <c>false</c>.
        /// </value>
        public bool SelfReportReceived
        {
            // True only when the origin is the configured self rather than another unit.
            get { return m_sSelfID.Equals(m_sTemporarySelfID, StringComparison.Ordinal); }
        }

        public ISAView View
        {
            set { m_CurrentView = value; }
        }
        private string m_sTemporarySelfID;
        public string TemporarySelfID
        {
            get { return m_sTemporarySelfID;}
            set { m_sTemporarySelfID = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Adds given unit to collection of positional reports.
        /// </summary>
        /// <param name="situationElement">The situation element.</param>
        public void Update(SAReport situationElement)
        {
                m_dotReceivedMutex.WaitOne();
                // Reports are only queued here, and nothing reaches DOTS until UpdateComplete.
                m_lReceivedReports.Add(situationElement);
                m_dotReceivedMutex.ReleaseMutex();
        }
        
        /// <summary>
        /// Remove all units.
        /// </summary>
        public void Clear()
        {
            // The two locks are taken one after the other and never nested, so Clear cannot
            // deadlock against UpdateComplete.
            m_dotReceivedMutex.WaitOne();
            m_lReceivedReports.Clear();
            m_dotReceivedMutex.ReleaseMutex();

            m_dotDictionaryMutex.WaitOne();
            m_dictDots.Clear();
            m_dotDictionaryMutex.ReleaseMutex();

            // m_CurrentView must be set before Clear is called.
            m_CurrentView.Draw();
        }
        
        public void CreateWaypoint()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Shutdown()
        {
            // The pipeline stops first so no new batch queues reports while the collections are
            // being cleared.
            m_udpPipeline.ShutDown();
            m_dictDots.Clear();
            m_lReceivedReports.Clear();
            m_ASCaller.Close();
        }

        /// <summary>
        /// Notifies the subscriber that all new information has been sent through.
        /// At this point it is safe to redistribute DOTS because no more information
        /// will happen during this (synchronous)  operation
        /// PRECONDITION: Latest Self Lat/lon is in DOT with m_sSelfID - if latest self
        ///               information is desired
        /// </summary>
        public void UpdateComplete_A()
        {
            AsyncCaller.AsyncDel asyncDel = new AsyncCaller.AsyncDel(UpdateComplete);
            m_ASCaller.AddInvocation(asyncDel, new AsyncInput());

        }
        /// <summary>
        /// Used by pipeline. all this object does it deal with the pipelines native types
        /// </summary>
        private void UpdateComplete()
        {
            // The lock order is the dictionary first, then the received reports. Any code holding
            // both must take them in this order.
            m_dotDictionaryMutex.WaitOne();
            m_dotReceivedMutex.WaitOne();
            foreach (SAReport session in m_lReceivedReports)
                {
                    //Handle old packets
                    if (session.NmeaRmc.Timestamp != DateTime.MinValue && session.NmeaRmc.Active)
                    {
                        // Only reports with a set timestamp and an active fix become dots. The
                        // rest are dropped, apart from the self case below.
                        Dot d = new Dot(session);
                        d.ReceivedTime = System.DateTime.Now;

                        // A report becomes the origin when it matches either self ID, or when
                        // neither ID has a dot yet. Example: with no self present, the first valid
                        // report in a batch becomes the temporary self, and later reports are
                        // placed relative to it.
                        if (d.UniqueID.Equals(m_sSelfID, StringComparison.Ordinal) ||
                            d.UniqueID.Equals(m_sTemporarySelfID, StringComparison.Ordinal) ||
                            (!m_dictDots.ContainsKey(m_sSelfID) && !m_dictDots.ContainsKey(m_sTemporarySelfID)))
                        {
                            m_dSelfLat = d.Latitude;
                            m_dSelfLon = d.Longitude;
                            // The origin sits at (0, 0). Other dots are placed relative to
                            // m_dSelfLat and m_dSelfLon.
                            d.CartesianCoords = new Point(0, 0);
                            m_sTemporarySelfID = session.UnitIdentifier;
                        }
                        if (m_dictDots.ContainsKey(session.UnitIdentifier))
                        {
                            ////Enqueue - stale out later
                            m_dictDots[session.UnitIdentifier].AddFirst(d);
                            // The track is trimmed to TrackLength (default 10), so an 11th report
                            // drops the oldest. The setting is read again for every report.
                            if (m_dictDots[session.UnitIdentifier].Count > AppConfig.GetIntegerVal("TrackLength", 10))
                            {
                                m_dictDots[session.UnitIdentifier].RemoveLast();
                            }
                        }
                        else
                        {
                            //New
                            m_dictDots.Add(session.UnitIdentifier, new LinkedList<Dot>());
                            m_dictDots[session.UnitIdentifier].AddFirst(d);
                        }
                    }
                    else if (session.UnitIdentifier.Equals(m_sSelfID, StringComparison.Ordinal) &&
                        m_dictDots.ContainsKey(session.UnitIdentifier))
                    {
                        // A dateless or inactive report for the configured self marks its newest
                        // dot inactive, so the temporary self's flag is used below.
                        m_dictDots[m_sSelfID].First.Value.Active = false;
                    }
                }
                //Clear out the cache of retrieved dots
                m_lReceivedReports.Clear();
                // This lock is released before the geometry so new reports can queue while
                // positions are computed.
                m_dotReceivedMutex.ReleaseMutex();

                bool remote = false;
                //Compute only according to DOTS that we have recieved since we
                //are fully synchronized
                if (m_dictDots.ContainsKey(m_sSelfID) || m_dictDots.ContainsKey(m_sTemporarySelfID))
                {
                    remote = false;
                    //Compute Remotes from self - compute self here
                    if (m_dictDots.ContainsKey(m_sSelfID) // this is SelfID - radio is giving own location
                        && m_dictDots[m_sSelfID].First.Value.Active) //This is true while self is active - else 
                                                                     //the actual "Self" is the temporary self 
                    {
                        //only self changed in recieved dots
                        remote = (bool)m_dictDots[m_sSelfID].First.Value.Dirty;
                    }
                    else if (m_dictDots.ContainsKey(m_sTemporarySelfID))
                    {
                        // the radio does not have own location so the temporary self is used
                        // instead of the m_sSelfID, which is not present in the DOTS
                        remote = (bool)m_dictDots[m_sTemporarySelfID].First.Value.Dirty;
                    }

                    if (remote)
                    {
                        // A dirty origin means the origin moved, so every stored dot, including
                        // older track points, is placed again.
                        foreach (LinkedList<Dot> dots in m_dictDots.Values)
                        {
                            foreach (Dot dot in dots)
                            {
                                if (!dot.UniqueID.Equals(m_sSelfID, StringComparison.Ordinal))
                                {
                                    try
                                    {
                                        dot.CartesianCoords = GeoMath.GetCartesianCoords(m_dSelfLat, m_dSelfLon,
                                            dot.Latitude, dot.Longitude);
                                    }
                                    catch (GeoMathException exception)
                                    {
                                        SOLBENIAPlugIn.Log.AppendLineToLog(string.Format("Math exception in ComputeAllDistances, {0}, {1}",
                                            dot.UniqueID, exception.Message));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The origin is unchanged, so only units whose newest dot is dirty are
                        // placed again, and only that newest dot.
                        foreach (LinkedList<Dot> dots in m_dictDots.Values)
                        {
                            if (dots.First.Value.Dirty || remote)
                            {
                                //draw any dots that have been 'marked' as changed
                                //NOTE: self will have a Cartesian (0,0) - but should not cause any issues
                                //drawing. In terms of updating, this should be ok because remotes from self has been
                                //covered by the previous if
                                if (!dots.First.Value.UniqueID.Equals(m_sSelfID, StringComparison.Ordinal))
                                {
                                    try
                                    {
                                        dots.First.Value.CartesianCoords = GeoMath.GetCartesianCoords(m_dSelfLat,
                                            m_dSelfLon, dots.First.Value.Latitude, dots.First.Value.Longitude);
                                    }
                                    catch (GeoMathException exception)
                                    {
                                        SOLBENIAPlugIn.Log.AppendLineToLog(string.Format("Math exception in ComputeAllDistances, {0}, {1}",
                                            dots.First.Value.UniqueID, exception.Message));
                                    }
                                    dots.First.Value.Dirty = false;
                                }
                                else if (remote)
                                {
                                    dots.First.Value.Dirty = false;
                                }
                            }
                        }
                    }
                }
            // The lock is released before Draw, which waits on the UI thread through Invoke.
            // Holding it there would block UI code that takes DOTSMutex.
            m_dotDictionaryMutex.ReleaseMutex();
            //allow UI to update
            if (m_CurrentView != null)
            {
                m_CurrentView.Draw();
            }
        }

        private void UpdateComplete(AsyncInput ai)
        {
            UpdateComplete();
        }
        #endregion

        #endregion

        /// <summary>
        /// This provides a convenient way to get "Real Time" information from the 
        /// coalition - the map will not be sheared to a location which is off the screen
        /// </summary>
        public void DeActivateSelfAddr()
        {
            // This marks the configured self's newest dot inactive. m_CurrentView must be set
            // before calling.
            m_dotDictionaryMutex.WaitOne();
            if (m_dictDots.ContainsKey(m_sSelfID))
            {
                m_dictDots[m_sSelfID].First.Value.Active = false;
            }
            m_dotDictionaryMutex.ReleaseMutex();
            m_CurrentView.Draw();
        }

        public void ResetSituation(string SelfID)
        {
            // The origin and both self IDs are reset before the collections are emptied, so the
            // next accepted report chooses a new origin.
            m_dSelfLat = double.NaN;
            m_dSelfLon = double.NaN;
            m_sSelfID = SelfID;
            m_sTemporarySelfID = string.Empty;

            m_dotDictionaryMutex.WaitOne();
            m_dictDots.Clear();
            m_dotDictionaryMutex.ReleaseMutex();

            m_dotReceivedMutex.WaitOne();
            m_lReceivedReports.Clear();
            m_dotReceivedMutex.ReleaseMutex();
        }

        public void ReportFatality(string msg, string stack)
        {
            SOLBENIAPlugIn.ReportFatality(msg, stack);
        }
    }
}
