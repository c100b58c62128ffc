/*
 * Parses one comma-separated RMC position sentence into typed fields and builds such a sentence
 * back from those fields. FromString splits the text, checks the part count, keeps the raw text,
 * and fills in time, status, position, speed, course, magnetic variation and mode, converting
 * degrees-and-minutes coordinates to signed decimal degrees. ToString returns the cached text when
 * there is one. Otherwise it rebuilds the sentence from the fields, optionally adds a mode part
 * and an XOR checksum, and caches the result. Every property setter clears that cache, so a change
 * made after parsing, or after an earlier ToString, shows up in the next output.
 */
using System;
using System.Text;
using System.Globalization;
using System.Xml.Serialization;

namespace GarleNex
{
    /// <summary>
    /// An instance starts from the InitFields defaults, and parsing overwrites only the fields
    /// whose parts are non-empty, so a sparse or rejected sentence leaves defaults or earlier
    /// values in place.
    /// </summary>
    public class NmeaRmcPacket
    {
        #region Protected Constants
        /// <summary>
        /// These are field positions after splitting on ',' and '*'. LastEntry is the part count
        /// once any checksum suffix is dropped, 13 parts, and a sentence with a checksum but
        /// without the Mode field has one part fewer.
        /// </summary>
        protected enum RMCFields 
        {
            Type=0,
            Time,
            Status,
            Latitude,
            LatDir,
            Longitude,
            LongDir,
            SpeedOverGround,
            TrackMadeGood,
            Date,
            MagVariation,
            MagVarDir,
            Mode,
            LastEntry
        };

        /// <summary>
        /// Parsing treats only the exact text "A" as active; any other non-empty status, not only
        /// "V", reads as void.
        /// </summary>
        protected const string STATUS_ACTIVE = "A";
        protected const string STATUS_VOID   = "V";

        /// <summary>
        /// Parsing negates latitude unless its direction is exactly "N", and negates longitude and
        /// magnetic variation unless theirs is exactly "E". An empty direction leaves the value
        /// positive.
        /// </summary>
        public const string LAT_POSITIVE = "N";
        public const string LAT_NEGATIVE = "S";
        public const string LONG_POSITIVE = "E";
        public const string LONG_NEGATIVE = "W";

        protected const string MODE_AUTONOMOUS    = "A";
        protected const string MODE_DIFFERENTIAL  = "D";
        protected const string MODE_DATA_NOT_VALID = "N";

        /// <summary>
        /// Used only for output, which always writes two fraction digits; parsing builds its own
        /// pattern with one 'f' per fraction digit found.
        /// </summary>
        protected const string TIME_FORMAT              = "HHmmss.ff";
        protected const string WHOLE_TIME_FORMAT        = "HHmmss";
        protected const string FRACTION_SECOND_SEPERATOR = ".";
        protected const string FRACTION_SECOND_INDICATOR = "f";
        /// <summary>
        /// Default for DateFormat. When parsing, an eight-character date part uses the
        /// four-digit-year pattern instead, while output always uses DateFormat.
        /// </summary>
        protected const string DEFAULT_DATE_FORMAT = "ddMMyy";
        protected const string FOUR_YEAR_DATE_FORMAT = "ddMMyyyy";

        /// <summary>
        /// Type given to packets built with the parameterless constructor; a parsed sentence takes
        /// its type from part 0 instead.
        /// </summary>
        protected const string DATE_TYPE  = "RMC";

        protected const string NMEA_SEPERATOR = ",";

        /// <summary>
        /// Speed and variation are written with three decimals and course with two; '#' places drop
        /// leading zeros, so 5.5 knots becomes 5.500.
        /// </summary>
        protected const string SPEED_KNOTS_FORMAT   = "##0.000";
        protected const string TRUE_COURSE_FORMAT   = "###0.00";
        protected const string MAGNETIC_VARIATION_FORMAT = "##0.000";

