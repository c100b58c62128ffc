using System;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;
using System.Runtime.Serialization;
using TorteMex.PPS.Utility;
using System.Diagnostics;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// Handles the global variable needed to manage Role ID Names.
    /// </summary>
    [Serializable]
    public class RoleIDsInUseData : ICommunicationPlanData, ISerializable
    {
        #region Constructors
        
        /// <summary>
        /// One instance holds the plan's reserved role ID names. GetData creates it on first use.
        /// </summary>
        protected RoleIDsInUseData()
        {
            Initialize();    
        }
        #endregion Constructors

        #region Member Functions
        
        /// <summary>
        /// Creates the empty list of role ID names.
        /// </summary>
        private void Initialize()
        {
            m_roleIDsInUse = new List<string>();
        }
        
        /// <summary>
        /// Storing the service locator for locating the data manager
        /// </summary>
        public static IPlatformServiceResolver Services 
        { 
            set 
            {
                // Every static member fails until a resolver has been set, because GetData throws
                // while no data manager is present.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                m_dataManager = value.DataManager;
            } 
        }

        /// <summary>
        /// Gets the count of Role IDs
        /// </summary>
        public static int Count
        {
            get
            {
                RoleIDsInUseData rIIU = GetData();
                return rIIU.m_roleIDsInUse.Count;
            }
        }

        /// <summary>
        /// Determines if a Role ID Name is currently used in the plan
        /// </summary>
        /// <param name="name">The name of the role ID</param>
        /// <returns>True if the name exists. False otherwise.</returns>
        public static bool IsRoleIDNameInUse(string name)
        {         
            RoleIDsInUseData rIIU = GetData();
            return rIIU.m_roleIDsInUse.Contains(name);
        }

        /// <summary>
        /// Adds the Role ID.
        /// </summary>
        /// <param name="name">Name of the role ID.</param>
        /// <returns>True if added.  False if not.</returns>
        public static bool AddRoleID(string name)
        {
            bool added = false;
            RoleIDsInUseData rIIU = GetData();
            // Adding a name twice is a no-op. Names are compared with ordinary, case-sensitive
            // string equality.
            if (!rIIU.m_roleIDsInUse.Contains(name))
            {
                rIIU.m_roleIDsInUse.Add(name);
                added = true;
            }
            return added;
        }

        /// <summary>
        /// Removes the Role ID.
        /// </summary>
        /// <param name="name">Name of the role ID.</param>
        /// <returns>True if removed.  False if not.</returns>
        public static bool RemoveRoleID(string name)
        {
            RoleIDsInUseData rIIU = GetData();
            return rIIU.m_roleIDsInUse.Remove(name);
        }

        /// <summary>
        /// Retrieve data from the data manager.
        /// </summary>
        /// <returns>The RoleIDsInUseData that is on dataManager.</returns>
        private static RoleIDsInUseData GetData()
        {
            if (m_dataManager == null)
            {
                throw new System.InvalidOperationException();
            }
            // The name set lives in the plan's data manager under KEY, so it is saved, loaded and
            // shared with the plan rather than held in static memory.
            if (!m_dataManager.Contains(KEY))
            {
                m_dataManager.Add(KEY, new RoleIDsInUseData());
            }

            RoleIDsInUseData data = m_dataManager.Find(KEY) as RoleIDsInUseData;
            // This throws when another object is stored under KEY.
            if (data == null)
            {
                throw new ArgumentException();
            }
            return data;
        }
        #endregion Member Functions
        #region ICommunicationPlanData Members

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        public object DataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; }
        }

        #endregion

        #region State Changed Event

        /// <summary>
        /// Event called when state changes.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Raises the <see cref="M:StateChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnStateChanged(EventArgs e)
        {
            if (StateChanged != null)
            {
                StateChanged(this, e);
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Constructor need for serialization.
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The serialization context.</param>
        protected RoleIDsInUseData(SerializationInfo info, StreamingContext context)
        {
            // First, get the serialization version that was used to serialize this object.
            // When the object no longer exists in the serialization info it will be because
            // the object is being loaded for the first time.  This means the serialization
            // version will be what we currently have, which is what we set the value to,
            // in order to avoid a different code path being executed.
            try { serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER); }
            catch (SerializationException e) { Trace.WriteLine(e.Message); }

            // Version 2 stores the list as object. Version 1 stored it as a typed list.
            if ((serializationVersion == SERIALIZATION_VERSION) ||
                (SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION)))
            {
                // Anything wrapped inside this if statement only needs to be done by the
                // serialization version for which OnSerializing() is written.
                m_roleIDsInUse = (List<string>)info.GetValue(SERIALIZATION_ROLE_IDS_IN_USE, typeof(object));
            }
            else if (serializationVersion == 1)
            {
                m_roleIDsInUse = (List<string>)info.GetValue(SERIALIZATION_ROLE_IDS_IN_USE, typeof(List<string>));
            }
            else if (serializationVersion == -1)
            {
                // Data provided to be deserialized from file doesn't exist.  The last
                // version didn't know about this data or there is NO data.  Initialize.
                this.Initialize();
            }
            else
            {
                // A version that is unknown and not marked as supported cannot be read, so loading
                // fails.
                throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
        }

        /// <summary>
        /// Gets the object data for serialization.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Call Serialization Helper to handle data added to this object dynamically
            // via its Info property.
            SerializationHelper.Initialize(this, info);

            // Now handle anything in this class that is overridden in this version or new
            // for this version.
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);

            // SERIALIZATION_VERSION = 2
            info.AddValue(SERIALIZATION_ROLE_IDS_IN_USE, m_roleIDsInUse, typeof(object));
        }
        #endregion Serialization
        #region Constants

        // This key is used to store/retrieve this object from the IPluginSite's ObjectDataManager.
        public static readonly string KEY = @"RoleIDsInUse";

        private const string TYPE_NAME = @"RoleIDsInUseData";
        private const string SERIALIZATION_IDENTIFIER = @"RoleIDsInUseSerializationVersion";
        private const int SERIALIZATION_VERSION = 2;
        private const string SERIALIZATION_ROLE_IDS_IN_USE = @"RoleIDsInUse";

        #endregion Constants

        #region Class Data

        private object m_dataSource;
        private List<string> m_roleIDsInUse;
        private int serializationVersion = -1;   // by default
        
        // Maintains the IPlatformServiceResolver.DataManager
        private static IDataManager m_dataManager = null;

        #endregion Class Data
    }
}
