using System;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// What one PTT button of a net switch does, and over which talk group, when the switch
    /// overrides the network's PTT settings. Its texts are the ones the network presets use,
    /// such as "Talk over Talk 1".
    /// </summary>
    [Serializable]
    public class PTTSetting
    {
        public enum FunctionEnum
        {
            None,
            Talk,
            Tone400,
            Tone1250,
            GPS
        }

        public enum TalkGroupEnum
        {
            None,
            Talk1,
            Talk2,
            Talk3,
            Talk4,
            Talk5,
            Talk6,
            PriorityVoice
        }

        private const string NONE = "None";
        private static readonly string[] s_functions = { NONE, "Talk", "Covert (400 Hz)", "Covert (1250 Hz)", "GPS Only" };
        private static readonly string[] s_talkGroups = { NONE, "Talk 1", "Talk 2", "Talk 3", "Talk 4", "Talk 5", "Talk 6", "Priority Voice" };

        public PTTSetting()
        {
            Function = FunctionEnum.Talk;
            TalkGroup = TalkGroupEnum.Talk1;
        }

        public PTTSetting(PTTSetting other)
        {
            Function = other.Function;
            TalkGroup = other.TalkGroup;
            AuxAudioPTT = other.AuxAudioPTT;
        }

        public FunctionEnum Function { get; set; }

        public TalkGroupEnum TalkGroup { get; set; }

        /// <summary>
        /// Whether the PTT also keys the auxiliary audio (leader radios only).
        /// </summary>
        public bool AuxAudioPTT { get; set; }

        public static string FunctionToString(FunctionEnum function)
        {
            return s_functions[(int)function];
        }

        /// <summary>
        /// An unknown text gives FunctionEnum.None.
        /// </summary>
        public static FunctionEnum StringToFunction(string value)
        {
            int index = Array.IndexOf(s_functions, value);
            return index < 0 ? FunctionEnum.None : (FunctionEnum)index;
        }

        public static string TalkGroupToString(TalkGroupEnum talkGroup)
        {
            return s_talkGroups[(int)talkGroup];
        }

        /// <summary>
        /// An unknown text gives TalkGroupEnum.None.
        /// </summary>
        public static TalkGroupEnum StringToTalkGroup(string value)
        {
            int index = Array.IndexOf(s_talkGroups, value);
            return index < 0 ? TalkGroupEnum.None : (TalkGroupEnum)index;
        }

        public override string ToString()
        {
            return TalkGroup == TalkGroupEnum.None ? NONE : FunctionToString(Function) + " over " + TalkGroupToString(TalkGroup);
        }
    }
}