        protected const string CHECK_SUM_SEPERATOR = "*";

        protected const string DECIMAL_DEGREE_SEPERATOR  = ".";
        /// <summary>
        /// Degrees are zero-padded to two digits for latitude and three for longitude, and minutes
        /// to two integer and five fraction digits, giving ddmm.mmmmm and dddmm.mmmmm.
        /// </summary>
        protected const string LATITUDE_DEGREE_FORMAT    = "00";
        protected const string LATITUDE_DECIMAL_FORMAT   = "00.00000";
        protected const string LONGITUDE_DEGREE_FORMAT   = "000";
        protected const string LONGITUDE_DECIMAL_FORMAT  = "00.00000";

        /// <summary>
        /// Two uppercase hexadecimal digits.
        /// </summary>
        protected const string CHECK_SUM_FORMAT = "X2";
        #endregion

        #region Private Fields
        /// <summary>
        /// Cached sentence text. A successful FromString or a ToString sets it; InitFields and
        /// every setter clear it. Null means ToString must rebuild it from the fields.
        /// </summary>
        private string m_NMEAString;
        private string m_Type;
        private DateTime m_Timestamp;
        private bool m_Active;
        private double m_Latitude;
        private double m_Longitude;
        private double m_SpeedKnots;
        private double m_TrueCourseDegrees;
        /// <summary>
        /// NaN means no variation is known, and ToString then writes both variation parts empty.
        /// </summary>
        private double m_MagneticVariationDegrees;
        private string m_Mode;
        private string m_DateFormat;
        /// <summary>
        /// These three only shape text built by ToString; FromString neither reads nor sets them.
        /// </summary>
        private bool m_Checksum;
        private bool m_ModeAvailable;
        private bool m_AddMagneticVar;
        #endregion

        #region Protected Fields
        /// <summary>
        /// Splitting on '*' as well as ',' puts the checksum into a final part of its own, which
        /// FromString drops.
        /// </summary>
        protected char[]       commaSep = { ',', '*' };
        protected char[]       dotSep = { '.' };
        /// <summary>
        /// All number parsing and formatting uses this culture, so '.' is the decimal separator
        /// whatever the machine's culture is.
        /// </summary>
        protected CultureInfo  m_ENUSCulture = new CultureInfo("en-US");
        #endregion

        #region Constructor
        public NmeaRmcPacket()
        {
            InitFields();
            m_Type = DATE_TYPE;
        }

