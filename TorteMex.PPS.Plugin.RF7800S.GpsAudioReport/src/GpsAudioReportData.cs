/*
 * Holds the three GPS audio report settings in a single object stored in the platform data manager
 * under KEY. The static properties reach that object through GetData, which creates it with field
 * defaults on first access. The data manager itself sits in a static field set through Services,
 * so every caller shares one store. Serialization writes the settings as enum integers with a
 * version number and reads them back only for supported versions.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Diagnostics;
using TorteMex.PPS.Core;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Utility;

#endregion

namespace TorteMex.PPS.Plugin.RF7800S.GpsAudioReport
{
	[Serializable]
	public class GpsAudioReportData: ICommunicationPlanData, ISerializable
	{
		#region enum
		#endregion

		#region Constructors
		protected GpsAudioReportData()
		{
			Initialize();
		}
		#endregion

		#region Methods
		private void Initialize()
		{
		}
		#endregion

		#region Event Handlers
		#endregion

		#region Private Member Variables
		private const string TYPE_NAME = "GpsAudioReportData";
		private const string SERIALIZATION_IDENTIFIER = "GpsAudioReportDataSerializationVersion";
		private const int	 SERIALIZATION_VERSION = 1;
		private const string SERIALIZATION_ON_DEMAND_GPS_AUDIO_REPORT_PTT = @"OnDemandGpsAudioReportPTT";
		private const string SERIALIZATION_GPS_AUDIO_REPORT_PRECISION = @"GpsAudioReportPrecision";
		private const string SERIALIZATION_MAN_DOWN_ALERT_PTT = @"ManDownAlertPTT";

		public static readonly string KEY = @"GpsAudioReportData";

		private object m_dataSource = null;
		/// <summary>
		/// Defaults come from these initializers, which run before any constructor body, including
		/// the deserialization one. Man-down and on-demand start on different combinations.
		/// </summary>
		private PttEnum m_manDownAlertPTT = PttEnum.PTT1_PTT2;
		private PttEnum m_onDemandGpsAudioReportPTT = PttEnum.OK_PTT2;
		private PrecisionEnum m_gpsAudioReportPrecision = PrecisionEnum._10;
		#endregion

		#region Public Properties
		public static PttEnum ManDownAlertPTT
		{
			get
			{
				GpsAudioReportData data = GetData();
				return data.m_manDownAlertPTT;
			}
			set
			{
				GpsAudioReportData data = GetData();
				data.m_manDownAlertPTT = value;
			}
		}

		public static PttEnum OnDemandGpsAudioReportPTT
		{
			get
			{
				GpsAudioReportData data = GetData();
				return data.m_onDemandGpsAudioReportPTT;
			}
			set
			{
				GpsAudioReportData data = GetData();
				data.m_onDemandGpsAudioReportPTT = value;
			}
		}

		public static PrecisionEnum GpsAudioReportPrecision
		{
			get
			{
				GpsAudioReportData data = GetData();
				return data.m_gpsAudioReportPrecision;
			}
			set
			{
				GpsAudioReportData data = GetData();
				data.m_gpsAudioReportPrecision = value;
			}
		}

		/// <summary>
		/// Browsable(false) hides this from property grids.
		/// </summary>
		[Browsable(false)]
		public object DataSource
		{
			get
			{
				return m_dataSource;
			}
			set
			{
				m_dataSource = value;
			}
		}

		#endregion

		#region Accessors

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
		/// Indicates whether or not IDataManager is valid for getting communication plan data
		/// </summary>
		/// <returns></returns>
		public static bool IsDataManagerValid()
		{
			return (m_dataManager != null);
		}

		/// <summary>
		/// Throws InvalidOperationException when Services was never set. Otherwise it adds a
		/// default instance under KEY if none exists, then throws ArgumentException if the object
		/// stored under KEY is of another type.
		/// </summary>
		private static GpsAudioReportData GetData()
		{
			if (m_dataManager == null)
			{
				throw new InvalidOperationException();
			}

			if (!m_dataManager.Contains(KEY))
			{
				m_dataManager.Add(KEY, new GpsAudioReportData());
			}

			Object obj = m_dataManager.Find(KEY);

			GpsAudioReportData data = obj as GpsAudioReportData;
			if (data == null)
			{
				throw new ArgumentException();
			}

			return data;
		}
		#endregion

		#region Serialization

		/// <summary>
		/// If the version entry is missing, version stays -1 and the fields keep their initializer
		/// defaults. A found version that is neither 1 nor accepted by the helper throws.
		/// </summary>
		protected GpsAudioReportData(SerializationInfo info, StreamingContext context)
		{
			int version = -1;
			
			try
			{
				version = info.GetInt32(SERIALIZATION_IDENTIFIER);
			}
			catch(SerializationException ex)
			{
				Trace.WriteLine(ex.Message);
			}

			// Deserialize all supported versions
			if (version == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
			{
				// Stored integers are cast straight back; for example, 1 becomes PTT1_PTT2 and 2
				// becomes _1. A missing entry makes GetInt32 throw.
				m_manDownAlertPTT = (PttEnum)info.GetInt32(SERIALIZATION_MAN_DOWN_ALERT_PTT);
				m_onDemandGpsAudioReportPTT = (PttEnum)info.GetInt32(SERIALIZATION_ON_DEMAND_GPS_AUDIO_REPORT_PTT);
				m_gpsAudioReportPrecision = (PrecisionEnum)info.GetInt32(SERIALIZATION_GPS_AUDIO_REPORT_PRECISION);
			}
			else
			{
				// If the version is -1 then we could not retreive the object data, so Initialize the object with default values
				if (version == -1)
				{
					Initialize();
				}
				else
				{
					throw new UnsupportedObjectVersionException(GetType(), version);
				}
			}
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Initialize(this, info);

			info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);

			// Enums are stored as their integer values, matching the casts in the deserialization
			// constructor.
			info.AddValue(SERIALIZATION_MAN_DOWN_ALERT_PTT, (int)m_manDownAlertPTT);
			info.AddValue(SERIALIZATION_ON_DEMAND_GPS_AUDIO_REPORT_PTT, (int)m_onDemandGpsAudioReportPTT);
			info.AddValue(SERIALIZATION_GPS_AUDIO_REPORT_PRECISION, (int)m_gpsAudioReportPrecision);
		}

		static IDataManager m_dataManager = null;
		#endregion

		#region ICommunicationPlanData Members

		public event EventHandler StateChanged;

		#endregion

		#region Event Raising
		protected virtual void OnStateChanged(EventArgs e)
		{
			// The null check skips raising the event when nobody has subscribed.
			if (StateChanged != null)
				StateChanged(this, e);
		}
		#endregion
	}
}
