/*
 * Wraps one SAReport and exposes its position, heading, identity and alert state as read-only
 * properties. It also keeps state of its own for drawing: a type, screen coordinates, a dirty flag
 * and a received time. Latitude, longitude and heading are read from the report's RMC data on
 * every access, so they follow whatever that report currently holds. The grid reference string is
 * cached against the coordinates it was computed for, so repeated reads of an unmoved dot reuse a
 * non-empty result instead of calling the converter again.
 */
using System;
using GarleNex;
using Tools;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace GarleNex
{
    public class Dot
    {
        #region private fields
        /// <summary>
        /// Every position, identity and alert property reads through this report; the parameterless
        /// constructor gives it a fresh SAReport rather than leaving it null.
        /// </summary>
        protected SAReport m_SAData;
        private DotType m_dtType;
        //we store our own cartesian coords
        private Point m_pCartesianCoords;
        /// <summary>
        /// Starts true for a new dot; nothing in this class clears it, so only callers change it
        /// through Dirty.
        /// </summary>
        private bool m_bDirty = true;
        /// <summary>
        /// Stays DateTime.MinValue until a caller assigns ReceivedTime.
        /// </summary>
        private DateTime m_dtReceivedTime = DateTime.MinValue;
        protected string m_sMGRSString = string.Empty;
        /// <summary>
        /// NaN compares unequal to every double, NaN included, so the first MGRSString read always
        /// runs the converter.
        /// </summary>
        private double m_dMGRSLatitude = double.NaN;
        private double m_dMGRSLongitude = double.NaN;

        #endregion
        #region constructors
        public Dot(SAReport sa)
        {
            m_SAData = sa;
        }
        public Dot()
        {
            m_SAData = new SAReport();
        }

        #endregion
        #region properties
        public DotType DOTType
        {
            get
            {
                return m_dtType;
            }
            set
            {
                m_dtType = value;
            }
        }
        /// <summary>
        /// internal cartesian coords for our own drawing.
        /// </summary>
        public Point CartesianCoords
        {
            get
            {
                return m_pCartesianCoords;
            }
            set
            {
                m_pCartesianCoords = value;
            }
        }
        /// <summary>
        /// Returns the report's timestamp itself, not an elapsed duration.
        /// </summary>
        public DateTime Age
        {
            get
            {
                return m_SAData.Timestamp;
            }
        }
        public DateTime ReceivedTime
        {
            get
            {
                return m_dtReceivedTime;
            }
            set
            {
                m_dtReceivedTime = value;
            }
        }
        public bool Dirty
        {
            get
            {
                return m_bDirty;
            }
            set
            {
                m_bDirty = value;
            }
        }
        /// <summary>
        /// A fixed value, independent of the report.
        /// </summary>
        public double Accuracy
        {
            get
            {
                return 100.0;
            }
        }
        public double Latitude
        {
            get
            {
                return m_SAData.NmeaRmc.Latitude;
            }
        }
        public double Longitude
        {
            get
            {
                return m_SAData.NmeaRmc.Longitude;
            }
        }
        public double Heading
        {
            get
            {
                return m_SAData.NmeaRmc.TrueCourseDegrees;
            }
        }
        public string UniqueID
        {
            get
            {
                return m_SAData.UnitIdentifier;
            }
        }
        public bool BeaconActivated
        {
            get
            {
                // Any nonzero Alerts value, with any bit set, counts as activated.
                return (m_SAData.Alerts == 0) ? false : true;
            }
        }
        public string NMEAString
        {
            get
            {
                return m_SAData.NmeaRmcString;
            }
        }
        public string MGRSString
        {
            get
            {
                // The grid reference is cached and recomputed when the position changes, and an
                // empty result from the converter is retried on every read.
                double dLatitude = Latitude;
                double dLongitude = Longitude;
                // Example: after a read at 10.0, 20.0, another read at the same position returns
                // the cached text, and a change in either value recomputes it. If the report
                // yields a NaN coordinate, the comparison is always unequal, so the converter runs
                // on every read.
                if (string.IsNullOrEmpty(m_sMGRSString) || dLatitude != m_dMGRSLatitude || dLongitude != m_dMGRSLongitude)
                {
                    m_sMGRSString = MGRSConverter.MGRSConverterSingleton.GetMGRSCoordinates(dLatitude, dLongitude);
                    m_dMGRSLatitude = dLatitude;
                    m_dMGRSLongitude = dLongitude;
                }

                return m_sMGRSString;
            }
        }
        /// <summary>
        /// Is this SA Report active, i.e. receiving updates to position?  
        /// </summary>
        public bool Active
        {
            get
            {
                // Both conditions are needed: a timestamp that has been set and the RMC active
                // flag.
                return m_SAData.NmeaRmc.Timestamp != DateTime.MinValue && m_SAData.NmeaRmc.Active;
            }
            set
            {
                // Only false is passed to the report; assigning true does nothing, so this
                // property can deactivate a dot but not reactivate it.
                if (!value)
                    m_SAData.NmeaRmc.Active = false;
            }
        }

        /// <summary>
        /// Role ID of the unit, an alternate unique identifier assigned to the unit
        /// </summary>
        public string RoleID
        {
            get
            {
                return m_SAData.RoleID;
            }
        }
        /// <summary>
        /// E.g. 1-64 CAV, Company A, Navy, AF
        /// </summary>
        public string EchelonID
        {
            get
            {
                return m_SAData.EchelonID;
            }
        }
        #endregion
    }
}
