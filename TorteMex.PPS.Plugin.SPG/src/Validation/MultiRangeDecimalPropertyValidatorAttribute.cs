using System;
using System.Runtime.InteropServices;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.SPG.Core;


namespace TorteMex.PPS.Plugin.SPG.Validation
{
	/// <summary>
	/// This validator implements validation for a long value which can be validated 
	/// against multple ranges.  It also supports multiples for the property lets you
	/// specify multiples, such as 5.0 to support making a property a multiple of 5.0.
	/// </summary>
	public class MultiRangeDecimalPropertyValidatorAttribute : PropertyValidatorAttribute, IMultiRangeDecimalPropertyValidatorAttribute
	{
		private int m_precision;
		private double m_multipleOf;
		private object[] m_paramList;


        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="precision">The number of significant digits supported after the decimal point by the value.</param>
        /// <param name="paramList">This a list of min and max values that specify supported ranges for the value.
        /// Each element should be an array of two doubles of the format .{ minimum, maximum }</param>
		public MultiRangeDecimalPropertyValidatorAttribute( int precision, params object[] paramList )
			: this( precision, 0.0, paramList )
		{
		}

	    /// <summary>
	    /// .ctor
	    /// </summary>
	    /// <param name="precision">The number of significant digits supported after the decimal point by the value.</param>
	    /// <param name="multipleOf">Optional which specifies the value must be a multiple of this value.  The precision
	    /// is limited by the the precision set for the significant digits above.</param>
	    /// <param name="paramList">This a list of min and max values that specify supported ranges for the value.
	    /// Each element should be an array of two doubles of the format .{ minimum, maximum }</param>
		public MultiRangeDecimalPropertyValidatorAttribute( int precision, double multipleOf, params object[] paramList )
		{
			m_precision = precision;
			m_multipleOf = multipleOf;
			m_paramList = paramList;
		}

		#region Properties

        /// <summary>
        /// The params list supplied.
        /// </summary>
		public object[] ParamList
		{
		    get { return m_paramList; }
		    set { m_paramList = value; }
		}

        /// <summary>
        /// The precision used in itialization.
        /// </summary>
		public int Precision
		{
		    get { return m_precision; }
		    set { m_precision = value; }
		}

        /// <summary>
        /// The multiple of setting used in the init.
        /// </summary>
		public double MultipleOf
		{
		    get { return m_multipleOf; }
		    set { m_multipleOf = value; }
		}

		#endregion

		#region PropertyValidatorAttribute Overrides


        /// <summary>
        /// This routine performs equals testing needed for this and multiselect of objects
        /// using this type of validator.
        /// </summary>
        /// <param name="obj">This is the object to compare against.</param>
        /// <returns></returns>
		public override bool Equals( object obj )
		{
			bool ret = true;
		    // The tolerance is one tenth of the smallest step the precision allows; for example,
		    // precision 2 gives 0.001.
		    double tolerance = Math.Pow( 10.0, -1 * (Precision+1) );
			MultiRangeDecimalPropertyValidatorAttribute comparator = obj as MultiRangeDecimalPropertyValidatorAttribute;
			if ( comparator == null )
			{
				ret = false;
			}
			else if ( ( comparator.m_precision != m_precision ) ||
					( Math.Abs(comparator.m_multipleOf-m_multipleOf) > tolerance ) ||
					( comparator.m_paramList.Length != m_paramList.Length ) )
			{
				ret = false;
			}
			else
			{
				System.Collections.Generic.List<object> mval = new System.Collections.Generic.List<object>( m_paramList );
				System.Collections.Generic.List<object> compval = new System.Collections.Generic.List<object>( comparator.m_paramList );
				for ( int i = 0; i < m_paramList.Length; i++ )
				{
					double[] range = mval[ i ] as double[];
					double[] otherRange = compval[ i ] as double[];
					// A range entry that is not a double array makes the validators unequal.
					if ( (range == null) || (otherRange == null) ||
					     ( Math.Abs(range[ 0 ]-otherRange[ 0 ]) > tolerance ) ||
					     ( Math.Abs(range[ 1 ]-otherRange[ 1 ]) > tolerance ) )
					{
						ret = false;
						break;
					}
				}
			}

			return ret;
		}


