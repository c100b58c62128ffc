using System;

namespace TorteMex.PPS.Plugin.TGW2.Core
{
    /// <summary>
    /// The audio streams a TGW2 headset output can carry: one bit a talk group, priority voice
    /// above them; ALL is every talk group with priority voice, NONE no stream.
    /// </summary>
    [Flags]
    public enum HeadsetAudioStreamEnum
    {
        NONE = 0,
        TALK_GROUP1 = 1,
        TALK_GROUP2 = 2,
        TALK_GROUP3 = 4,
        TALK_GROUP4 = 8,
        TALK_GROUP5 = 16,
        TALK_GROUP6 = 32,
        PRIORITY_VOICE = 64,
        ALL = TALK_GROUP1 | TALK_GROUP2 | TALK_GROUP3 | TALK_GROUP4 | TALK_GROUP5 | TALK_GROUP6 | PRIORITY_VOICE,
        CNR = 128
    }
}
