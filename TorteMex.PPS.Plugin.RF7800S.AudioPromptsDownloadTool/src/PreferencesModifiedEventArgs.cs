/*
 * Carries which preference type was modified, fixed at construction.
 */
namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    using System;

    public class PreferencesModifiedEventArgs : EventArgs
    {
        public PreferenceTypes PreferenceType { get; private set; }

        public PreferencesModifiedEventArgs(PreferenceTypes pt)
        {
            PreferenceType = pt;
        }
    }
}