        /// <summary>
        /// This routine performs hashcode generation needed for this and multiselect of objects
        /// using this type of validator.
        /// </summary>
        /// <returns></returns>
		public override int GetHashCode()
		{
			int hash = 0;
		    long bv = BitConverter.DoubleToInt64Bits( m_multipleOf );
			// Each double's bits are folded by XOR of its high and low 32 bits.
			hash = m_precision ^ (int)(bv ^ (bv >> 32));

			foreach ( object m in ParamList )
			{
				double[] range = m as double[];
				if ( range != null )
				{
                    bv = BitConverter.DoubleToInt64Bits(range[0]);
                    hash ^= (int)(bv ^ (bv >> 32));
                    bv = BitConverter.DoubleToInt64Bits(range[1]);
                    hash ^= (int)(bv ^ (bv >> 32));
				}
			}

			return hash;
		}


        /// <summary>
        /// This routine performs the value validation against the min and max values supplied in the
        /// paramList.
        /// </summary>
        /// <param name="value">The value to be tested.</param>
        /// <param name="ex">This parameter is set to an exeption object if the value doesn't pass validation.</param>
        /// <param name="args">This section of arguments are towards the use of the parent object.</param>
        /// <returns></returns>
		public override bool Validate( object value, out Exception ex, params object[] args )
		{
			ex = null;
			double doubleValue = 0;

	        // A failed parse skips the range checks because ex is already set.
	        if( !double.TryParse( value.ToString(), out doubleValue ) )
	        {
	            Exception invalidRange = new Exception( GenerateValueRangeMessage() );
	            ex = new FormatException( SPGResource.InvalidFormat, invalidRange );
	        }

			if ( ex == null )
			{
				bool validNumber = false;
				foreach ( object m in ParamList )
				{
					double[] range = m as double[];
					// A range is inclusive at both ends; entries that are not double arrays are
					// ignored.
					if ( range != null &&
					     !(doubleValue < range[ 0 ]) &&
					     !(doubleValue > range[ 1 ]) )
					{
						validNumber = true;
						break;
					}
				}

				if ( validNumber )
				{
					// Precision is counted from the default string form, so 1.235 fails precision
					// 2.
					string s = doubleValue.ToString();
					int decimalPos = s.IndexOf( '.' );
					if ( decimalPos != -1 && 
						( s.Length -( decimalPos + 1 ) > m_precision ) )
					{
						validNumber = false;
					}
					if ( validNumber && m_multipleOf != 0.0 )
					{
						// The value and the multiple are scaled to integers by 10^precision before
						// the remainder test; for example, 12.5 with multiple 2.5 and precision 1
						// gives 125 % 25 = 0.
						int multi = (int)Math.Pow( 10.0, m_precision );
						if ( (int)Math.Round(doubleValue * multi) % Math.Round(m_multipleOf * multi) != 0.0 )
						{
							validNumber = false;
						}
					}
				}

				if ( !validNumber )
				{
					Exception outOfRange = new Exception( GenerateValueRangeMessage() );
					ex = new System.ArgumentOutOfRangeException( SPGResource.OutOfRange, outOfRange );
				}
			}

			return (ex == null);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// This routine generates the range message.
		/// </summary>
		/// <returns></returns>
        private String GenerateValueRangeMessage()
        {
			string rangeMessage = string.Empty;

            rangeMessage = SPGResource.ValueMustBe;

            if ( m_multipleOf != 0.0 )
            {
            	rangeMessage += SPGResource.MultipleOf + m_multipleOf;
            }

            int entryNum = 1;
            foreach ( object m in ParamList )
            {
				double[] range = m as double[];

                // Every ParamList entry is assumed to be a double array here; other entries would
                // fail at indexing.
                rangeMessage += 
                    SPGResource.Between + 
                    this.FormatDecimal( range[ 0 ] ) + 
                    SPGResource.And +
                    this.FormatDecimal( range[ 1 ] );

                // Or is added between ranges only, not after the last one.
                if ( entryNum < ParamList.Length )
                {
                    rangeMessage += SPGResource.Or;
                }
                entryNum++;
            }

            rangeMessage += SPGResource.MaxPrecision;
            rangeMessage += m_precision;
            rangeMessage += SPGResource.Point;

			return rangeMessage;
        }


        /// <summary>
        /// This method formats the value for display.
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
		private string FormatDecimal( double d )
		{
			// Fixed formatting with m_precision decimal places; for example, precision 2 shows 5
			// as "5.00".
			return d.ToString( SPGResource.ZeroPoint + new string('0', m_precision) );
		}
		#endregion
	}
}
