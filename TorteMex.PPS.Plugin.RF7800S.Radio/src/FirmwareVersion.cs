/*
 * Holds a firmware version of major, minor and build numbers, none of which may be negative, with
 * named shared instances for known versions. Ordering and equality all go through CompareTo, which
 * turns major and minor into one decimal with ToDecimal, compares that, and falls back to the
 * build number on a tie. The == operator settles reference and null cases and otherwise defers to
 * CompareTo, and both Equals overloads defer to ==, so every comparison path agrees. ToString
 * prints minor and build as two digits and drops a zero build.
 */
using System;
using System.Globalization;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
	public class FirmwareVersion : IComparable<FirmwareVersion>, IEquatable<FirmwareVersion>
	{
		#region Constants
		public static FirmwareVersion Version4_41 = new FirmwareVersion(4, 41);
		public static FirmwareVersion Version4_42 = new FirmwareVersion(4, 42);
		public static FirmwareVersion Version6    = new FirmwareVersion(6, 0);
		public static FirmwareVersion Version7    = new FirmwareVersion(7, 0);
		public static FirmwareVersion RecoveryModeT1Key  = new FirmwareVersion(5, 0);
		public static FirmwareVersion RecoveryModeT2Key  = new FirmwareVersion(5, 1);
		public static FirmwareVersion RecoveryModeLRKey  = new FirmwareVersion(5, 2);
		public static FirmwareVersion DefaultVersion = new FirmwareVersion(0, 0);
		#endregion // Constants

		#region Protected Members
		protected int m_majorVersion;
		protected int m_minorVersion;
		protected int m_buildVersion;
		#endregion // Protected Members

		#region Constructor, Destructor, and Finalizer
		public FirmwareVersion()
			: this(0, 0, 0) { }


		public FirmwareVersion(FirmwareVersion other)
		{
			// Copies all three parts from another instance; a null source throws rather than
			// yielding a default version.
			if (other == null)
			{
				throw new ArgumentNullException("other");
			}

			m_majorVersion = other.m_majorVersion;
			m_minorVersion = other.m_minorVersion;
			m_buildVersion = other.m_buildVersion;
		}


		public FirmwareVersion(int majorVersion, int minorVersion)
			: this(majorVersion, minorVersion, 0) { }


		public FirmwareVersion(int majorVersion, int minorVersion, int buildVersion)
		{
			// Every part is checked before any field is set, so a rejected call leaves no partly
			// built object; the property setters apply the same non-negative rule.
			if (majorVersion < 0)
			{
				throw new ArgumentOutOfRangeException("majorVersion");
			}
			if (minorVersion < 0)
			{
				throw new ArgumentOutOfRangeException("minorVersion");
			}
			if (buildVersion < 0)
			{
				throw new ArgumentOutOfRangeException("buildVersion");
			}

			m_majorVersion = majorVersion;
			m_minorVersion = minorVersion;
			m_buildVersion = buildVersion;
		}
		#endregion // Constructor, Destructor, and Finalizer

		#region Operator Overloads & Overrides
		public override bool Equals(object o)
		{
			bool equal;
			if (o is FirmwareVersion)
			{
				equal = this == (FirmwareVersion)o;   /* Use the == operator */
			}
			else
			{
				equal = false;
			}

			return equal;
		}


		public override int GetHashCode()
		{
			// Packs the parts into one number, for example 4.41.0 gives ((4*100)+41)*1000+0 =
			// 441000.
			int hashCode = (((m_majorVersion * 100) + m_minorVersion) * 1000) + m_buildVersion;
			return hashCode;
		}


		public static bool operator ==(FirmwareVersion lhs, FirmwareVersion rhs)
		{
			// Two nulls are equal through the reference check and one null is unequal to anything,
			// so CompareTo is only reached with two instances.
			if (Object.ReferenceEquals(lhs, rhs)) { return true; }
			else if (((object)lhs == null) || ((object)rhs == null)) { return false; }
			else { return (lhs.CompareTo(rhs) == 0); }
		}


		public static bool operator !=(FirmwareVersion lhs, FirmwareVersion rhs)
		{
			return (!(lhs == rhs));
		}


		public static bool operator <(FirmwareVersion lhs, FirmwareVersion rhs)
		{
			// CompareTo is called on lhs, so lhs must not be null; it returns only -1, 0 or 1,
			// which makes these exact tests enough.
			return (lhs.CompareTo(rhs) == -1);
		}


		public static bool operator <=(FirmwareVersion lhs, FirmwareVersion rhs)
		{
			int compareValue = lhs.CompareTo(rhs);
			return ((compareValue == 0) || (compareValue == -1));
		}


		public static bool operator >(FirmwareVersion lhs, FirmwareVersion rhs)
		{
			return (lhs.CompareTo(rhs) == 1);
		}


		public static bool operator >=(FirmwareVersion lhs, FirmwareVersion rhs)
		{
			int compareValue = lhs.CompareTo(rhs);
			return ((compareValue == 0) || (compareValue == 1));
		}
		#endregion // Operator Overloads & Overrides

		#region Properties
		public int MajorVersion
		{
			get { return m_majorVersion; }
			set 
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("MajorVersion");
				}

				m_majorVersion = value; 
			}
		}


		public int MinorVersion
		{
			get { return m_minorVersion; }
			set 
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("MinorVersion");
				}

				m_minorVersion = value; 
			}
		}


		public int BuildVersion
		{
			get { return m_buildVersion; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BuildVersion");
				}

				m_buildVersion = value;
			}
		}
		#endregion // Properties

		#region Methods
		public override string ToString()
		{
			string value;
			// A zero build is left out: 6.0.0 prints as 6.00, while 4.41.3 prints as 4.41.03.
			if (m_buildVersion > 0)
			{
				value = string.Format("{0}.{1:00}.{2:00}", m_majorVersion, m_minorVersion, m_buildVersion);
			}
			else
			{
				value = string.Format("{0}.{1:00}", m_majorVersion, m_minorVersion);
			}

			return value;
		}


		public decimal ToDecimal()
		{
			decimal value = new Decimal(0);
			// Minor is padded to two digits so it lands in the hundredths: 4.5 becomes 4.05 and
			// 4.41 stays 4.41; invariant culture keeps the dot as separator. The build number is
			// not part of this value.
			string valueString = string.Format("{0}.{1:00}", m_majorVersion, m_minorVersion);
			decimal.TryParse(valueString, NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat, out value);

			return value;
		}


		#region IComparable<FirmwareVersion> Members
		public int CompareTo(FirmwareVersion other)
		{
			// other must not be null. For example 4.41.2 against 4.41.1 ties on 4.41 and is
			// decided by the builds, giving 1.
			decimal lhsValue = this.ToDecimal();
			decimal rhsValue = other.ToDecimal();
			int compareResult = 0;
			if (lhsValue < rhsValue) { compareResult = -1; }
			else if (lhsValue > rhsValue) { compareResult = 1; }
			else if (this.BuildVersion < other.BuildVersion) { compareResult = -1; }
			else if (this.BuildVersion > other.BuildVersion) { compareResult = 1; }
			else
			{
				compareResult = 0;
			}

			return compareResult;
		}
		#endregion

		#region IEquatable<FirmwareVersion> Members
		public bool Equals(FirmwareVersion other)
		{
			return (this == other);   /* Use the == operator */
		}
		#endregion
		#endregion // Methods
	}
}
