using System;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace GarleNex
{
	/// <summary>
	/// Parses and builds one position, speed, course and date sentence. The text form is cached in
	/// m_NMEAString; every property setter clears that cache so ToString rebuilds it, while
	/// FromString keeps the raw input as the cached text.
	/// </summary>
	public class NmeaRmcPacket {

		#region protected Fields
		/// <summary>
		/// The asterisk is a separator too; FromString drops the checksum text before splitting,
		/// so a sentence with mode splits into exactly RMCFields.LastEntry parts.
		/// </summary>
		protected char[] commaSep = new char[]{',','*'};
		protected char[] dotSep = new char[]{'.'};
		protected const string STATUS_ACTIVE = "A";
		protected const string STATUS_VOID = "V";
		public const string LAT_POSITIVE = "N";
		public const string LAT_NEGATIVE = "S";
		public const string LONG_POSITIVE = "E";
		public const string LONG_NEGATIVE = "W";
		protected const string MODE_AUTONOMOUS = "A";
		protected const string MODE_DIFFERENTIAL = "D";
		protected const string MODE_DATA_NOT_VALID = "N";
		protected const string TIME_FORMAT = "HHmmss.ff";

		protected const string WHOLE_TIME_FORMAT = "HHmmss";
		protected const string FRACTION_SECOND_SEPERATOR = ".";
		protected const string FRACTION_SECOND_INDICATOR = "f";
		protected const string DEFAULT_DATE_FORMAT = "ddMMyy";
		protected const string FOUR_YEAR_DATE_FORMAT = "ddMMyyyy";
		protected const string DATE_TYPE = "RMC";
		protected const string NMEA_SEPERATOR = ",";
		protected const string SPEED_KNOTS_FORMAT = "##0.000";
		protected const string TRUE_COURSE_FORMAT = "###0.00";
		protected const string MAGNETIC_VARIATION_FORMAT = "##0.000";
		protected const string CHECK_SUM_SEPERATOR = "*";
		protected const string DECIMAL_DEGREE_SEPERATOR = ".";

		protected const string LATITUDE_DEGREE_FORMAT = "00";
		protected const string LATITUDE_DECIMAL_FORMAT = "00.00000";
		protected const string LONGITUDE_DEGREE_FORMAT = "000";
		protected const string LONGITUDE_DECIMAL_FORMAT = "00.00000";

		protected const string CHECK_SUM_FORMAT = "X2";
		#endregion

		#region  Member Variables
		/// String value of all my member variables.
		private  string m_NMEAString;
		/// NMEA field representing "RMC"
		private  string m_Type;
		/// UTC of position 
		private  DateTime m_Timestamp;
		/// NMEA field representing the "status": <see cref="bool">bool</see> for "A" - Active, "V" - Void
		private  bool m_Active;
		/// Decimal representation of Latitude
		private  double m_Latitude;
		/// Decimal representation of Longitude
		private  double m_Longitude;
		/// NMEA field for Speed mesured over the ground in KNOTS.
		private  double m_SpeedKnots;
		/// NMEA field for True course in Degrees
		private  double m_TrueCourseDegrees;
		/// NMEA field for Magnetic Variation of Degrees from true.
		private  double m_MagneticVariationDegrees;
		/// NMEA field for Positioning System Mode.
		private  string m_Mode;
		/// NMEA System Time Format, default is DEFAULT_DATE_FORMAT
		private  string m_DateFormat;
		/// When constructing the this object and you want the complete NMEA string with check sum, set this to true.
		private  bool m_Checksum;
		/// When constructing the this object e.g. if you do not want the Mode type in the NMEA string, set to false.
		private  bool m_ModeAvailable;
		/// When constructing the this object e.g. if you want to include a magenetic variation in the NMEA string, set to true.
		private  bool m_AddMagneticVar;
		/// <summary>
		/// Fixed culture so numbers always use a dot as decimal separator, whatever the machine's
		/// regional settings; a comma decimal would collide with the field separator.
		/// </summary>
		protected CultureInfo m_ENUSCulture = new CultureInfo("en-US");
		#endregion

		#region public constructor

		public NmeaRmcPacket() {
			InitFields();
			m_Type = DATE_TYPE;


		}
		public NmeaRmcPacket(string rawPacket) {
			InitFields();
			FromString(rawPacket);
		}
		#endregion

		#region public methods
		/// <summary>
		/// Fields left empty in the sentence keep their previous values, except magnetic variation,
		/// which is reset to NaN. A null, empty or wrongly sized sentence is logged and changes
		/// nothing; a malformed number or date throws instead.
		/// </summary>
		public void FromString(string rawPacket) {

			if (string.IsNullOrEmpty(rawPacket)) {

				SOLBENIAPlugIn.Log.AppendLineToLog("NmeaRmcPacket.FromString packet format error: Null or Empty");
				return;
			}

			string[] fields = (rawPacket.IndexOf('*') < 0 ? rawPacket : rawPacket.Substring(0, rawPacket.IndexOf('*'))).Split(commaSep);

			// A sentence without mode has one field fewer and is taken only when it carries a
			// checksum; without both the sentence is rejected here.
			if (fields.Length != (int)RMCFields.LastEntry
				&& (fields.Length != (int)RMCFields.Mode || rawPacket.IndexOf('*') < 0)) {

				SOLBENIAPlugIn.Log.AppendLineToLog("NmeaRmcPacket.FromString packet format error: " + rawPacket);

				return;
			}
			else {

				m_NMEAString = rawPacket;

				if (fields[(int)RMCFields.Type].Length > 0) {
					m_Type = fields[(int)RMCFields.Type];
				}

				// Date is placed before time so the format is built in the same order, e.g.
				// "230394" + "123519.25" parsed with "ddMMyyHHmmss.ff".
				string TimeFormatString = string.Empty;
				string dateTime = string.Empty;

				if (fields[(int)RMCFields.Date].Length > 0) {
					dateTime += fields[(int)RMCFields.Date];
					// An 8-character date field is taken as a four-digit year.
					if (dateTime.Length == 8) {
						TimeFormatString += FOUR_YEAR_DATE_FORMAT;
					}
					else {
						TimeFormatString += m_DateFormat;
					}
				}
				if (fields[(int)RMCFields.Time].Length > 0) {

					dateTime += fields[(int)RMCFields.Time];

					// The dot is searched in the joined date and time; the date part has no dot,
					// so this finds the fractional seconds of the time.
					if (dateTime.IndexOf(DECIMAL_DEGREE_SEPERATOR[0]) < 0) {
						TimeFormatString += WHOLE_TIME_FORMAT;
					}
					else {
						TimeFormatString += WHOLE_TIME_FORMAT + FRACTION_SECOND_SEPERATOR;

						int FractionalStart = dateTime.LastIndexOf(DECIMAL_DEGREE_SEPERATOR[0]);

						// One "f" per fractional digit, e.g. "123519.250" gives three, so
						// ParseExact accepts any precision.
						int FractionalLength = dateTime.Length - FractionalStart - 1;

						for (int i = 0; i < FractionalLength; i++) {
							TimeFormatString += FRACTION_SECOND_INDICATOR;
						}
					}
				}

				if (dateTime.Length > 0) {

					// With a time but no date the format has no date part and ParseExact fills in
					// today's date.
					m_Timestamp = DateTime.ParseExact(dateTime, TimeFormatString, null);
				}

				if (fields[(int)RMCFields.Status].Length > 0) {

					m_Active = fields[(int)RMCFields.Status].Equals(STATUS_ACTIVE);
				}

				if (fields[(int)RMCFields.Latitude].Length > 0) {

					m_Latitude = DecimalFromDegreesDecimalMinutes(fields[(int)RMCFields.Latitude]);

					if (fields[(int)RMCFields.LatDir].Length > 0) {
						// Any direction other than "N" is treated as south, negating the value.
						if (!fields[(int)RMCFields.LatDir].Equals(LAT_POSITIVE)) {
							m_Latitude = -m_Latitude;
						}
					}
				}

				if (fields[(int)RMCFields.Longitude].Length > 0) {

					m_Longitude = DecimalFromDegreesDecimalMinutes(fields[(int)RMCFields.Longitude]);

					if (fields[(int)RMCFields.LongDir].Length > 0) {

						if (!fields[(int)RMCFields.LongDir].Equals(LONG_POSITIVE)) {
							m_Longitude = -m_Longitude;
						}
					}
				}
				if (fields[(int)RMCFields.SpeedOverGround].Length > 0) {

					m_SpeedKnots = Double.Parse(fields[(int)RMCFields.SpeedOverGround], this.m_ENUSCulture);
				}
				if (fields[(int)RMCFields.TrackMadeGood].Length > 0) {

					m_TrueCourseDegrees = Double.Parse(fields[(int)RMCFields.TrackMadeGood], this.m_ENUSCulture);
				}

				if (fields[(int)RMCFields.MagVariation].Length > 0) {

					m_MagneticVariationDegrees = Double.Parse(fields[(int)RMCFields.MagVariation], this.m_ENUSCulture);

					if (fields[(int)RMCFields.MagVarDir].Length > 0) {

						// Variation west of true is stored as a negative number; its sign later
						// chooses E or W when writing.
						if (!fields[(int)RMCFields.MagVarDir].Equals(LONG_POSITIVE)) {

							m_MagneticVariationDegrees = -m_MagneticVariationDegrees;
						}
					}
				}
				else {
					m_MagneticVariationDegrees = double.NaN;
				}


				if (fields.Length > (int)RMCFields.Mode && fields[(int)RMCFields.Mode].Length > 0) {
					m_Mode = fields[(int)RMCFields.Mode];
				}
			}
		}
		#endregion
		#region public override methods
		/// <summary>
		/// Returns the cached string when present, which after FromString is the exact input text,
		/// not a rebuilt one.
		/// </summary>
		public override string ToString() {

			if (m_NMEAString == null) {

				StringBuilder NMEAString = new StringBuilder();

				// Append Packet Type - "GPRMC"
				NMEAString.Append(m_Type);
				NMEAString.Append(NMEA_SEPERATOR);

				// Append UTC Timestamp - "hhmmss.ff"
				NMEAString.Append(m_Timestamp.ToString(TIME_FORMAT));
				NMEAString.Append(NMEA_SEPERATOR);

				// Append Status - "A" - Active, "V"- Void
				if (m_Active) {
					NMEAString.Append(STATUS_ACTIVE);
				}
				else {
					NMEAString.Append(STATUS_VOID);
				}
				NMEAString.Append(NMEA_SEPERATOR);


				// Latitude
				NMEAString.Append(LatitudeDecimalMinutesFromDecimal(m_Latitude));
				NMEAString.Append(NMEA_SEPERATOR);
				// Latitude Hemisphere - "N" or "S"
				if (m_Latitude >= 0) {
					NMEAString.Append(LAT_POSITIVE);
				}
				else {
					NMEAString.Append(LAT_NEGATIVE);
				}
				NMEAString.Append(NMEA_SEPERATOR);

				// Longitude - in "DDDmm.mmmmm" format.
				NMEAString.Append(LongitudeDecimalMinutesFromDecimal(m_Longitude));
				NMEAString.Append(NMEA_SEPERATOR);
				// Longitude Hemisphere "E" or "W"
				if (m_Longitude >= 0) {
					NMEAString.Append(LONG_POSITIVE);
				}
				else {
					NMEAString.Append(LONG_NEGATIVE);
				}
				NMEAString.Append(NMEA_SEPERATOR);

				// Craft Speed in Knots.
				NMEAString.Append(m_SpeedKnots.ToString(SPEED_KNOTS_FORMAT, this.m_ENUSCulture));
				NMEAString.Append(NMEA_SEPERATOR);

				// Craft Course in Degrees.
				NMEAString.Append(m_TrueCourseDegrees.ToString(TRUE_COURSE_FORMAT, this.m_ENUSCulture));
				NMEAString.Append(NMEA_SEPERATOR);


				// Timestamp date in "ddmmyy" format.
				NMEAString.Append(m_Timestamp.ToString(m_DateFormat));
				NMEAString.Append(NMEA_SEPERATOR);


				// Magnetic Variation Degree if available
				if (!double.IsNaN(m_MagneticVariationDegrees)) {

					// Variation is written unsigned; the direction field below carries the sign.
					double var = Math.Abs(m_MagneticVariationDegrees);
					NMEAString.Append(var.ToString(MAGNETIC_VARIATION_FORMAT, this.m_ENUSCulture));

				}
				NMEAString.Append(NMEA_SEPERATOR);

				// Magnetic Variation Degree if available
				if (!double.IsNaN(m_MagneticVariationDegrees)) {
					if (m_MagneticVariationDegrees >= 0) {
						NMEAString.Append("E");
					}
					else {
						NMEAString.Append("W");
					}
				}
				else {
					// With no variation, the direction field is written as "E" only when
					// AddMagneticVar is set, leaving the value field empty.
					if (m_AddMagneticVar) {
						NMEAString.Append(LONG_POSITIVE);
					}
				}
				/// Optional NMEA Mode type
				if (m_ModeAvailable) {
					NMEAString.Append(NMEA_SEPERATOR);
					/// Available modes are MODE_AUTONOMOUS, MODE_DIFFERENTIAL or MODE_DATA_NOT_VALID
					NMEAString.Append(m_Mode);
				}

				/// Optional NMEA Check Sum
				if (m_Checksum) {
					// The separator is appended before the checksum is computed because
					// getChecksum stops at the first '*'.
					NMEAString.Append(CHECK_SUM_SEPERATOR);
					/// Computed from entire NMEA String so far
					string Checksum = getChecksum(NMEAString.ToString());
					NMEAString.Append(Checksum);
				}

				// Put it all together in one string.
				m_NMEAString = NMEAString.ToString();
			}
			return m_NMEAString;

		}
		#endregion
		#region Public Properties
		/// <summary>
		/// m_NMEAString Property.
		/// </summary>
		[XmlIgnore]
		public string NMEAString {
			// Reading rebuilds and caches the text when any property has changed since the last
			// build.
			get {
				return ToString();
			}
			set {
				FromString(value);
			}
		}
		/// <summary>
		/// m_Timestamp Property.
		/// </summary>
		public DateTime Timestamp {
			get {
				return m_Timestamp;
			}
			set {
				m_Timestamp = value;
				m_NMEAString = null;
			}
		}
		/// <summary>
		/// m_Active Property.
		/// </summary>
		public bool Active {
			get {
				return m_Active;
			}
			set {
				m_Active = value;
				m_NMEAString = null;
			}
		}
		/// <summary>
		/// m_Latitude Property.
		/// </summary>
		public double Latitude {
			get {
				return m_Latitude;
			}
			set {
				m_Latitude = value;
				m_NMEAString = null;
			}
		}
		/// <summary>
		/// m_Longitude Property.
		/// </summary>
		public double Longitude {
			get {
				return m_Longitude;
			}
			set {
				m_Longitude = value;
				m_NMEAString = null;
			}
		}
		/// <summary>
		/// m_SpeedKnots Property.
		/// </summary>
		public double SpeedKnots {
			get {
				return m_SpeedKnots;
			}
			set {
				m_SpeedKnots = value;
				m_NMEAString = null;
			}
		}
		/// <summary>
		/// m_TrueCourseDegrees Property.
		/// </summary>
		public double TrueCourseDegrees {
			get {
				return m_TrueCourseDegrees;
			}
			set {
				m_TrueCourseDegrees = value;
				m_NMEAString = null;
			}
		}
		/// <summary>
		/// m_MagneticVariationDegrees Property.
		/// </summary>
		public double MagneticVariationDegrees {
			get {
				return m_MagneticVariationDegrees;
			}
			set {
				m_MagneticVariationDegrees = value;
				m_NMEAString = null;
			}
		}
		/// <summary>
		/// m_Mode Property.
		/// </summary>
		public string Mode {
			get {
				return m_Mode;
			}
			set {
				m_Mode = value;
				m_NMEAString = null;
			}
		}
		/// <summary>
		/// m_Type Property.
		/// </summary>
		public string Type {
			get {
				return m_Type;
			}
			set {
				m_Type = value;
				m_NMEAString = null;
			}
		}
		/// <summary>
		/// m_DateFormat Property.
		/// </summary>
		public string DateFormat {
			get {
				return m_DateFormat;
			}
			set {
				m_DateFormat = value;
				m_NMEAString = null;
			}
		}
		/// <summary>
		/// m_Checksum Property.
		/// </summary>
		public bool Checksum {
			get {
				return m_Checksum;
			}
			set {
				m_Checksum = value;
				m_NMEAString = null;
			}

		}
		/// <summary>
		/// ModeAvailable Property.
		/// </summary>
		public bool ModeAvailable {
			get {
				return m_ModeAvailable;
			}
			set {
				m_ModeAvailable = value;
				m_NMEAString = null;
			}
		}
		/// <summary>
		/// AddMagneticVar Property.
		/// </summary>
		public bool AddMagneticVar {
			get {
				return m_AddMagneticVar;
			}
			set {
				m_AddMagneticVar = value;
				m_NMEAString = null;
			}
		}
		#endregion

		#region Protected members

		/// <summary>
		/// Splits "DDDmm.mmmm" at the dot; the last two digits before it are whole minutes and the
		/// rest are degrees. Example: "4807.038" gives 48 + 7.038/60 = 48.1173. Input with no dot
		/// throws on fields[1].
		/// </summary>
		protected double DecimalFromDegreesDecimalMinutes(string Input) {

			string[] fields = Input.Split(dotSep);

			int iLength = fields[0].Length;

			string sMinutes = fields[0].Substring((iLength - 2), 2) + "." + fields[1];
			string sDegrees = fields[0].Substring(0, (iLength - 2));

			double dMinutes = Double.Parse(sMinutes, this.m_ENUSCulture);
			dMinutes /= 60;

			double dDegrees = Double.Parse(sDegrees, this.m_ENUSCulture) + dMinutes;
			return dDegrees;
		}
		/// <summary>
		/// Takes a decimal and converts to NMEA Decimal Minutes format - with no sing, "DDmm.mmmmm"
		/// </summary>
		/// <param name="dInput">Decimal point value to be converted</param>
		/// <returns>Latitude only in "DDmm.mmmmm" format.</returns>
		protected string LatitudeDecimalMinutesFromDecimal(double dInput) {

			// get absolute value and drop sign for string processing
			dInput = Math.Abs(dInput);

			// Casting truncates toward zero; the sign was removed above so this is the floor.
			int iDegrees = (int)dInput; // take only the integer portion Degree part
			// only take fraction portion.
			double temp = dInput - (double)iDegrees;
			// Convert fraction portion of Degree to Decimal Minutes
			temp *= 60;

			// Create string of degrees followed by decimal minutes. DDmm.mmmmm
			string sOutput = string.Format("{0}{1}", iDegrees.ToString(LATITUDE_DEGREE_FORMAT),
				temp.ToString(LATITUDE_DECIMAL_FORMAT, this.m_ENUSCulture));

			// Example: 48.1173 gives "48" + "07.03800" = "4807.03800". Rounding can produce
			// "60.00000" minutes for values just under a whole degree.
			return sOutput;
		}
		/// <summary>
		/// Takes a decimal and converts to NMEA Decimal Minutes format - with no sing, "DDDmm.mmmmm"
		/// </summary>
		/// <param name="dInput">Decimal point value to be converted</param>
		/// <returns>Longitude only in "DDDmm.mmmmm" format.</returns>
		protected string LongitudeDecimalMinutesFromDecimal(double dInput) {

			// get absolute value and drop sign for string processing
			dInput = Math.Abs(dInput);

			int iDegrees = (int)dInput; // take only the integer portion Degree part
			// only take fraction portion.
			double temp = dInput - (double)iDegrees;
			// Convert fraction portion of Degree to Decimal Minutes
			temp *= 60;

			// Create string of degrees followed by decimal minutes. DDDmm.mmmmm
			string sOutput = string.Format("{0}{1}", iDegrees.ToString(LONGITUDE_DEGREE_FORMAT),
				temp.ToString(LONGITUDE_DECIMAL_FORMAT, this.m_ENUSCulture));

			return sOutput;
		}
		/// <summary>
		/// Sets all member variables to they default states.
		/// </summary>
		protected void InitFields() {

			m_NMEAString = null;
			m_Type = string.Empty;

			m_Active = false;

			m_Latitude = 0;
			m_Longitude = 0;
			m_SpeedKnots = 0;
			m_TrueCourseDegrees = 0;

			m_MagneticVariationDegrees = double.NaN;

			m_Mode = string.Empty;
			// Dates are written with two-digit years unless DateFormat is changed.
			m_DateFormat = DEFAULT_DATE_FORMAT;
			m_Checksum = false;
			// Mode is written by default, giving the 13-field form that FromString accepts.
			m_ModeAvailable = true;

			m_AddMagneticVar = false;
		}
		#endregion
		#region Private methods

		/// <summary>
		/// Retrieves the NMEA checksum value from the passed in NMEA String.
		/// </summary>
		/// <param name="sentence">NMAE string for which you need a check sum.</param>
		/// <returns>The NMEA check sum as hex string. </returns>
		private static string getChecksum(string sentence) {
			// XOR of every character strictly between '$' and '*'. When there is no '$', IndexOf
			// returns -1 and the sum starts at the first character.
			int checksum = Convert.ToByte(sentence[sentence.IndexOf('$') + 1]);
			for (int i = (sentence.IndexOf('$') + 2); i < sentence.IndexOf('*'); i++) {
				checksum ^= Convert.ToByte(sentence[i]);
			}
			// Two uppercase hex digits, e.g. 10 becomes "0A".
			return checksum.ToString(CHECK_SUM_FORMAT);	// hex{0:X}
		}
		#endregion

		/// <summary>
		/// Positions after splitting with the checksum text removed; Mode is the last field, so
		/// LastEntry equals the expected field count.
		/// </summary>
		protected enum RMCFields {
			Type = 0,
			Time = 1,
			Status = 2,
			Latitude = 3,
			LatDir = 4,
			Longitude = 5,
			LongDir = 6,
			SpeedOverGround = 7,
			TrackMadeGood = 8, // in degrees true
			Date = 9,
			MagVariation = 10,
			MagVarDir = 11,
			Mode = 12,
			LastEntry = 13

		}

	}
}
