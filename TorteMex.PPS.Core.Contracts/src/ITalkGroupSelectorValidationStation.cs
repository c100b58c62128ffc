/*
 * A station with a settable talk group selector flag and whether that flag may change. It also
 * exposes a source object and the property's name and display name.
 */
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ITalkGroupSelectorValidationStation : IStation
    {
        bool TalkGroupSelector { get; set; }
        bool CanModifyTalkGroupSelector { get; }
        object SourceObject { get; }
        string TalkGroupSelectorPropertyDisplayName { get; }
        string TalkGroupSelectorPropertyName { get; }
    }
}
