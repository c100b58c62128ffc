using System;
using System.Collections.Generic;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Plugin.Telephony
{
    /// <summary>
    /// The plan's registry of telephone numbers in use, each with the item that uses it. It lives
    /// in the plan's data manager under KEY, so it is saved and loaded with the plan; a plan
    /// without one has no numbers in use.
    /// </summary>
    [Serializable]
    public class TelephonyRegistryData : ICommunicationPlanData
    {
        public static readonly string KEY = @"TelephonyRegistry";

        private readonly Dictionary<string, ITelephonyRegistryUser> m_users = new Dictionary<string, ITelephonyRegistryUser>();

        [NonSerialized]
        private object m_dataSource;

        public static bool ContainsPhoneNumber(string phoneNumber, IPlatformServiceResolver services)
        {
            TelephonyRegistryData data = Find(services);
            return data != null && data.m_users.ContainsKey(phoneNumber);
        }

        /// <summary>
        /// The item using the number, or null.
        /// </summary>
        public static ITelephonyRegistryUser GetPhoneNumberUser(string phoneNumber, IPlatformServiceResolver services)
        {
            TelephonyRegistryData data = Find(services);
            ITelephonyRegistryUser user = null;
            if (data != null)
            {
                data.m_users.TryGetValue(phoneNumber, out user);
            }
            return user;
        }

        private static TelephonyRegistryData Find(IPlatformServiceResolver services)
        {
            IDataManager dataManager = services.DataManager;
            return dataManager != null && dataManager.Contains(KEY) ? dataManager.Find(KEY) as TelephonyRegistryData : null;
        }

        public object DataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; }
        }

        public event EventHandler StateChanged;
    }
}
