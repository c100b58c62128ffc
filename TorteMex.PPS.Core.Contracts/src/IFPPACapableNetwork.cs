/*
 * Declares settable channel width, RF frequency and transmit power for a network. Width and power
 * each come with an options array, but frequency has none.
 */
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IFPPACapableNetwork
    {
        double ChannelWidth
        {
            get;
            set;
        }

        /// <summary>
        /// This is a read-only list of choices, and nothing in this contract ties the ChannelWidth
        /// setter to it.
        /// </summary>
        double[] ChannelWidthOptions
        {
            get;
        }
        
        double RFFrequency 
        { 
            get;
            set;
        }

        int TXPower
        {
            get;
            set;
        }

        int[] TXPowerOptions
        {
            get;
        }
    }
}