        /// <summary>
        /// A null, empty or rejected string leaves the InitFields defaults, including an empty Type
        /// and no cached text.
        /// </summary>
        public NmeaRmcPacket(string rawPacket)
        {
            InitFields();
            FromString(rawPacket);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Fields whose part is empty keep their previous values, except magnetic variation, which
        /// becomes NaN. A rejected packet is logged and changes no field.
        /// </summary>
        public void FromString(string rawPacket)
        {
            if(String.IsNullOrEmpty(rawPacket))
            {
                SOLBENIAPlugIn.Log.AppendLineToLog("NmeaRmcPacket.FromString packet format error: Null or Empty");
                return;
            }
            
            string[] parts = rawPacket.Split(commaSep);
            // Any '*' counts as a checksum marker; the checksum value itself is not compared with
            // the content.
            bool bChecksum = rawPacket.IndexOf(CHECK_SUM_SEPERATOR[0]) >= 0;
            if (bChecksum)
            {
                // Example: a full sentence with mode and checksum splits into 14 parts, and
                // dropping the checksum part leaves the 13 that LastEntry expects.
                Array.Resize(ref parts, parts.Length - 1);
            }
            // A sentence without the Mode field is taken only when it carries a checksum.
            if (parts.Length != (int)RMCFields.LastEntry && !(bChecksum && parts.Length == (int)RMCFields.Mode))
            {
                SOLBENIAPlugIn.Log.AppendLineToLog("NmeaRmcPacket.FromString packet format error: " + rawPacket);
                return;
            }
            // Because the raw text is kept, ToString returns it unchanged until a setter clears
            // it, so Checksum, ModeAvailable and DateFormat do not alter a parsed packet's output.
            m_NMEAString = rawPacket;
            //-----------------------------------------
            //The message ID
            //GPRMC message format
            if(parts[(int)RMCFields.Type].Length > 0)
            {
                m_Type = parts[(int)RMCFields.Type];
            }
            //-----------------------------------------
            //The date followed by the time
            string PacketToken = string.Empty;
            string Format      = string.Empty;
            // The date goes first so that the token and the pattern line up. For example, date
            // 230394 and time 123519 give token 230394123519, parsed with ddMMyyHHmmss.
            if (parts[(int)RMCFields.Date].Length > 0)
            {
                PacketToken = PacketToken + parts[(int)RMCFields.Date];
                if (PacketToken.Length == 8)
                {
                    Format = Format + FOUR_YEAR_DATE_FORMAT;
                }
                else
                {
                    Format = Format + m_DateFormat;
                }
                    
            }
            if (parts[(int)RMCFields.Time].Length > 0)
            {
                PacketToken = PacketToken + parts[(int)RMCFields.Time];
                if (PacketToken.IndexOf(FRACTION_SECOND_SEPERATOR[0]) < 0)
                {
                    Format = Format + WHOLE_TIME_FORMAT;
                }
                else
                {
                    // Example: time 123519.25 has two digits after the last '.', so the pattern
                    // gains HHmmss. followed by ff.
                    Format = Format + WHOLE_TIME_FORMAT + ".";// HHmmss.";
                    int SeperatorLoc = PacketToken.LastIndexOf(FRACTION_SECOND_SEPERATOR[0]);
                    int NumFSecChars = PacketToken.Length - SeperatorLoc - 1;
                    for (int i = 0; i < NumFSecChars; i++)
                    {
                        Format += FRACTION_SECOND_INDICATOR;
                    }
                }
            }
            // With neither a date nor a time part, the timestamp keeps its previous value.
            if (PacketToken.Length > 0)
            {
                m_Timestamp = DateTime.ParseExact(PacketToken, Format, null);
            }
            //-----------------------------------------
            //Status (A = active, V = void)
            if (parts[(int)RMCFields.Status].Length > 0)
            {
                m_Active = (parts[(int)RMCFields.Status].Equals(STATUS_ACTIVE));
            }
            //-----------------------------------------
            //Latitude + N/S
            if (parts[(int)RMCFields.Latitude].Length > 0)
            {
                // Converts ddmm.mmmmm text to unsigned decimal degrees; the direction letter then
                // supplies the sign.
                m_Latitude = DecimalFromDegreesDecimalMinutes(parts[(int)RMCFields.Latitude]);
                if (parts[(int)RMCFields.LatDir].Length > 0)
                {
                    if (!(parts[(int)RMCFields.LatDir].Equals(LAT_POSITIVE)))
                    {
                        m_Latitude = -m_Latitude;
                    }
                }
            }
            //-----------------------------------------
            //Longitude + E/W
            if (parts[(int)RMCFields.Longitude].Length > 0)
            {
                m_Longitude = DecimalFromDegreesDecimalMinutes(parts[(int)RMCFields.Longitude]);
                if (parts[(int)RMCFields.LongDir].Length > 0)
                {
                    if (!(parts[(int)RMCFields.LongDir].Equals(LONG_POSITIVE)))
                    {
                        m_Longitude = -m_Longitude;
                    }
                }
            }
            //-----------------------------------------
            //Course Speed in knots
            if (parts[(int)RMCFields.SpeedOverGround].Length > 0)
            {        
                m_SpeedKnots = double.Parse(parts[(int)RMCFields.SpeedOverGround], m_ENUSCulture);
            }
            //-----------------------------------------
            //Course
            //The course over true ground in Degrees
            if (parts[(int)RMCFields.TrackMadeGood].Length > 0)
            {
                m_TrueCourseDegrees = double.Parse((parts[(int)RMCFields.TrackMadeGood]), m_ENUSCulture);
            }
            //-----------------------------------------
            //Magnetic variation Degrees
            if (parts[(int)RMCFields.MagVariation].Length > 0)
            {
                m_MagneticVariationDegrees = double.Parse(parts[(int)RMCFields.MagVariation], m_ENUSCulture);
                if (parts[(int)RMCFields.MagVarDir].Length > 0)
                {
                    if (!(parts[(int)RMCFields.MagVarDir].Equals(LONG_POSITIVE)))
                    {
                        m_MagneticVariationDegrees = -m_MagneticVariationDegrees;
                    }
                }
            }
            else
            {
                // An absent variation is stored as NaN, never 0, so ToString can leave the
                // variation parts empty.
                m_MagneticVariationDegrees = double.NaN;
            }
            //-----------------------------------------
            //Last char (mode)
            if (parts.Length > (int)RMCFields.Mode && parts[(int)RMCFields.Mode].Length > 0)
            {
                m_Mode = parts[(int)RMCFields.Mode];
            }
        }

        /// <summary>
        /// Builds text only when no cached text exists. Fields are written in RMC order, with each
        /// coordinate as unsigned degrees and minutes followed by its hemisphere letter.
        /// </summary>
        public override string ToString()
        {
            if (m_NMEAString == null)
            {
                StringBuilder sb;
                sb = new StringBuilder();

                sb.Append(m_Type);
                sb.Append(NMEA_SEPERATOR);
                // Date and time both come from Timestamp; for example, 12:35:19.25 is written as
                // 123519.25.
                sb.Append(m_Timestamp.ToString(TIME_FORMAT));
                sb.Append(NMEA_SEPERATOR);
                if (m_Active)
                {
                    sb.Append(STATUS_ACTIVE);
                }
                else
                {
                    sb.Append(STATUS_VOID);
                }
                sb.Append(NMEA_SEPERATOR);
                //convert Latitude into "Degrees decimal minutes"
                sb.Append(LatitudeDecimalMinutesFromDecimal(m_Latitude));
                sb.Append(NMEA_SEPERATOR);
                // Zero counts as north here, and as east for longitude below.
                if (m_Latitude >= 0)
                {
                    sb.Append(LAT_POSITIVE);
                }
                else
                {
                    sb.Append(LAT_NEGATIVE);
                }
                sb.Append(NMEA_SEPERATOR);
                //convert Longitude into "Degrees decimal minutes"
                sb.Append(LongitudeDecimalMinutesFromDecimal(m_Longitude));
                sb.Append(NMEA_SEPERATOR);
                if (m_Longitude >= 0)
                {
                    sb.Append(LONG_POSITIVE);
                }
                else
                {
                    sb.Append(LONG_NEGATIVE);
                }
                sb.Append(NMEA_SEPERATOR);
                // Speed, course, and variation are formatted with en-US, like parsing, so the
                // decimal separator never breaks the comma-separated format.
                sb.Append(m_SpeedKnots.ToString(SPEED_KNOTS_FORMAT, m_ENUSCulture));
                sb.Append(NMEA_SEPERATOR);
                sb.Append(m_TrueCourseDegrees.ToString(TRUE_COURSE_FORMAT, m_ENUSCulture));
                sb.Append(NMEA_SEPERATOR);
                sb.Append(m_Timestamp.ToString(m_DateFormat));
                sb.Append(NMEA_SEPERATOR);

                // The magnitude goes in the value part and the sign becomes the E/W letter. NaN
                // leaves both parts empty, except that AddMagneticVar puts "E" in the direction
                // part.
                if (!double.IsNaN(m_MagneticVariationDegrees))
                {
                    double AbsVariation = Math.Abs(m_MagneticVariationDegrees);
                    sb.Append(AbsVariation.ToString(MAGNETIC_VARIATION_FORMAT, m_ENUSCulture));
                }
                sb.Append(NMEA_SEPERATOR);
                if (!double.IsNaN(m_MagneticVariationDegrees))
                {
                    if (m_MagneticVariationDegrees >= 0)
                    {
                        sb.Append(LONG_POSITIVE);
                    }
                    else
                    {
                        sb.Append(LONG_NEGATIVE);
                    }
                }
                else if (m_AddMagneticVar == true)
                {
                    sb.Append(LONG_POSITIVE);
                }


                // Mode defaults to an empty string, so a built packet with ModeAvailable still
                // true ends in a trailing comma.
                if (m_ModeAvailable == true)
                {
                    sb.Append(NMEA_SEPERATOR);
                    sb.Append(m_Mode);
                }

                if (m_Checksum == true)
                {
                    // The '*' must be appended before the sum is computed, because getChecksum
                    // stops at the first '*'.
                    sb.Append(CHECK_SUM_SEPERATOR);
                    string Sum = getChecksum(sb.ToString());
                    sb.Append(Sum);
                }
                m_NMEAString = sb.ToString();
            }
            return m_NMEAString;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Hidden from XmlSerializer. Reading it may build and cache the text; setting it runs
        /// FromString, so a rejected value leaves the earlier fields and cache in place.
        /// </summary>
        [XmlIgnore]
        public string NMEAString
        {
            get { return ToString(); }
            set { FromString(value); }
        }
        /// <summary>
        /// Like every setter below, this clears the cache so that the next ToString rebuilds the
        /// text from the fields.
        /// </summary>
        public DateTime Timestamp
        {
            get { return (m_Timestamp); }
            set 
            {
                m_Timestamp = value;
                m_NMEAString = null;
            }
        }
        public bool Active
        {
            get { return (m_Active); }
            set 
            {
                m_Active = value;
                m_NMEAString = null;
            }
        }
        public double Latitude
        {
            get { return (m_Latitude); }
            set 
            {
                m_Latitude = value;
                m_NMEAString = null;
            }
        }

        public double Longitude
        {
            get { return (m_Longitude); }
            set 
            {
                m_Longitude = value;
                m_NMEAString = null;
            }
        }

        public double SpeedKnots
        {
            get { return (m_SpeedKnots); }
            set 
            {
                m_SpeedKnots = value;
                m_NMEAString = null;
            }
        }

        public double TrueCourseDegrees
        {
            get { return (m_TrueCourseDegrees); }
            set 
            {
                m_TrueCourseDegrees = value;
                m_NMEAString = null;
            }
        }

        public double MagneticVariationDegrees
        {
            get { return (m_MagneticVariationDegrees); }
            set 
            {
                m_MagneticVariationDegrees = value;
                m_NMEAString = null;
            }
        }

        public string Mode
        {
            get { return (m_Mode); }
            set 
            {
                m_Mode = value;
                m_NMEAString = null;
            }
        }

        public string Type
        {
            get { return (m_Type); }
            set 
            {
                m_Type = value;
                m_NMEAString = null;
            }
        }

        /// <summary>
        /// Pattern used for the date part of built text; when parsing, it is used only for date
        /// parts that are not eight characters long.
        /// </summary>
        public string DateFormat
        {
            get { return (m_DateFormat); }
            set 
            {
                m_DateFormat = value;
                m_NMEAString = null;
            }
        }

        public bool Checksum
        {
            get { return (m_Checksum); }
            set 
            {
                m_Checksum = value;
                m_NMEAString = null;
            }
        }

        public bool ModeAvailable
        {
            get { return (m_ModeAvailable); }
            set 
            {
                m_ModeAvailable = value;
                m_NMEAString = null;
            }
        }

        public bool AddMagneticVar
        {
            get { return (m_AddMagneticVar); }
            set 
            {
                m_AddMagneticVar = value;
                m_NMEAString = null;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The two digits before '.' are minutes and everything earlier is degrees. For example,
        /// 4807.038 gives 48 + 07.038/60 = 48.1173, and 01131.000 gives 11 + 31/60 ≈ 11.51667. The
        /// input needs a '.' with at least two digits before it, and the result is unsigned.
        /// </summary>
        protected double DecimalFromDegreesDecimalMinutes(string Input)
        {
            string[] splits = Input.Split(dotSep);
            int dIndex = splits[0].Length;
            string MinutesDecimal = splits[0].Substring(dIndex - 2, 2) + "." + splits[1];
            string DegreeString = splits[0].Substring(0, dIndex - 2);

            double Minutes = double.Parse(MinutesDecimal, m_ENUSCulture);
            Minutes /= 60.0;

            double Result = double.Parse(DegreeString, m_ENUSCulture);
            Result += Minutes;

            return Result;
        }
        /// <summary>
        /// Inverse of the parse. For 48.1173, the degrees are 48 and the minutes are 0.1173 × 60 =
        /// 7.038, written as 4807.03800. The sign is dropped because the hemisphere letter carries
        /// it.
        /// </summary>
        protected string LatitudeDecimalMinutesFromDecimal(double dInput)
        {
            dInput = Math.Abs(dInput);
            int iDegree = (int)dInput;
            double dMinutes = dInput - iDegree;
            dMinutes *= 60;
            string Output = string.Format("{0}{1}", iDegree.ToString(LATITUDE_DEGREE_FORMAT), dMinutes.ToString(LATITUDE_DECIMAL_FORMAT, m_ENUSCulture));
            return Output;
        }

        /// <summary>
        /// Same as the latitude form but with three-digit degrees; for example, 11.5 gives
        /// 01130.00000.
        /// </summary>
        protected string LongitudeDecimalMinutesFromDecimal(double dInput)
        {
            dInput = Math.Abs(dInput);
            int iDegree = (int)dInput;
            double dMinutes = dInput - iDegree;
            dMinutes *= 60;
            string Output = string.Format("{0}{1}", iDegree.ToString(LONGITUDE_DEGREE_FORMAT), dMinutes.ToString(LONGITUDE_DECIMAL_FORMAT, m_ENUSCulture));
            return Output;
        }

        /// <summary>
        /// Resets every field. ModeAvailable starts true and magnetic variation starts as NaN, so a
        /// fresh packet writes a mode part and empty variation parts.
        /// </summary>
        protected void InitFields()
        {
            m_NMEAString               = null;
            m_Type                     = string.Empty;
            m_Active                   = false;
            m_Latitude                 = 0.0;
            m_Longitude                = 0.0;
            m_SpeedKnots               = 0.0;
            m_TrueCourseDegrees        = 0.0;
            m_MagneticVariationDegrees = double.NaN;
            m_Mode                     = string.Empty;
            m_DateFormat               = DEFAULT_DATE_FORMAT;
            m_Checksum                 = false;
            m_ModeAvailable            = true;
            m_AddMagneticVar           = false;
        }

        /// <summary>
        /// XORs the character codes strictly between the first '$' and the first '*', and returns
        /// the result as two uppercase hex digits. With no '$', IndexOf returns -1, so the run
        /// starts at the first character. With no '*', only that first character is counted.
        /// </summary>
        private static string getChecksum(string sentence)
        {
            int check = Convert.ToByte(sentence[(sentence.IndexOf('$') + 1)]);
            for (int x = sentence.IndexOf('$') + 2; x < sentence.IndexOf('*'); x++)
            {
                check = check ^ Convert.ToByte(sentence[x]);
            }
            return (check.ToString(CHECK_SUM_FORMAT));
        }

        #endregion
    }
}
