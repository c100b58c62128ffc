/*
 * Validates a subnet mask value, which must be a non-null IIPAddress that reports itself a valid
 * subnet mask. Its ToUInt32 value must not exceed the mask built from the configured maximum
 * number of mask bits. When a maximum mask is passed in args, the value must also not exceed it in
 * any octet. Failures come back as a ToolTipException through the out parameter, while a missing
 * or invalid maximum mask argument throws. The octet-enabled queries from the base class can be
 * replaced by a check on a named linked property of the edited instance.
 */
using System;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.Validation
{
    /// <summary>
    /// Used to validate a subnet mask value that is entered into a subnet field.
    /// </summary>
    public class IPAddressSubnetMaskPropertyValidator : IPAddressPropertyValidator
    {
        /// <summary>
        /// Name of a property on the edited instance; when it is set, GetOctetEnabled uses it for
        /// all four octets instead of the base class answer.
        /// </summary>
        protected string m_disableConditionPropertyName;

        /// <summary>
        /// Upper limit on mask length used by Validate; the int constructor cuts larger values down
        /// to 32.
        /// </summary>
        protected int maximumNumberMaskBits = 32;

        public IPAddressSubnetMaskPropertyValidator():base(true, true, true, true)
        {
        }


        /// <summary>
        /// Chains to the parameterless constructor first, so the base setup is the same and only
        /// the bit limit differs.
        /// </summary>
        public IPAddressSubnetMaskPropertyValidator(int maximumNumberMaskBits)
            : this()
        {
            this.maximumNumberMaskBits = Math.Min(maximumNumberMaskBits, 32);
        }


        public IPAddressSubnetMaskPropertyValidator(string disableConditionPropertyName) : base(true,true,true,true)
        {
            this.m_disableConditionPropertyName = disableConditionPropertyName;
        }


        public IPAddressSubnetMaskPropertyValidator(bool octet1Enabled, bool octet2Enabled, bool octet3Enabled, bool octet4Enabled) :
            base(octet1Enabled, 1, 223, octet2Enabled, 0, 255, octet3Enabled, 0, 255, octet4Enabled, 0, 255)
        {

        }

        public IPAddressSubnetMaskPropertyValidator(int octet1Min, int octet1Max, int octet2Min, int octet2Max,
            int octet3Min, int octet3Max, int octet4Min, int octet4Max) : base(true, octet1Min, octet1Max,
            true, octet2Min, octet2Max, true, octet3Min, octet3Max, true, octet4Min, octet4Max)
        {
        }

        public IPAddressSubnetMaskPropertyValidator(bool octet1Enabled, int octet1Min, int octet1Max, bool octet2Enabled,
            int octet2Min, int octet2Max, bool octet3Enabled, int octet3Min, int octet3Max, bool octet4Enabled,
            int octet4Min, int octet4Max)
            : base(octet1Enabled, octet1Min, octet1Max, octet2Enabled, octet2Min, octet2Max, octet3Enabled,
            octet3Min, octet3Max, octet4Enabled, octet4Min, octet4Max)
        {
        }

        /// <summary>
        /// Shared body of the four octet overrides. With a linked property name, the result is
        /// ExpectedLinkedNetworkNotPresent for that property, the same answer for every octet.
        /// Otherwise the matching base method passed in decides.
        /// </summary>
        private bool GetOctetEnabled(object instance, Func<object, bool> baseMethod)
        {
            bool bResult = true;
            // Check to potentially override validation if enable property is true 

            if (m_disableConditionPropertyName != null)
            {
                bResult = IPAddressPropertyValidator.ExpectedLinkedNetworkNotPresent(instance, m_disableConditionPropertyName);
            }
            else
            {
                bResult = baseMethod(instance);
            }

            return bResult;
        }

        internal override bool GetOctet1Enabled(object instance)
        {
            return GetOctetEnabled(instance, base.GetOctet1Enabled);
        }

        internal override bool GetOctet2Enabled(object instance)
        {
            return GetOctetEnabled(instance, base.GetOctet2Enabled);
        }

        internal override bool GetOctet3Enabled(object instance)
        {
            return GetOctetEnabled(instance, base.GetOctet3Enabled);
        }

        internal override bool GetOctet4Enabled(object instance)
        {
            return GetOctetEnabled(instance, base.GetOctet4Enabled);
        }

        public override bool Validate(object value, out Exception ex, params object[] args)
        {
            ex = null;
            IIPAddress subnetMask = value as IIPAddress;

            if (subnetMask == null)
            {
                ex = new ToolTipException(SPGResource.InvalidSubnetMask, SPGResource.MaskNotNull, new ArgumentOutOfRangeException());
            }
            else
            {
                // Builds a mask with the top maximumNumberMaskBits bits set. For 24 bits,
                // rangeMask is 8, uint.MaxValue shifted right by 8 is 0x00FFFFFF, and shifting
                // back left by 8 gives 0xFFFFFF00, so any mask whose ToUInt32 is above that is
                // rejected.
                int rangeMask = 32 - this.maximumNumberMaskBits;
                uint rangeLimit = ((uint)uint.MaxValue >> rangeMask) << rangeMask;

                if (!subnetMask.IsValidSubnetMask() || subnetMask.ToUInt32() > rangeLimit)
                {
                    ex = new ToolTipException(SPGResource.InvalidSubnetMask, SPGResource.InvalidSubnetMask, new ArgumentOutOfRangeException());
                }
                else if (args.Length > 0)
                {
                    // The optional maximum mask comes in args[0]; a bad maximum is treated as a
                    // caller error and throws, instead of setting ex as a bad value does.
                    IIPAddress maximumSubnetMask = args[0] as IIPAddress;

                    if (maximumSubnetMask == null)
                    {
                        throw new ArgumentException(SPGResource.NullMaximumSubnet);
                    }

                    if (!maximumSubnetMask.IsValidSubnetMask())
                    {
                        throw new ArgumentException(SPGResource.InvalidMaximumSubnet);
                    }

                    // Compared octet by octet, so the mask fails if any single octet exceeds the
                    // maximum's matching octet.
                    if (subnetMask.First > maximumSubnetMask.First || subnetMask.Second > maximumSubnetMask.Second
                        || subnetMask.Third > maximumSubnetMask.Third || subnetMask.Fourth > maximumSubnetMask.Fourth)
                    {
                        ex = new ToolTipException(SPGResource.InvalidSubnetMaskAddr, string.Format(SPGResource.SubnetGreater + maximumSubnetMask.ToString()), new ArgumentOutOfRangeException());
                    }
                }


            }

            return (ex == null);
        }

    }
}
