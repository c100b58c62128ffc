/*
 * Validates a subnet address with the base IP address checks, using a first octet from 1 to 223
 * and the other octets from 0 to 255, and by default also accepts a blank address.
 */
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.SPG.Validation
{
    public class IPAddressSubnetPropertyValidator : IPAddressPropertyValidator
    {
        public IPAddressSubnetPropertyValidator(): this(true)
        {
        }

         private bool allowZeroAddress = true;

        public IPAddressSubnetPropertyValidator(bool allowZeroAddress): base(1, 223, 0, 255, 0, 255, 0, 255)
        {
            this.allowZeroAddress = allowZeroAddress;
        }

        public override bool Validate(object value, out System.Exception ex, params object[] args)
        {
            bool bValid = base.Validate(value, out ex, args);
            // When zero addresses are allowed, a blank IIPAddress is accepted here whatever the
            // base validation returned.
            if (this.allowZeroAddress && value is IIPAddress)
            {
                IIPAddress address = value as IIPAddress;
                if (address.IsBlank)
                {
                    bValid = true;
                }
            }
            return bValid;
        }
   }
}
