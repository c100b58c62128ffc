/*
 * Exposes events for TSKs being added, removed and modified.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface ITSKEventsObject
    {
        event TSKAddedEventHandler TSKsAdded;
        event TSKRemovedEventHandler TSKsRemoved;
        event TSKModifiedEventHandler TSKModified;
    }
}
