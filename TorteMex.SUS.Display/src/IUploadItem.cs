/*
 * Pairs three display labels with a transfer run against an SPRRadio.
 */
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
    public interface IUploadItem
    {
        string SuccessLabel { get; }
        string FailureLabel { get; }
        string StatusLabel { get; }

        string PerformTransfer(SPRRadio radio);
    }
}
