#region Using Directive(s)


#endregion Using Directive(s)

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// This class provides methods to parse Acknowledge responses received 
    /// from the SPR radio.
    /// </summary>
    public class SPRAckResponse : SPRResponse
    {
    }
}
