/*
 * Communication plan settings: an integer text edit mode and an all-uppercase flag.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISMSGlobalData : ICommunicationPlanData
    {
        int TextEditModeAsInteger { get; set; }
        bool AllUppercase { get; set; }
    }
}
