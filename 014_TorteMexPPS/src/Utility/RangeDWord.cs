/*
 * Holds an inclusive range of unsigned 32-bit values and tests whether a value falls inside it;
 * every way of setting the bounds orders them so min never exceeds max.
 */
using System;

namespace TorteMex.PPS.Utility
{
	public class RangeDword
	{
		private UInt32 min;
		private UInt32 max;

		public RangeDword()
		{
			min = max = 0;
		}

		public RangeDword(UInt32 Value)
		{
			min = max = Value;
		}

		/// <summary>
		/// Either argument order gives the same range: (9, 3) stores min 3 and max 9.
		/// </summary>
		public RangeDword(UInt32 Value_1, UInt32 Value_2)
		{
			min = (Value_1 <= Value_2) ? Value_1 : Value_2;
			max = (Value_1 <= Value_2) ? Value_2 : Value_1;
		}

		public RangeDword(RangeDword Range)
		{
			min = Range.min;
			max = Range.max;
		}

		public bool SetMinMax(UInt32 Value_1, UInt32 Value_2)
		{
			bool retVal = true;
			if (Value_1 <= Value_2)
			{
				min = Value_1;
				max = Value_2;
			}
			else
			{
				min = Value_2;
				max = Value_1;
			}
			return retVal;

		}

		public UInt32 Min
		{
			get
			{
				return min;
			}
		}

		public UInt32 Max
		{
			get
			{
				return max;
			}
		}

		//is the passed in value within the range
		public bool IsInRange(UInt32 Value)
		{
			// Both ends count: range (3, 9) accepts 3 and 9 but rejects 10.
			return ((min <= Value) && (Value <= max));
		}
	}
}
