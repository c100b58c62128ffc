/*
 * Collects situation reports that arrive from a UDP pipeline, keeps a short track of dots for each
 * unit, and places every dot relative to a chosen origin unit. Incoming batches go into a shared
 * buffer on the receive thread, and then one invocation is queued on the AsyncCaller.
 * UpdateComplete later drains that buffer into the track dictionary, picks or refreshes the
 * origin, recomputes Cartesian offsets and redraws the view. Two mutexes guard the buffer and the
 * dictionary. The dictionary and its mutex are also exposed, so outside readers can lock the same
 * object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Jalvelin.Utility.Config;
using TorteMex.Utility.Log;
using TorteMex.Utility.Threading;

namespace GarleNex
{
	public class Situation : ISituation
	{
		#region Private Members
		/// <summary>
		/// Runs UpdateComplete on its own worker, away from the socket receive thread; fatal errors
		/// there are routed to ReportFatality.
		/// </summary>
		protected AsyncCaller					m_ASCaller;
		// The current view to draw dots on
		private				ISAView				m_CurrentView;
		// A place too keep the SAReports in
		protected			Dictionary<string, LinkedList<Dot>>	m_dictDots;
		// Objects used for synchronization
		protected			Mutex				m_dotDictionaryMutex;
		/// <summary>
		/// When both are held, UpdateComplete takes the dictionary mutex first and this one second;
		/// any new code that nests them should keep that order.
		/// </summary>
		protected			Mutex				m_dotReceivedMutex;
		
		/// <summary>
		/// Both stay NaN until a valid dot is chosen as origin, and ResetSituation sets them back
		/// to NaN.
		/// </summary>
		protected			double				m_dSelfLat;
		protected			double				m_dSelfLon;
		protected			List<SAReport>		m_lReceivedReports;
		protected			string				m_sSelfID;
		/// <summary>
		/// Unit identifier of the dot currently used as origin; empty until one is chosen and equal
		/// to m_sSelfID once the configured self unit has reported.
		/// </summary>
		private				string				m_sTemporarySelfID;
		protected			UDPPipeLine			m_udpPipeline;        
		#endregion Private Members 
		
		#region Public Constructors
		public Situation(string SelfID)
		{
			m_ASCaller			= new AsyncCaller("SOLBENIADataProtocol", new AsyncCaller.FatalityDel(ReportFatality));
			
			// Sync primitives
			m_dotDictionaryMutex	= new Mutex();
			m_dotReceivedMutex		= new Mutex();
			
			m_dictDots				= new Dictionary<string, LinkedList<Dot>>();
			m_lReceivedReports		= new List<SAReport>();
			m_dSelfLat				= double.NaN;
			m_dSelfLon				= double.NaN;
			m_sSelfID				= SelfID;
			bool sockSet			= true;
			
			// Ports come from configuration with defaults 11000 and 11100; the pipeline clears
			// sockSet through the ref argument when it cannot set up its socket.
			m_udpPipeline = new UDPPipeLine(AppConfig.GetIntegerVal("SOLBENIA_SEND_PORT", 11000),
											AppConfig.GetIntegerVal("SOLBENIA_RECEIVE_PORT", 11100), 
											new UDPPipeLine.PacketReceivedCallBack(ReceivedSAReport), ref sockSet);
			if (!sockSet)
				MessageBox.Show(SOLBENIAPlugIn.RM.GetString("UnableToInitSOLBENIADisplay"));
			
			m_sTemporarySelfID = String.Empty;
		}
		#endregion Public Constructors 
		
		#region Private Methods 
		/// <summary>
		/// Buffers the whole batch first and then queues a single asynchronous update, so the
		/// dictionary work for the batch happens off this thread.
		/// </summary>
		private void ReceivedSAReport(List<SAReport> sa)
		{
			foreach (SAReport SA in sa)
			{
				Update(SA);
			}
			UpdateComplete_A();
		}
		private void ComputeAllDistances(double lat, double lon)
		{
			m_dotDictionaryMutex.WaitOne();
			foreach (LinkedList<Dot> Dots in m_dictDots.Values)
			{
				foreach (Dot d in Dots)
				{
					if (!d.UniqueID.Equals(m_sSelfID, StringComparison.Ordinal))
					{
						try
						{
							d.CartesianCoords = GeoMath.GetCartesianCoords(lat, lon, d.Latitude, d.Longitude);
						}
						catch (GeoMathException GME)
						{
							SOLBENIAPlugIn.Log.AppendLineToLog(String.Format("Math exception in ComputeAllDistances, {0}, {1}",d.UniqueID,GME.Message));
						}
					}
				}
			}
			m_dotDictionaryMutex.ReleaseMutex();
		}
		#endregion Private Methods 
		#region Public Methods 
		/// <summary>
		/// Only appends to the buffer; nothing reaches the dots until UpdateComplete drains it.
		/// </summary>
		public void Update(SAReport situationElement)
		{
			m_dotReceivedMutex.WaitOne();
			m_lReceivedReports.Add(situationElement);
			m_dotReceivedMutex.ReleaseMutex();
		}
		public void Clear()
		{
			m_dotReceivedMutex.WaitOne();
			m_lReceivedReports.Clear();
			m_dotReceivedMutex.ReleaseMutex();
			
			m_dotDictionaryMutex.WaitOne();
			m_dictDots.Clear();
			m_dotDictionaryMutex.ReleaseMutex();
			m_CurrentView.Draw();
		}
		public void CreateWaypoint()
		{
			throw new Exception("The method or operation is not implemented.");
		}
		public void Shutdown()
		{
			m_udpPipeline.ShutDown();
			m_dictDots.Clear();
			m_lReceivedReports.Clear();
			m_ASCaller.Close();
		}
		public void UpdateComplete_A()
		{
			// Pass Dots into the 'AsyncCaller' and release the calling
			// thread (the socket recieve thread) back to work.
			AsyncCaller.AsyncDel d = new AsyncCaller.AsyncDel(UpdateComplete);
			m_ASCaller.AddInvocation(d, new AsyncInput());
		}
		#endregion Public Methods 
		
		
		
		#region Private Methods 
		void UpdateComplete()
		{
			// The dictionary lock is held for the whole update, but the buffer lock is released
			// after draining, so the receive thread can buffer new reports during the slower
			// coordinate work.
			m_dotDictionaryMutex.WaitOne();
			m_dotReceivedMutex.WaitOne();
			
			foreach (SAReport sa in m_lReceivedReports)
			{
				// We need a valid nmea timestamp for a valid dot
				if (sa.NmeaRmc.Timestamp != DateTime.MinValue && sa.NmeaRmc.Active == true )
				{
					Dot d = new Dot(sa);
					// Set the received time stamp
					d.ReceivedTime = DateTime.Now;
					// Update Self X/Y origin
					if (d.UniqueID.Equals(m_sSelfID, StringComparison.Ordinal) ||
						d.UniqueID.Equals(m_sTemporarySelfID, StringComparison.Ordinal) ||
						(!m_dictDots.ContainsKey(m_sSelfID) && !m_dictDots.ContainsKey(m_sTemporarySelfID)))
					{
						// The first valid report becomes the origin if neither the self nor the
						// temporary id has a track yet; for example, a first report from unit "B"
						// sets the origin to B's position and sets m_sTemporarySelfID to "B".
						m_dSelfLat	= d.Latitude;
						m_dSelfLon	= d.Longitude;
						d.CartesianCoords = new Point(0,0);
						m_sTemporarySelfID = sa.UnitIdentifier;
					}
					if (m_dictDots.ContainsKey(sa.UnitIdentifier) == true)
					{
						m_dictDots[sa.UnitIdentifier].AddFirst(d);
						// The newest dot is kept at the head; with TrackLength 10, an eleventh dot
						// makes Count 11, so the oldest tail dot is dropped.
						if (m_dictDots[sa.UnitIdentifier].Count > AppConfig.GetIntegerVal("TrackLength", 10))
						{
							m_dictDots[sa.UnitIdentifier].RemoveLast();
						}
					}
					else
					{
						// Each list is created together with its first dot, so every track is
						// non-empty and First is never null below.
						m_dictDots.Add(sa.UnitIdentifier, new LinkedList<Dot>());
						m_dictDots[sa.UnitIdentifier].AddFirst(d);
					}
				}
				else
				{
					// This will set the self report to inactive is we receive a report
					// with no or an invalid timestamp
					if (sa.UnitIdentifier.Equals(m_sSelfID, StringComparison.Ordinal) && m_dictDots.ContainsKey(sa.UnitIdentifier))
						m_dictDots[m_sSelfID].First.Value.Active = false;
				}
			}
			m_lReceivedReports.Clear();

			m_dotReceivedMutex.ReleaseMutex();
			
			// Offsets are only recomputed once an origin track exists.
			if (m_dictDots.ContainsKey(m_sSelfID) || m_dictDots.ContainsKey(m_sTemporarySelfID))
			{
				Boolean bDirty = false;
				// The self track is used while its newest dot is active; otherwise the dirty flag
				// is read from the temporary origin's newest dot.
				if (m_dictDots.ContainsKey(m_sSelfID) && m_dictDots[m_sSelfID].First.Value.Active == true)
					bDirty = m_dictDots[m_sSelfID].First.Value.Dirty;
				else if (m_dictDots.ContainsKey(m_sTemporarySelfID))
					bDirty = m_dictDots[m_sTemporarySelfID].First.Value.Dirty;
				
				// A dirty origin means the reference point moved, so every stored dot, including
				// older track entries, is re-projected.
				if (bDirty == true)
				{
					// Re-compute the X/Y coordinates of all the dots in the vector
					// with respect to the origin...this can take a while
					foreach (LinkedList<Dot> Dots in m_dictDots.Values)
					{
						foreach (Dot d in Dots)
						{
							if (!d.UniqueID.Equals(m_sSelfID, StringComparison.Ordinal))
							{
								try
								{
									d.CartesianCoords = GeoMath.GetCartesianCoords(m_dSelfLat, m_dSelfLon, d.Latitude, d.Longitude);
								}
								catch (GeoMathException GME)
								{
									SOLBENIAPlugIn.Log.AppendLineToLog(String.Format("Math exception in ComputeAllDistances, {0}, {1}",d.UniqueID,GME.Message));
								}
							}
						}
					}
				}
				else
				{
					// Update the distance for the just received dot
					foreach (LinkedList<Dot> Dots in m_dictDots.Values)
					{
						// Without origin movement, only each track's newest dot is projected, and
						// only if it is marked dirty.
						if (Dots.First.Value.Dirty == true || bDirty == true)
						{
							if (Dots.First.Value.UniqueID.Equals(m_sSelfID, StringComparison.Ordinal) == false)
							{
								try
								{
									Dots.First.Value.CartesianCoords = GeoMath.GetCartesianCoords(m_dSelfLat, m_dSelfLon, Dots.First.Value.Latitude, Dots.First.Value.Longitude);
									// The flag is cleared only after a successful projection, so a
									// dot that fails is tried again on the next update.
									Dots.First.Value.Dirty = false;
								}
								catch (GeoMathException GME)
								{
									SOLBENIAPlugIn.Log.AppendLineToLog(String.Format("Math exception in ComputeAllDistances, {0}, {1}",Dots.First.Value.UniqueID,GME.Message));
								}
							}
							else if (bDirty == true)
							{
								Dots.First.Value.Dirty = false;
							}
						}
					}
				}
			}

			m_dotDictionaryMutex.ReleaseMutex();
			// The view is set after construction through the View property, so it may still be
			// null here.
			if (m_CurrentView != null)
				m_CurrentView.Draw();
		}
		/// <summary>
		/// Matches the AsyncDel signature so the parameterless update can be queued; the input
		/// object is not used.
		/// </summary>
		void UpdateComplete(AsyncInput ai)
		{
			UpdateComplete();
		}
		#endregion Private Methods 
		#region Public Properties 
		public string TemporarySelfID
		{
			get
			{
				return m_sTemporarySelfID;
			}
			set
			{
				m_sTemporarySelfID = value;
			}
		}
		/// <summary>
		/// Returns the live dictionary, not a copy; readers should hold DOTSMutex while iterating.
		/// </summary>
		public Dictionary<string, LinkedList<Dot>> DOTS
		{
			get
			{
				return m_dictDots;
			}
		}
		public Mutex DOTSMutex
		{
			get
			{
				return m_dotDictionaryMutex;
			}
		}
		public string SelfID
		{
			get
			{
				return m_sTemporarySelfID;
			}
		}
		/// <summary>
		/// True only once the configured self unit's own report has become the origin.
		/// </summary>
		public bool SelfReportReceived
		{
			get
			{
				return m_sSelfID.Equals(m_sTemporarySelfID, StringComparison.Ordinal);
			}
		}
		public ISAView View
		{
			set { m_CurrentView = value; }
		}
		#endregion Public Properties 
		
		/// <summary>
		/// Marking the newest self dot inactive makes the next update read the origin's dirty state
		/// from the temporary id instead.
		/// </summary>
		public void DeActivateSelfAddr()
		{
			m_dotDictionaryMutex.WaitOne();
			if (m_dictDots.ContainsKey(m_sSelfID) == true)
				m_dictDots[m_sSelfID].First.Value.Active = false;
			m_dotDictionaryMutex.ReleaseMutex();
			m_CurrentView.Draw();
		}
		/// <summary>
		/// Clears the origin and all tracks, so the next valid report, from any unit, becomes the
		/// new origin.
		/// </summary>
		public void ResetSituation(string SelfID)
		{
			m_dSelfLat = double.NaN;
			m_dSelfLon = double.NaN;
			m_sSelfID = SelfID;
			m_sTemporarySelfID = String.Empty;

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
