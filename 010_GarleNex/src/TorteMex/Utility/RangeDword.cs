/*
 * Holds an inclusive range of unsigned 32-bit values whose bounds are always kept ordered, so that
 * Min <= Max. The two-value constructor and SetMinMax sort their inputs, so (9, 3) gives Min 3 and
 * Max 9. IsInRange then tests against both ends inclusively.
 */
using System;

namespace TorteMex.Utility
{
    public class RangeDword
    {
        UInt32 min, max;

        public RangeDword()
        {
            min = 0;
            max = 0;
        }

        public RangeDword(UInt32 Value)
        {
            min = Value;
            max = Value;
        }

        public RangeDword(UInt32 Value_1, UInt32 Value_2)
        {
            // When both values are equal, either branch yields the same bound.
            min = (Value_1 <= Value_2)
                ? Value_1
                : Value_2;
            max = (Value_1 > Value_2)
                ? Value_1
                : Value_2;
        }

        public RangeDword(RangeDword Range)
        {
            min = Range.min;
            max = Range.max;
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool SetMinMax(UInt32 Value_1, UInt32 Value_2)
        {
            bool toReturn = true;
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
            return toReturn;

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
        /// <summary>
        /// Inclusive at both ends. The default range (0, 0) matches only 0.
        /// </summary>
        public bool IsInRange(UInt32 Value)
        {
            return ((Value >= min) && (Value <= max));
        }
    }
}
