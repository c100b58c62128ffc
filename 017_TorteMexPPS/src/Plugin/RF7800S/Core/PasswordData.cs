/*
 * Holds one password string for the whole plan as a single PasswordData instance stored in the
 * plan's data manager under KEY. The static Services setter must run first, because it records the
 * data manager that every later static access goes through. GetData fetches the stored instance
 * and creates an empty one on first use. Password reads or writes that instance's field and raises
 * StateChanged on it after each write. The serialization constructor and GetObjectData carry the
 * password with a version number, so it is saved and reloaded with the plan.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// The radio password shared by all RF-7800S stations of the plan. It lives in the plan's
    /// data manager under KEY, so it is saved and loaded with the plan.
    /// </summary>
    [Serializable]
    public class PasswordData : ICommunicationPlanData, ISerializable
    {
        public static readonly string KEY = @"RF7800SPassword";

        private const string TYPE_NAME = @"PasswordData";
        private const string SERIALIZATION_IDENTIFIER = @"PasswordDataSerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_PASSWORD = @"Password";

        private object m_dataSource;
        private string m_password = string.Empty;
        /// <summary>
        /// Static, so all static members share whichever data manager Services set last; it stays
        /// null, and GetData throws, until Services has been set.
        /// </summary>
        private static IDataManager m_dataManager = null;

        protected PasswordData()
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

        public static string Password
        {
            get { return GetData().m_password; }
            set
            {
                PasswordData data = GetData();
                // A null value is stored as an empty string.
                data.m_password = value ?? string.Empty;
                data.OnStateChanged(EventArgs.Empty);
            }
        }

        private static PasswordData GetData()
        {
            if (m_dataManager == null)
            {
                throw new InvalidOperationException();
            }
            // An empty instance is added on first use, so reading Password on a new plan returns
            // an empty string instead of failing.
            if (!m_dataManager.Contains(KEY))
            {
                m_dataManager.Add(KEY, new PasswordData());
            }
            PasswordData data = m_dataManager.Find(KEY) as PasswordData;
            // This is reached when something other than a PasswordData is already stored under
            // KEY.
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

        protected virtual void OnStateChanged(EventArgs e)
        {
            if (StateChanged != null)
            {
                StateChanged(this, e);
            }
        }

        protected PasswordData(SerializationInfo info, StreamingContext context)
        {
            int serializationVersion = -1;
            try { serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER); }
            catch (SerializationException e) { Trace.WriteLine(e.Message); }

            // A missing version entry leaves the version at -1, and if the helper does not report
            // the version as supported either, the password keeps its empty default and no error
            // is raised.
            if (serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_password = info.GetString(SERIALIZATION_PASSWORD);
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
            info.AddValue(SERIALIZATION_PASSWORD, m_password);
        }
    }
}
