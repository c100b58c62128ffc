/*
 * Response whose result step ignores the parsed XML and sets OK with an empty response string;
 * each constructor only forwards to SPRResponse.
 */
using System;
using System.Xml;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public class SPRNodeResponse : SPRResponse
    {
        public SPRNodeResponse()
            : base()
        {
            //Empty
        }

        public SPRNodeResponse(byte[] data)
            : base(data)
        {
            //Empty
        }

        public SPRNodeResponse(string str)
            : base(str)
        {
            //Empty
        }

        protected override void CreateResults(XmlNode doc)
        {
            ResponseCode = ResponseCode.OK;
            ResponseString = String.Empty;
        }
    }
}
