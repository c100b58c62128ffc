/*
 * Exposes the radio's man-down alert button combination, on-demand GPS audio report button
 * combination and report precision as an editable station feature, and writes them into the
 * station's XML config. Every property reads and writes the static GpsAudioReportData store rather
 * than fields of this object, so all instances see the same values. The store's services must be
 * set through OnPlatformServicesChanged before any property is used. Changing either PTT property
 * moves the other to the opposite combination and posts a user notification.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Xml;
using System.Runtime.Serialization;
using System.Drawing.Design;
using TorteMex.PPS.Core;
using TorteMex.PPS.UI.Core;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Plugin.RF7800S.Core;
using TorteMex.PPS.Utility;

#endregion

namespace TorteMex.PPS.Plugin.RF7800S.GpsAudioReport
{
	[Serializable]
	[Editor(typeof(NoneUITypeEditor), typeof(UITypeEditor))]
	[TypeConverter(typeof(SimpleConverter))]
	public class GpsAudioReport: AbstractStationFeature
	{
		#region Constructors
		public GpsAudioReport()
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// A fresh instance is enough here: the settings live in the shared data store, so the copy
		/// reads the same values as this object.
		/// </summary>
		public override object Clone()
		{
			return new GpsAudioReport();
		}

		/// <summary>
		/// Applies defaults through the properties, so the pairing logic runs and can post
		/// notifications. It needs the data manager set, or GetData throws.
		/// </summary>
		private void Initialize()
		{
			ManDownAlertPTT = PttEnum.PTT1_PTT2;
			OnDemandGpsAudioReportPTT = PttEnum.OK_PTT2;
			GpsAudioReportPrecision = PrecisionEnum._10;
		}

		/// <summary>
		/// Runs after ManDownAlertPTT changes and gives on-demand the other combination; for
		/// example, man-down OK_PTT2 gives on-demand PTT1_PTT2. It writes GpsAudioReportData
		/// directly rather than the property, so the opposite setter does not fire back. It does
		/// nothing when no data manager is set.
		/// </summary>
		public void SetOnDemandGpsAudioReportPTT()
		{
			if (GpsAudioReportData.IsDataManagerValid())
			{
				if (ManDownAlertPTT == PttEnum.OK_PTT2)
				{
					GpsAudioReportData.OnDemandGpsAudioReportPTT = PttEnum.PTT1_PTT2;
				}
				else
				{
					GpsAudioReportData.OnDemandGpsAudioReportPTT = PttEnum.OK_PTT2;
				}

				// ToString(0) binds to PttEnumExtension and gives the resource display text
				// instead of the enum name.
				string msg = String.Format(GpsAudioReportResource.ChangeValueOnDemandGpsAudioReportPTT, OnDemandGpsAudioReportPTT.ToString(0));
				this.PlatformServices.UserNotificationService.AddNotification(this.ExtendedStation, msg, UserNotificationMessageType.Notification);
			}
		}

		/// <summary>
		/// Mirror of SetOnDemandGpsAudioReportPTT, run after OnDemandGpsAudioReportPTT changes.
		/// </summary>
		public void SetManDownAlertPTT()
		{
			if (GpsAudioReportData.IsDataManagerValid())
			{
				if (OnDemandGpsAudioReportPTT == PttEnum.OK_PTT2)
				{
					GpsAudioReportData.ManDownAlertPTT = PttEnum.PTT1_PTT2;
				}
				else
				{
					GpsAudioReportData.ManDownAlertPTT = PttEnum.OK_PTT2;
				}

				string msg = String.Format(GpsAudioReportResource.ChangeValueManDownAlertPTT, ManDownAlertPTT.ToString(0));
				this.PlatformServices.UserNotificationService.AddNotification(this.ExtendedStation, msg, UserNotificationMessageType.Notification);
			}
		}

		/// <summary>
		/// Maps a combination to the attribute text that ToXml writes; any value outside the two
		/// members falls back to ok-ptt2.
		/// </summary>
		public static string PttToString(PttEnum setting)
		{
			string value = string.Empty;

			switch (setting)
			{
				case PttEnum.OK_PTT2:
					value = "ok-ptt2";
					break;
				case PttEnum.PTT1_PTT2:
					value = "ptt1-ptt2";
					break;
				default:
					value = "ok-ptt2";
					break;
			}

			return value;
		}

		/// <summary>
		/// Maps precision to prompt-precision text: _1 to a tenth of a second, _10 to one second
		/// and _100 to ten seconds. Unknown values fall back to one second.
		/// </summary>
		public static string PrecisionToString(PrecisionEnum setting)
		{
			string value = string.Empty;

			switch (setting)
			{
				case PrecisionEnum._1:
					value = "precisionTenth_of_Second";
					break;
				case PrecisionEnum._10:
					value = "precisionSecond";
					break;
				case PrecisionEnum._100:
					value = "precisionTen_Seconds";
					break;
				default:
					value = "precisionSecond";
					break;
			}

			return value;
		}
		#endregion

		#region Event Handlers
		protected override void OnPlatformServicesChanged()
		{
			base.OnPlatformServicesChanged();
			// GpsAudioReportData keeps the data manager in a static field, so this hands it the
			// services that every instance's properties depend on; a null value throws
			// ArgumentNullException.
			GpsAudioReportData.Services = this.PlatformServices;
		}
		#endregion

		#region Private Member Variables
		private const string REPORT_MAN_DOWN_ALERT_PTT = @"Man Down Alert PTT";
		private const string REPORT_ON_DEMAND_GPS_AUDIO_REPORT_PTT = @"On Demand GPS Audio Report PTT";
		private const string REPORT_GPS_AUDIO_REPORT_PRECISION = @"GPS Audio Report Precision";
		private const string XML_CONFIG_NODE = @"config";
		private const string XML_BTN_COMBO_NODE = @"btn-combo";
		private const string XML_ACTION_ATTR = @"action";
		private const string XML_ON_DEMAND_SA = @"on-demand-sa";
		private const string XML_BUTTONS_ATTR = @"buttons";
		private const string XML_PROMPT_PRECISION_ATTR = @"prompt-precision";
		private const string XML_BEACON_MODE = @"beacon-mode";
		private const string TYPE_NAME = "GpsAudioReport";
		private const string SERIALIZATION_IDENTIFIER = "GpsAudioReportSerializationVersion";
		private const int	 SERIALIZATION_VERSION = 1;
		#endregion

		#region Public Member Variables
		#endregion

		#region Public Properties
		[TypeConverter(typeof(EnumTypeConverter))]
		[DisplayOrder(10)]
		[ReportData(REPORT_MAN_DOWN_ALERT_PTT)]
		public PttEnum ManDownAlertPTT
		{
			get
			{
				return GpsAudioReportData.ManDownAlertPTT;
			}
			set
			{
				// Only a real change triggers the counterpart update and its notification.
				if (GpsAudioReportData.ManDownAlertPTT != value)
				{
					GpsAudioReportData.ManDownAlertPTT = value;
					SetOnDemandGpsAudioReportPTT();
				}
			}
		}

		[DisplayOrder(20)]
		[ReportData(REPORT_ON_DEMAND_GPS_AUDIO_REPORT_PTT)]
		[TypeConverter(typeof(EnumTypeConverter))]
		public PttEnum OnDemandGpsAudioReportPTT
		{
			get
			{
				return GpsAudioReportData.OnDemandGpsAudioReportPTT;
			}
			set
			{
				if (GpsAudioReportData.OnDemandGpsAudioReportPTT != value)
				{
					GpsAudioReportData.OnDemandGpsAudioReportPTT = value;
					SetManDownAlertPTT();
				}
			}
		}

		[TypeConverter(typeof(EnumTypeConverter))]
		[DisplayOrder(30)]
		[ReportData(REPORT_GPS_AUDIO_REPORT_PRECISION)]
		public PrecisionEnum GpsAudioReportPrecision
		{
			get
			{
				return GpsAudioReportData.GpsAudioReportPrecision;
			}
			set
			{
				GpsAudioReportData.GpsAudioReportPrecision = value;
			}
		}
		#endregion

		#region Accessors

		/// <summary>
		/// Appends settings only when parentNode is the config element, and parentNode must be an
		/// XmlElement or the cast throws. With defaults it appends btn-combo action on-demand-sa
		/// buttons ok-ptt2, then btn-combo action beacon-mode buttons ptt1-ptt2, then on-demand-sa
		/// prompt-precision precisionSecond.
		/// </summary>
		public override void ToXml(XmlNode parentNode)
		{
			base.ToXml(parentNode);

			XmlDocument document = parentNode.OwnerDocument;
			XmlElement configNode = (XmlElement)parentNode;

			if (configNode.Name == XML_CONFIG_NODE)
			{
				XmlElement configElement = document.CreateElement(XML_BTN_COMBO_NODE);
				XmlAttribute configCellAttribute;
				configCellAttribute = document.CreateAttribute(XML_ACTION_ATTR);
				configCellAttribute.Value = XML_ON_DEMAND_SA;
				configElement.Attributes.Append(configCellAttribute);

				configCellAttribute = document.CreateAttribute(XML_BUTTONS_ATTR);
				configCellAttribute.Value = PttToString(OnDemandGpsAudioReportPTT);
				configElement.Attributes.Append(configCellAttribute);

				configNode.AppendChild(configElement);

				configElement = document.CreateElement(XML_BTN_COMBO_NODE);
				configCellAttribute = document.CreateAttribute(XML_ACTION_ATTR);
				configCellAttribute.Value = XML_BEACON_MODE;
				configElement.Attributes.Append(configCellAttribute);

				configCellAttribute = document.CreateAttribute(XML_BUTTONS_ATTR);
				// The man-down combination is written under the beacon-mode action.
				configCellAttribute.Value = PttToString(ManDownAlertPTT);
				configElement.Attributes.Append(configCellAttribute);

				configNode.AppendChild(configElement);

				XmlElement onDemandElement = document.CreateElement(XML_ON_DEMAND_SA);
				XmlAttribute onDemandAttribute;

				onDemandAttribute = document.CreateAttribute(XML_PROMPT_PRECISION_ATTR);
				onDemandAttribute.Value = PrecisionToString(GpsAudioReportPrecision);
				onDemandElement.Attributes.Append(onDemandAttribute);

				configNode.AppendChild(onDemandElement);
			}
		}
		#endregion

		#region Serialization

		/// <summary>
		/// A missing version entry leaves version at -1. Version 1, or any version the helper
		/// accepts, needs no reads, because GpsAudioReportData holds the settings. A rejected
		/// version of -1 resets the settings to defaults, and any other rejected version throws.
		/// </summary>
		protected GpsAudioReport(SerializationInfo info, StreamingContext context)
			:base(info, context)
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
			if (version == SERIALIZATION_VERSION)
			{
			}
			else if (!SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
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

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			// Only the version is written here; GpsAudioReportData serializes the settings
			// themselves.
			info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
		}
		#endregion
	}
}
