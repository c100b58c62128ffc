/*
 * Holds raw bytes in SaData, which defaults to a one-byte array. The byte constructor keeps the
 * caller's array reference and does not pass it to SPRResponse.
 */
namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public class SPRSAResponse : SPRResponse
    {
        public byte[] SaData
        {
            get
            {
                return saData;
            }
        }
        private byte[] saData = new byte[1];

        public SPRSAResponse()
        {
            //Empty
        }

        public SPRSAResponse(byte[] data) 
        {
            saData = data;
        }
    }
}
