/*
 * Command that also carries a status request type, parsed once from a string at construction and
 * exposed read-only.
 */
using System;
using System.Xml;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public class SPRStatusCommand : SPRCommand
    {
        public StatusRequestType StatusRequestType
        {
            get
            {
                return statusRequestType;
            }
        }

        protected StatusRequestType statusRequestType = StatusRequestType.UNKNOWN;

        public SPRStatusCommand(CommandTypes commandType, RadioType radioType, String requestType, XmlNode node) 
            : base(commandType, radioType, node)
        {
            try
            {
                // Parsing ignores case, so "battery" gives BATTERY. An unknown name throws
                // ArgumentException, and a null name throws ArgumentNullException, which derives
                // from it; either is logged and leaves UNKNOWN.
                statusRequestType = (StatusRequestType)Enum.Parse(typeof(StatusRequestType), requestType, true);
            }
            catch (System.ArgumentException e)
            {
                Logger.Log(LogLevel.Error, "SPRStatusCommand - " + e.Message);
            }
        }
    }
}
