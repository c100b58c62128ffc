/*
 * Checks an IP address range held as a two-element IIPAddress array, with the start at index 0 and
 * the end at index 1. Each octet is tested against its own inclusive minimum and maximum, and a
 * range whose start has a larger ToUInt32 value than its end is rejected. Bounds and per-octet
 * enabled flags come from chained constructors that all end in the full constructor, or from the
 * public properties afterwards. Validate turns each address into four integers with the static
 * Parse, then runs its checks in a fixed order. A failure is reported as a ToolTipException
 * through the out parameter, and the result is true only when no exception was set.
 */
using System;
using System.Net;
using TorteMex.PPS.Plugin.SPG.Viewers;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.Validation
{
	public class IPAddressRangePropertyValidatorAttribute : PropertyValidatorAttribute
	{
        /// <summary>
        /// Chains into the flag constructor with every octet enabled, which then applies the
        /// default ranges: 1 to 223 for the first octet of each address and 0 to 255 for the other
        /// three.
        /// </summary>
        public IPAddressRangePropertyValidatorAttribute() : this(true, true, true, true, true, true, true, true)
        {

        }

         /// <summary>
         /// Words spliced into the error title by GenerateException: MINUMUM labels failures in the
         /// start address and MAXIMUM labels failures in the end address.
         /// </summary>
         private const string MAXIMUM = "maximum";
         private const string MINUMUM = "minimum"; 

        /// <summary>
        /// Keeps the default ranges but lets the caller choose which octets are enabled; names with
        /// 1_x refer to the start address and names with 2_x to the end address.
        /// </summary>
        public IPAddressRangePropertyValidatorAttribute(bool octet1_1Enabled, bool octet1_2Enabled, bool octet1_3Enabled, bool octet1_4Enabled,
            bool octet2_1Enabled, bool octet2_2Enabled, bool octet2_3Enabled, bool octet2_4Enabled) :
            this(octet1_1Enabled, 1, 223, octet1_2Enabled, 0, 255, octet1_3Enabled, 0, 255, octet1_4Enabled, 0, 255,
            octet2_1Enabled, 1, 223, octet2_2Enabled, 0, 255, octet2_3Enabled, 0, 255, octet2_4Enabled, 0, 255)
        {
           
        }
        
        /// <summary>
        /// Sets custom bounds for all eight octets with every octet enabled; each pair is an
        /// inclusive minimum and maximum, so passing 10 and 10 pins that octet to exactly 10.
        /// </summary>
        public IPAddressRangePropertyValidatorAttribute(int octet1_1Min, int octet1_1Max, int octet1_2Min, int octet1_2Max, int octet1_3Min, int octet1_3Max, int octet1_4Min, int octet1_4Max,
            int octet2_1Min, int octet2_1Max, int octet2_2Min, int octet2_2Max, int octet2_3Min, int octet2_3Max, int octet2_4Min, int octet2_4Max) :
            this(true, octet1_1Min, octet1_1Max, true, octet1_2Min, octet1_2Max, true, octet1_3Min, octet1_3Max, true, octet1_4Min, octet1_4Max,
                true, octet2_1Min, octet2_1Max, true, octet2_2Min, octet2_2Max, true, octet2_3Min, octet2_3Max, true, octet2_4Min, octet2_4Max)
        {
        }
       

        #region private members

        /// <summary>
        /// Flags for the four start-address octets and the four end-address octets; these initial
        /// values are always replaced, because every constructor ends in the full one, which
        /// assigns all eight.
        /// </summary>
        private bool m_octet1_1Enabled = true;
        private bool m_octet1_2Enabled = true;
        private bool m_octet1_3Enabled = true;
        private bool m_octet1_4Enabled = true;
        private bool m_octet2_1Enabled = true;
        private bool m_octet2_2Enabled = true;
        private bool m_octet2_3Enabled = true;
        private bool m_octet2_4Enabled = true;

        /// <summary>
        /// Inclusive bounds for the start-address octets, compared in Validate against the integers
        /// returned by Parse.
        /// </summary>
        private int m_octet1_1Min;
        private int m_octet1_1Max;
        private int m_octet1_2Min;
        private int m_octet1_2Max;
        private int m_octet1_3Min;
        private int m_octet1_3Max;
        private int m_octet1_4Min;
        private int m_octet1_4Max;

        /// <summary>
        /// Inclusive bounds for the end-address octets, checked in Validate in the same order as
        /// the start address.
        /// </summary>
        private int m_octet2_1Min;
        private int m_octet2_1Max;
        private int m_octet2_2Min;
        private int m_octet2_2Max;
        private int m_octet2_3Min;
        private int m_octet2_3Max;
        private int m_octet2_4Min;
        private int m_octet2_4Max;

        /// <summary>
        /// Only copies arguments into fields and does not check that each minimum is at or below
        /// its maximum; a pair such as 200 and 100 makes every value of that octet fail, since any
        /// number is either below 200 or above 100.
        /// </summary>
        public IPAddressRangePropertyValidatorAttribute(bool octet1_1Enabled, int octet1_1Min, int octet1_1Max,
            bool octet1_2Enabled, int octet1_2Min, int octet1_2Max,
            bool octet1_3Enabled, int octet1_3Min, int octet1_3Max,
            bool octet1_4Enabled, int octet1_4Min, int octet1_4Max,
            bool octet2_1Enabled, int octet2_1Min, int octet2_1Max,
            bool octet2_2Enabled, int octet2_2Min, int octet2_2Max,
            bool octet2_3Enabled, int octet2_3Min, int octet2_3Max,
            bool octet2_4Enabled, int octet2_4Min, int octet2_4Max)
        {
            m_octet1_1Enabled = octet1_1Enabled;
            m_octet1_1Min = octet1_1Min; 
            m_octet1_1Max = octet1_1Max; 
            m_octet1_2Enabled = octet1_2Enabled; 
            m_octet1_2Min = octet1_2Min; 
            m_octet1_2Max = octet1_2Max; 
            m_octet1_3Enabled = octet1_3Enabled; 
            m_octet1_3Min = octet1_3Min;
            m_octet1_3Max = octet1_3Max; 
            m_octet1_4Enabled = octet1_4Enabled; 
            m_octet1_4Min = octet1_4Min; 
            m_octet1_4Max = octet1_4Max;

            m_octet2_1Enabled = octet2_1Enabled;
            m_octet2_1Min = octet2_1Min;
            m_octet2_1Max = octet2_1Max;
            m_octet2_2Enabled = octet2_2Enabled;
            m_octet2_2Min = octet2_2Min;
            m_octet2_2Max = octet2_2Max;
            m_octet2_3Enabled = octet2_3Enabled;
            m_octet2_3Min = octet2_3Min;
            m_octet2_3Max = octet2_3Max;
            m_octet2_4Enabled = octet2_4Enabled;
            m_octet2_4Min = octet2_4Min;
            m_octet2_4Max = octet2_4Max;
        }
         #endregion private members

        #region public members


        /// <summary>
        /// Public read-write, so the flags and bounds can also be given as named arguments where
        /// the attribute is applied, replacing what the chosen constructor set.
        /// </summary>
        public bool Octet1_1Enabled
        {
            get { return m_octet1_1Enabled; }
            set { m_octet1_1Enabled = value; }
        }

        public int Octet1_1Min
        {
            get { return m_octet1_1Min; }
            set { m_octet1_1Min = value; }
        }

        public int Octet1_1Max
        {
            get { return m_octet1_1Max; }
            set { m_octet1_1Max = value; }
        }

        public bool Octet1_2Enabled
        {
            get { return m_octet1_2Enabled; }
            set { m_octet1_2Enabled = value; }
        }

        public int Octet1_2Min
        {
            get { return m_octet1_2Min; }
            set { m_octet1_2Min = value; }
        }

        public int Octet1_2Max
        {
            get { return m_octet1_2Max; }
            set { m_octet1_2Max = value; }
        }

        public bool Octet1_3Enabled
        {
            get { return m_octet1_3Enabled; }
            set { m_octet1_3Enabled = value; }
        }

        public int Octet1_3Min
        {
            get { return m_octet1_3Min; }
            set { m_octet1_3Min = value; }
        }

        public int Octet1_3Max
        {
            get { return m_octet1_3Max; }
            set { m_octet1_3Max = value; }
        }

        public bool Octet1_4Enabled
        {
            get { return m_octet1_4Enabled; }
            set { m_octet1_4Enabled = value; }
        }

        public int Octet1_4Min
        {
            get { return m_octet1_4Min; }
            set { m_octet1_4Min = value; }
        }

        public int Octet1_4Max
        {
            get { return m_octet1_4Max; }
            set { m_octet1_4Max = value; }
        }


        public bool Octet2_1Enabled
        {
            get { return m_octet2_1Enabled; }
            set { m_octet2_1Enabled = value; }
        }

        public int Octet2_1Min
        {
            get { return m_octet2_1Min; }
            set { m_octet2_1Min = value; }
        }

        public int Octet2_1Max
        {
            get { return m_octet2_1Max; }
            set { m_octet2_1Max = value; }
        }

        public bool Octet2_2Enabled
        {
            get { return m_octet2_2Enabled; }
            set { m_octet2_2Enabled = value; }
        }

        public int Octet2_2Min
        {
            get { return m_octet2_2Min; }
            set { m_octet2_2Min = value; }
        }

        public int Octet2_2Max
        {
            get { return m_octet2_2Max; }
            set { m_octet2_2Max = value; }
        }

        public bool Octet2_3Enabled
        {
            get { return m_octet2_3Enabled; }
            set { m_octet2_3Enabled = value; }
        }

        public int Octet2_3Min
        {
            get { return m_octet2_3Min; }
            set { m_octet2_3Min = value; }
        }

        public int Octet2_3Max
        {
            get { return m_octet2_3Max; }
            set { m_octet2_3Max = value; }
        }

        public bool Octet2_4Enabled
        {
            get { return m_octet2_4Enabled; }
            set { m_octet2_4Enabled = value; }
        }

        public int Octet2_4Min
        {
            get { return m_octet2_4Min; }
            set { m_octet2_4Min = value; }
        }

        public int Octet2_4Max
        {
            get { return m_octet2_4Max; }
            set { m_octet2_4Max = value; }
        	
        }

        /// <summary>
        /// Validate the start and end ip addresses of the range
        /// </summary>
        public override bool Validate(object value, out Exception ex, params object[] args)
        {
            // Starts cleared so that the return value reflects only failures found by the checks
            // below.
            ex = null;
            // A null value gets an ArgumentNullException and, because null is not an IIPAddress[],
            // goes straight to the return with false.
            if (value == null)
            {
                ex = new ArgumentNullException();
            }
            //value is the IPAddress.
            if (value is IIPAddress[])
            {
                // Both addresses are read through their string form so Parse can enforce the
                // four-part dotted shape before any bounds are compared.
                IIPAddress[] ips = value as IIPAddress[];


                int[] ip1 = IPAddressRangePropertyValidatorAttribute.Parse(ips[0].ToString());

                // A start address that does not parse skips its octet checks entirely.
                if (ip1 == null)
                {
                    ex = new ToolTipException(SPGResource.InvalidIP, SPGResource.MaxIP, new System.FormatException());
                }
                //if start IP address is not valid
                else if (ip1[0] < Octet1_1Min || ip1[0] > Octet1_1Max)
                {
                    ex = GenerateException(MINUMUM, 1, Octet1_1Min, Octet1_1Max);
                }
                else if (ip1[1] < Octet1_2Min || ip1[1] > Octet1_2Max)
                {
                    ex = GenerateException(MINUMUM, 2, Octet1_2Min, Octet1_2Max);
                }
                else if (ip1[2] < Octet1_3Min || ip1[2] > Octet1_3Max)
                {
                    ex = GenerateException(MINUMUM, 3, Octet1_3Min, Octet1_3Max);
                }
                else if (ip1[3] < Octet1_4Min || ip1[3] > Octet1_4Max)
                {
                    ex = GenerateException(MINUMUM, 4, Octet1_4Min, Octet1_4Max);
                }

                // The end address is checked on its own; any exception set here replaces one left
                // by the start checks, so when both addresses fail, the end address failure is the
                // one returned.
                int[] ip2 = IPAddressRangePropertyValidatorAttribute.Parse(ips[1].ToString());

                if (ip2 == null)
                {
                    ex = new ToolTipException(SPGResource.InvalidIP, SPGResource.InvalidIPMessage, new System.FormatException());
                }
                //if end IP address is not valid
                else if (ip2[0] < Octet2_1Min || ip2[0] > Octet2_1Max)
                {
                    // Same left-to-right order as the start address, labelled with the maximum
                    // word.
                    ex = GenerateException(MAXIMUM, 1, Octet2_1Min, Octet2_1Max);
                }
                else if (ip2[1] < Octet2_2Min || ip2[1] > Octet2_2Max)
                {
                    ex = GenerateException(MAXIMUM, 2, Octet2_2Min, Octet2_2Max);
                }
                else if (ip2[2] < Octet2_3Min || ip2[2] > Octet2_3Max)
                {
                    ex = GenerateException(MAXIMUM, 3, Octet2_3Min, Octet2_3Max);
                }
                else if (ip2[3] < Octet2_4Min || ip2[3] > Octet2_4Max)
                {
                    ex = GenerateException(MAXIMUM, 4, Octet2_4Min, Octet2_4Max);
                }

                //Compare the two ip addresses, if ip1 is greter than ip2
                //return an exception
                if (ips[0].ToUInt32() > ips[1].ToUInt32())
                {
                    // Runs after both octet checks and overwrites any exception they set; the
                    // range is rejected when the start's ToUInt32 value is greater than the end's.
                    ex = new ToolTipException(SPGResource.InvalidIP, SPGResource.MaxIP, new System.FormatException());
                }
            }
            // True only when none of the checks above assigned ex.
            return ex == null;
        }

        /// <summary>
        /// Builds the octet error: the title joins SPGResource.Invalid, the minimum or maximum word
        /// and SPGResource.IPAddress, and the message formats SPGResource.OctetRange with the
        /// 1-based octet number and its bounds, for example octet 2 with 0 and 255.
        /// </summary>
        private Exception GenerateException(string minOrMax, int octet, int min, int max)
        {
            return new ToolTipException(SPGResource.Invalid + minOrMax + SPGResource.IPAddress,
                string.Format(SPGResource.OctetRange, octet, min, max), new ArgumentOutOfRangeException());
        }


        public static int[] Parse(string s)
        {
            int[] results = null;
            if (s != null)
            {
                string[] octets = s.Split('.');
                if (octets.Length == 4)
                {
                    int octet1;
                    int octet2;
                    int octet3;
                    int octet4;
                    if (int.TryParse(octets[0], out octet1) && (octet1 >= 0) && (octet1 <= 255) &&
                        int.TryParse(octets[1], out octet2) && (octet2 >= 0) && (octet2 <= 255) &&
                        int.TryParse(octets[2], out octet3) && (octet3 >= 0) && (octet3 <= 255) &&
                        int.TryParse(octets[3], out octet4) && (octet4 >= 0) && (octet4 <= 255))
                    {
                        results = new int[4] { octet1, octet2, octet3, octet4 };
                    }
                }
            }
            return results;
        }
    }
         #endregion public members
}
