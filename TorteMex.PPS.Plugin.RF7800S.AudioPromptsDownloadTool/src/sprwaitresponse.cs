/*
 * Response carrying only a wait time that is fixed at construction and is 0 when none is given.
 */
namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public class SPRWaitResponse : SPRResponse
    {
        public int WaitTime
        {
            get;
            private set;
        }

        public SPRWaitResponse() 
        {
            WaitTime = 0;
        }

        public SPRWaitResponse(int time)
        {
            WaitTime = time;
        }
    }
}
