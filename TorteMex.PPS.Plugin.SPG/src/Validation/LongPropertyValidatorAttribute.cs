using System;
using System.Collections.Generic;
using TorteMex.PPS.SPG.Core;


namespace TorteMex.PPS.Plugin.SPG.Validation
{
	/// <summary>
	/// This validator implements validation for a long value which can be validated 
	/// against a range.
	/// </summary>
	public class LongPropertyValidatorAttribute : PropertyValidatorAttribute
	{
		private long m_minimumValue;
		private long m_maximumValue;
		private int m_digits;



		/// <summary>
		/// Default constructor
		/// </summary>
		public LongPropertyValidatorAttribute() : this( long.MinValue, long.MaxValue )
		{
		}


		/// <summary>
		/// Constructor that allows user to specify min and max values
		/// </summary>
		/// <param name="minimumValue"></param>
		/// <param name="maximumValue"></param>
		public LongPropertyValidatorAttribute( long minimumValue, long maximumValue )
			: this( minimumValue, maximumValue, 1, new long[ 0 ], new long[ 0 ] )
		{
		}


		/// <summary>
		/// Constructor that allows user to specify min and max values and the precision
		/// used to display the number.
		/// </summary>
		/// <param name="minimumValue"></param>
		/// <param name="maximumValue"></param>
		/// <param name="digits"></param>
		public LongPropertyValidatorAttribute( long minimumValue, long maximumValue, int digits )
			: this( minimumValue, maximumValue, digits, new long[ 0 ], new long[ 0 ] )
		{
		}


		/// <summary>
		/// Constructor that allows user to specify min and max values and additional valid values
		/// </summary>
		/// <param name="minimumValue"></param>
		/// <param name="maximumValue"></param>
		/// <param name="additionalValidValues"></param>
		public LongPropertyValidatorAttribute( long minimumValue, long maximumValue, long[] additionalValidValues )
			: this( minimumValue, maximumValue, 1, additionalValidValues, new long[ 0 ] )
		{
		}


		/// <summary>
		/// Constructor that allows user to specify min and max values, additional valid values, and 
		/// the precision used to display the number.
		/// </summary>
		/// <param name="minimumValue"></param>
		/// <param name="maximumValue"></param>
		/// <param name="digits"></param>
		/// <param name="additionalValidValues"></param>
		public LongPropertyValidatorAttribute( long minimumValue, long maximumValue, int digits, long[] additionalValidValues )
			: this( minimumValue, maximumValue, digits, additionalValidValues, new long[ 0 ] )
		{
		}


		private long[] m_additionalValidValues = new long[ 0 ];
		private long[] m_exceptionsToRange = new long[ 0 ];
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="minimumValue"></param>
		/// <param name="maximumValue"></param>
		/// <param name="digits"></param>
		/// <param name="additionalValidValues"></param>
		/// <param name="exceptionsToRange"></param>
		public LongPropertyValidatorAttribute( long minimumValue, long maximumValue, int digits, long[] additionalValidValues, long[] exceptionsToRange )
		{
			m_minimumValue = minimumValue;
			m_maximumValue = maximumValue;
			m_digits = digits;
			m_additionalValidValues = additionalValidValues;
			m_exceptionsToRange = exceptionsToRange;
		}



		#region Properties

		/// <summary>
		/// The maximum value allowed for the property.
		/// </summary>
		public long MaximumValue
		{
			get { return m_maximumValue; }
			set { m_maximumValue = value; }
		}


		/// <summary>
		/// The minimum value allowed for the property.
		/// </summary>
		public long MinimumValue
		{
			get { return m_minimumValue; }
			set { m_minimumValue = value; }
		}


		/// <summary>
		/// The number of Digits to be used in the value when displayed
		/// in the SPG visualization.
		/// </summary>
		public int Digits
		{
			get { return m_digits; }
			set { m_digits = value; }
		}
		#endregion



		#region PropertyValidatorAttribute Overrides

