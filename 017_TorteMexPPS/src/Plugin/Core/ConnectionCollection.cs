using System;
using System.Collections.Generic;
using System.Linq;
using TorteMex.PPS.Core.Contracts;
using System.Runtime.Serialization;
using TorteMex.PPS.CPA.Contracts;
using System.Diagnostics;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Collection of connection objects
    /// </summary>
    [Serializable]
    public class ConnectionCollection : IConnectionCollection, ISerializable, IDeserializationCallback, ICommunicationPlanData2, ICommunicationPlanData
    {
        #region Public Methods



        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectionCollection()
        {
            Initialize();
        }
        #endregion Public Methods

        private void Initialize()
        {
            m_List = new List<IConnection>();
        }

        /// <summary>
        /// Fire modified event
        /// </summary>
        public void FireModifiedEvent()
        {
            if (ModifiedEvent != null)
            {
                ModifiedEvent(this, new EventArgs());
            }
        }

        const string TYPE_NAME = "ConnectionCollection";
        const string SERIALIZATION_IDENTIFIER = "ConnectionCollectionSerializationVersion";
        const int SERIALIZATION_VERSION = 2;
        const string SERIALIZATION_LIST = "ConnectionList";
        private int m_serializationVersion = -1;

        /// <summary>
        /// Version 2 data is read as a list of plain objects and only filtered into connections in
        /// OnDeserialization, after the object graph is complete.
        /// </summary>
        public ConnectionCollection(SerializationInfo info, StreamingContext context)
        {
            // Data with no version entry leaves the version at -1, and the collection then starts
            // empty instead of failing to load.
            try
            { m_serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER); }
            catch (SerializationException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            if (m_serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_tempList = (List<object>)info.GetValue(SERIALIZATION_LIST, typeof(List<object>));
            }
            else if (m_serializationVersion == 1)
            {
                // Version 1 stored a typed list, so it is read directly with no later filtering.
                m_List = (List<IConnection>)info.GetValue(SERIALIZATION_LIST, typeof(List<IConnection>));
            }
            else if (m_serializationVersion == -1)
            {
                this.Initialize();
            }
            else
            {
                // Any other version number is refused, so data from an unknown version fails to
                // load rather than being read wrongly.
                throw new UnsupportedObjectVersionException(this.GetType(), m_serializationVersion); 
            }
        }

        public IPlatformServiceResolver PlatformServices { get; set; }

        public virtual void InitializeData()
        {
        }

        #region IDeserializationCallback Members

        /// <summary>
        /// Helper method to handle deserialization of a collection of connections using ISerializable
        /// </summary>
        /// <param name="sender"></param>
        public void OnDeserialization(object sender)
        {
            // This list is still null here when version 2 data was read, because only the
            // temporary list was filled.
            if (m_List == null)
            {
                m_List = new List<IConnection>();
            }
            if (m_tempList != null)
            {
                foreach (object line in m_tempList)
                {
                    IConnection test = line as IConnection;
                    // Entries that did not come back as connections are dropped silently.
                    if (test != null)
                    {
                        m_List.Add(test);
                    }
                }
                m_tempList = null;
            }
            
            // The loop runs over a copy, so connections can be removed from the live list while
            // iterating.
            foreach (IConnection conn in m_List.ToArray())
            {
                // A connection is removed if it, or either of its endpoints, could not be loaded
                // because its plugin is missing.
                if (conn is IMissingPlugin || conn.StartObject is IMissingPlugin || conn.EndObject is IMissingPlugin)
                {
                    m_List.Remove(conn);
                }
            }
        }
        private List<object> m_tempList;
        /// <summary>
        /// This must run only after PlatformServices is set, because the deletion check reads the
        /// plan's networks and stations through it.
        /// </summary>
        public virtual void OnDeserializationComplete()
        {
            foreach (IConnection conn in m_List.ToArray())
            {
                if (this.IsPlanElementDeleted(conn.StartObject) || this.IsPlanElementDeleted(conn.EndObject))
                {
                    m_List.Remove(conn);
                }
            }
        }

        /// <summary>
        /// Only networks and stations are checked, so an endpoint of any other type is never
        /// treated as deleted.
        /// </summary>
        protected virtual bool IsPlanElementDeleted(object o)
        {
            bool deleted = false;
            INetwork startNet = o as INetwork;
            IStation startSta = o as IStation;
            if (startNet != null) 
            {
                if (!this.PlatformServices.DataManager.PlanNetworks.Contains(startNet))
                {
                    deleted = true;
                }
            }
            if (!deleted && startSta != null)
            {
                if (!this.PlatformServices.DataManager.PlanStations.Contains(startSta))
                {
                    deleted = true;
                }
            }
            return deleted;
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Serialize the object for persistence
        /// </summary>
        /// <param name="info">A collection of name-value pairs</param>
        /// <param name="context">The context in which the object should be serialized</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Initialize(this, info);

            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            // Saving as a plain object list matches the version 2 read path in the deserialization
            // constructor.
            List<object> serializeList = new List<object>();
            foreach (IConnection conn in m_List)
            {
                    serializeList.Add(conn);
            }
            info.AddValue(SERIALIZATION_LIST, serializeList);
        }

        #endregion

        #region IConnectionCollection Members
        /// <summary>
        /// Add a new connection to the list
        /// </summary>
        /// <param name="conn">Connection to add</param>
        public void Add(IConnection conn)
        {
            m_List.Add(conn);
            FireModifiedEvent();
        }

        /// <summary>
        /// Remove a connection from the list
        /// </summary>
        /// <param name="conn">Connection to remove</param>
        public void Remove(IConnection conn)
        {
            // The modified event is raised only when a connection was actually removed.
            if (m_List.Remove(conn))
            {
                FireModifiedEvent();
            }
        }

        /// <summary>
        /// Number of connection is the list
        /// </summary>
        public int Count
        {
            get { return m_List.Count; }
        }

        /// <summary>
        /// the list of connections
        /// </summary>
        public List<IConnection> List
        {
            // This returns a copy, so callers can change or enumerate it, even while removing
            // items from the collection, without touching the stored list.
            get { return new List<IConnection>(m_List); }
        }

        /// <summary>
        /// Find all connections which contain specified start and end endpoints
        /// </summary>
        /// <param name="start">Starting endpoint</param>
        /// <param name="end">Ending endpoint</param>
        /// <returns>A list of connections which contain specified endpoints</returns>
        public List<IConnection> Find(object start, object end)
        {
            // Matching uses reference equality on the endpoints and is directional, so a
            // connection stored from B to A does not match a search from A to B.
            return m_List.FindAll(
                delegate(IConnection conn)
                {
                    return conn.StartObject == start && conn.EndObject == end;
                }
            );
        }

        /// <summary>
        /// Find all connections which contain specified start and end endpoints and weight
        /// </summary>
        /// <param name="start">Starting endpoint</param>
        /// <param name="end">Ending endpoint</param>
        /// <param name="weight">Weight for the connection</param>
        /// <returns>A list of connections which contain specified endpoints and weight</returns>
        public List<IConnection> Find(object start, object end, int weight)
        {
            return m_List.FindAll(
                delegate(IConnection conn)
                {
                    return conn.StartObject == start && conn.EndObject == end && conn.Weight == weight;
                }
            );
        }

        /// <summary>
        /// List of all starting locations
        /// </summary>
        public List<object> Locations
        {
            get
            {
                // Only start objects are listed, so a node that only ever appears as an end object
                // is not included.
                IEnumerable<object> en = m_List.Select(conn => conn.StartObject).Distinct();
                return new List<object>(en);
            }
        }

        /// <summary>
        /// Data Source for the collection
        /// </summary>
        public object DataSource
        {
            get;
            set;
        }

        #endregion

        #region Private Members
        /// <summary>
        /// Raised when the collection is modified
        /// </summary>
        public event EventHandler ModifiedEvent;
        /// <summary>
        /// List of connections
        /// </summary>
        private List<IConnection> m_List;
        #endregion

        /// <summary>
        /// Raised when the state changes
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Called when state changed
        /// </summary>
        private void OnStateChanged()
        {
            if (StateChanged != null)
            {
                StateChanged(this, new EventArgs());
            }
        }
    }
}
