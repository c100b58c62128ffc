using System;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// RadioManager's request to sign in to a radio it found; the handler calls the radio's
    /// Authenticate.
    /// </summary>
    public class AuthenticationRequestEventArgs : EventArgs
    {
        private SPRRadio sprRadio;

        public AuthenticationRequestEventArgs(SPRRadio radio)
        {
            sprRadio = radio;
        }

        public SPRRadio Radio
        {
            get { return sprRadio; }
        }
    }
}