		/// <summary>
		/// This overloaded method allows for separate data elements
		/// if they are required for validation.
		/// </summary>
		/// <param name="value">The goodness of which we judge.</param>
		/// <param name="ex">Information for the user about the sorry state of the value.</param>
		/// <param name="args">Additional beneficial information</param>
		/// <returns></returns>
		public override bool Validate( object value, out System.Exception ex, params object[] args )
		{
			ex = null;

			long longValue = 0;
			bool validNumber = false;
			bool validAdditionalValue = false;

            // A value whose text does not parse as a long is rejected as a format error; a null
            // value throws here instead of failing validation.
            if( !long.TryParse( value.ToString(), out longValue ) )
            {
                Exception invalidRange = new Exception( GenerateValueRangeMessage() );
                ex = new FormatException( SPGResource.InvalidFormat, invalidRange );
            }
            else if (longValue < m_minimumValue ||
				longValue > m_maximumValue )
			{
				// Values outside the range are accepted only if listed as additional valid values.
				foreach ( long al in m_additionalValidValues )
				{
					if ( al == longValue )
					{
						validAdditionalValue = true;
						break;
					}
				}

				if ( !validAdditionalValue )
				{
					ex = new ToolTipException( SPGResource.OutOfRange,
						GenerateValueRangeMessage(),
						new ArgumentOutOfRangeException() );
				}
			}
			else
			{
				// Values inside the range are rejected if listed as exceptions; for example, range
				// 1..10 with exception 5 rejects 5.
				foreach ( long al in m_exceptionsToRange )
				{
					if ( al == longValue )
					{
						validNumber = true;
						break;
					}
				}

				if ( validNumber )
				{
					ex = new ToolTipException( SPGResource.OutOfRange,
						GenerateValueRangeMessage(),
						new ArgumentOutOfRangeException() );
				}
			}

			return ( ex == null );
		}


		/// <summary>
		/// Allows multiselect to handle dupes properly
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals( object obj )
		{
			bool ret = true;
			LongPropertyValidatorAttribute comparator = obj as LongPropertyValidatorAttribute;
			if ( comparator == null )
			{
				ret = false;
			}
			else if ( ( comparator.m_minimumValue != m_minimumValue ) ||
			          ( comparator.m_maximumValue != m_maximumValue ) ||
			          ( comparator.m_digits != m_digits ) ||
			          ( comparator.m_additionalValidValues.Length != m_additionalValidValues.Length ) ||
			          ( comparator.m_exceptionsToRange.Length != m_exceptionsToRange.Length ) )
			{
				ret = false;
			}
			else
			{
				List<long> mval;
				List<long> compval;
				if ( m_additionalValidValues.Length > 0 )
				{
					mval = new List<long>( m_additionalValidValues );
					compval = new List<long>( comparator.m_additionalValidValues );
					mval.Sort();
					compval.Sort();
					for ( int i = 0; i < mval.Count; i++ )
					{
						if ( mval[ i ] != compval[ i ] )
						{
							ret = false;
							break;
						}
					}
				}

				if ( ret && ( m_exceptionsToRange.Length > 0 ) )
				{
					mval = new List<long>( m_exceptionsToRange );
					compval = new List<long>( comparator.m_exceptionsToRange );
					mval.Sort();
					compval.Sort();
					for ( int i = 0; i < mval.Count; i++ )
					{
						if ( mval[ i ] != compval[ i ] )
						{
							ret = false;
							break;
						}
					}
				}
			}

			return ret;
		}


		/// <summary>
		/// Allows multiselect to function correctly, also we observed that it helps
		/// equality testing
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			int hash = 0;
			hash = m_minimumValue.GetHashCode() ^ m_maximumValue.GetHashCode();
			hash = hash ^ m_digits.GetHashCode();
			// XOR makes the hash independent of element order, consistent with Equals comparing
			// sorted arrays.
			for ( long i = 0; i < m_additionalValidValues.Length; i++ )
			{
				hash = hash ^ m_additionalValidValues[ i ].GetHashCode();
			}
			for ( long i = 0; i < m_exceptionsToRange.Length; i++ )
			{
				hash = hash ^ m_exceptionsToRange[ i ].GetHashCode();
			}

			return hash;
		}

		#endregion



		/// <summary>
		/// Generates the message to the user if the value is not valid based on
		/// the user supplied min and max values.
		/// </summary>
		/// <returns></returns>
		private string GenerateValueRangeMessage()
		{
			string exceptionsTo = null;
			string rangeMessage = SPGResource.ValueBetweenTwo;

			int index = 0;
			bool startNewLine = false;
			foreach ( long error in m_exceptionsToRange )
			{
				if ( exceptionsTo == null )
				{
					exceptionsTo = SPGResource.Excluding + error;
					rangeMessage += exceptionsTo;
				}
				else
				{
					rangeMessage += ( startNewLine? SPGResource.CommaNL: SPGResource.Comma ) + error;
				}
				index++;
				// Every tenth listed exception starts a new line, so long exclusion lists wrap in
				// the tooltip.
				if ( index == 10 )
				{
					index = 0;
					startNewLine = true;
				}
				else
				{
					startNewLine = false;
				}
			}
			// The range message is a format string whose placeholders receive the minimum and
			// maximum, padded by FormatValue.
			return string.Format( rangeMessage, FormatValue( m_minimumValue ), FormatValue( m_maximumValue ) );
		}

		/// <summary>
		/// Returns the string initialization of the value using the precision
		/// value for the number of Digits.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		protected virtual string FormatValue( long value )
		{
			// Digits sets the minimum width with leading zeros; for example, 7 with Digits 3 shows
			// "007".
			return value.ToString( new string( '0', Digits ) );
		}
	}
}
