using Jalvelin.Utility.Config;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// The plug-in's preferences (the radio ports' baud rates): the program's settings (AppConfig),
    /// keyed by the preference's name; a preference that is not set there gives the caller's
    /// default.
    /// </summary>
    public class ConfigurationManager
    {
        private static readonly ConfigurationManager instance = new ConfigurationManager();

        private ConfigurationManager()
        {
        }

        public static ConfigurationManager GetInstance()
        {
            return instance;
        }

        public string GetPreferenceString(UserPreferences p, string defaultVal)
        {
            return AppConfig.GetStringVal(p.ToString(), defaultVal);
        }
    }
}
