/*
 * Adds nothing to SPRNodeResponse and inherits its result step, which sets OK and an empty string.
 * The parameterless constructor implicitly runs the base parameterless one.
 */
using System;
using System.Xml.XPath;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public class SPRRoleResponse : SPRNodeResponse
    {
        public SPRRoleResponse()
        {
            //Empty
        }

        public SPRRoleResponse(byte[] data)
            : base(data)
        {
            //Empty
        }

        public SPRRoleResponse(String data)
            : base(data)
        {
            //Empty
        }
    }
}
