/*
 * Tracks running byte estimates for the radio's plan file and key file in one PlanSizeData
 * instance kept in the plan's data manager under KEY. Services must be set first; every static
 * member then reaches the instance through GetData, which creates it on first use with a plan size
 * of PLAN_OVERHEAD and a key size of zero. Callers size a change with GetEstimatedStationSize,
 * GetEstimatedWaveformSize or a key's type, ask IsIncreaseOk before applying it, and then adjust
 * the totals with the Increase, Decrease and Key methods. ResetFileSizes restores totals captured
 * earlier from the Current properties. The totals are serialized with the plan under a version
 * number.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// Keeps the estimated sizes of the RF-7800S plan file and key file of the plan, so that a
    /// change that would make the plan larger than the radio holds can be refused. The sizes live
    /// in the plan's data manager under KEY, so they are saved and loaded with the plan.
    /// </summary>
    [Serializable]
    public class PlanSizeData : ICommunicationPlanData, ISerializable
    {
        #region Constants

        public static readonly string KEY = @"RF7800SPlanSize";

        /// <summary>Estimated bytes of the plan file (PLAN_*, NET_SWITCH, ...) and key file (KEY_*).</summary>
        public const int MAX_PLAN_FILE_SIZE = 65536;
        /// <summary>
        /// The key-file limit is checked only in IsIncreaseOk, and KEY_128_BIT and KEY_256_BIT are
        /// the amounts that KeyAdded and KeyRemoved apply to the key total.
        /// </summary>
        public const int MAX_KEY_FILE_SIZE = 4096;
        public const int PLAN_OVERHEAD = 1024;
        public const int STATION = 512;
        public const int ROLE_ID = 32;
        public const int WAVEFORM = 2048;
        public const int NET_SWITCH = 64;
        public const int OVERRIDE_PTT = 40;
        public const int KEY_128_BIT = 48;
        public const int KEY_256_BIT = 64;

        private const string TYPE_NAME = @"PlanSizeData";
        private const string SERIALIZATION_IDENTIFIER = @"PlanSizeDataSerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_PLAN_FILE_SIZE = @"PlanFileSize";
        private const string SERIALIZATION_KEY_FILE_SIZE = @"KeyFileSize";

        #endregion Constants

        private object m_dataSource;
        /// <summary>
        /// A new plan starts at the fixed overhead of 1024 bytes, and DecreasePlanSize never takes
        /// the total below that.
        /// </summary>
        private int m_planFileSize = PLAN_OVERHEAD;
        private int m_keyFileSize;
        private static IDataManager m_dataManager = null;

        protected PlanSizeData()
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

        public static int CurrentPlanFileSize
        {
            get { return GetData().m_planFileSize; }
        }

        public static int CurrentKeyFileSize
        {
            get { return GetData().m_keyFileSize; }
        }

        public static int GetEstimatedStationSize(AbstractRF7800SStation station)
        {
            // Counts one station plus 32 bytes per role ID, so a station with 3 role IDs gives 512
            // + 3 * 32 = 608.
            return STATION + ROLE_ID * station.RoleIDs.RoleIDs.Length;
        }

        public static int GetEstimatedWaveformSize(INetwork network)
        {
            // Every network counts as the same fixed 2048 bytes.
            return WAVEFORM;
        }

        /// <summary>
        /// True when the plan file can grow by size bytes and stay within the radio's capacity.
        /// </summary>
        public static bool IsIncreaseOk(int size)
        {
            PlanSizeData data = GetData();
            // For example, with 64000 bytes used, a 2048-byte waveform gives 66048, which is over
            // 65536, so the result is false; the key total is compared as it stands, with nothing
            // added.
            return data.m_planFileSize + size <= MAX_PLAN_FILE_SIZE && data.m_keyFileSize <= MAX_KEY_FILE_SIZE;
        }

        public static void IncreasePlanSize(int size)
        {
            // Adds without any capacity check, so call IsIncreaseOk first when the limit must
            // hold.
            GetData().m_planFileSize += size;
        }

        /// <summary>
        /// The plan never shrinks below its overhead.
        /// </summary>
        public static void DecreasePlanSize(int size)
        {
            PlanSizeData data = GetData();
            // Clamps at the overhead, so taking 1000 from 1500 gives 1024, not 500.
            data.m_planFileSize = Math.Max(PLAN_OVERHEAD, data.m_planFileSize - size);
        }

        public static void KeyAdded(ITEK key)
        {
            GetData().m_keyFileSize += GetKeySize(key);
        }

        public static void KeyRemoved(ITEK key)
        {
            PlanSizeData data = GetData();
            // Clamped at zero, so removing a key that was never counted cannot make the total
            // negative.
            data.m_keyFileSize = Math.Max(0, data.m_keyFileSize - GetKeySize(key));
        }

        /// <summary>
        /// Puts back sizes read earlier, for example when an edit is cancelled.
        /// </summary>
        public static void ResetFileSizes(int planFileSize, int keyFileSize)
        {
            PlanSizeData data = GetData();
            // Values are stored exactly as given, without the clamping that the other setters
            // apply.
            data.m_planFileSize = planFileSize;
            data.m_keyFileSize = keyFileSize;
        }

        private static int GetKeySize(ITEK key)
        {
            // AES128 and CITADEL128 keys count as 48 bytes, and every other key type counts as 64.
            return key.KeyType == TEKType.AES128 || key.KeyType == TEKType.CITADEL128 ? KEY_128_BIT : KEY_256_BIT;
        }

        private static PlanSizeData GetData()
        {
            if (m_dataManager == null)
            {
                throw new InvalidOperationException();
            }
            // A fresh instance is added on first use, so a plan with no stored sizes reads as 1024
            // and 0.
            if (!m_dataManager.Contains(KEY))
            {
                m_dataManager.Add(KEY, new PlanSizeData());
            }
            PlanSizeData data = m_dataManager.Find(KEY) as PlanSizeData;
            if (data == null)
            {
                throw new ArgumentException();
            }
            return data;
        }

        #region ICommunicationPlanData Members

        public object DataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; }
        }

        public event EventHandler StateChanged;

        #endregion

        #region Serialization

        protected PlanSizeData(SerializationInfo info, StreamingContext context)
        {
            int serializationVersion = -1;
            try { serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER); }
            catch (SerializationException e) { Trace.WriteLine(e.Message); }

            // When no version is found and none is reported as supported, the sizes keep their
            // defaults of 1024 and 0 instead of failing.
            if (serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_planFileSize = info.GetInt32(SERIALIZATION_PLAN_FILE_SIZE);
                m_keyFileSize = info.GetInt32(SERIALIZATION_KEY_FILE_SIZE);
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
            info.AddValue(SERIALIZATION_PLAN_FILE_SIZE, m_planFileSize);
            info.AddValue(SERIALIZATION_KEY_FILE_SIZE, m_keyFileSize);
        }

        #endregion Serialization
    }
}
