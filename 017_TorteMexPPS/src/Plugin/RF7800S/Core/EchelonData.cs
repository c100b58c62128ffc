using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// The echelons (units of the command hierarchy) of the plan that role ID lists are assigned
    /// to, each with the name of its parent echelon ("" for a top echelon). It lives in the plan's
    /// data manager under KEY, so it is saved and loaded with the plan.
    /// </summary>
    [Serializable]
    public class EchelonData : ICommunicationPlanData, ISerializable
    {
        public static readonly string KEY = @"RF7800SEchelons";

        private const string TYPE_NAME = @"EchelonData";
        private const string SERIALIZATION_IDENTIFIER = @"EchelonDataSerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_ECHELONS = @"Echelons";

        private object m_dataSource;
        private List<KeyValuePair<string, string>> m_echelons = new List<KeyValuePair<string, string>>();
        private static IDataManager m_dataManager = null;

        protected EchelonData()
        {
        }

        public static IPlatformServiceResolver Services
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                m_dataManager = value.DataManager;
            }
        }

        /// <summary>
        /// The echelons in the order they were added, as (name, parent name).
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> Echelons
        {
            get { return GetData().m_echelons.ToArray(); }
        }

        /// <summary>
        /// Adds an echelon under the named parent ("" for a top echelon); a name already in use is
        /// refused.
        /// </summary>
        public static bool AddEchelon(string name, string parentName)
        {
            EchelonData data = GetData();
            if (string.IsNullOrEmpty(name) || data.m_echelons.Exists(e => e.Key == name))
            {
                return false;
            }
            data.m_echelons.Add(new KeyValuePair<string, string>(name, parentName ?? string.Empty));
            return true;
        }

        private static EchelonData GetData()
        {
            if (m_dataManager == null)
            {
                throw new InvalidOperationException();
            }
            if (!m_dataManager.Contains(KEY))
            {
                m_dataManager.Add(KEY, new EchelonData());
            }
            EchelonData data = m_dataManager.Find(KEY) as EchelonData;
            if (data == null)
            {
                throw new ArgumentException();
            }
            return data;
        }

        public object DataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; }
        }

        public event EventHandler StateChanged;

        protected EchelonData(SerializationInfo info, StreamingContext context)
        {
            int serializationVersion = -1;
            try { serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER); }
            catch (SerializationException e) { Trace.WriteLine(e.Message); }

            if (serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_echelons = (List<KeyValuePair<string, string>>)info.GetValue(SERIALIZATION_ECHELONS, typeof(object));
            }
            else if (serializationVersion != -1)
            {
                throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Initialize(this, info);
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_ECHELONS, m_echelons, typeof(object));
        }
    }
}
