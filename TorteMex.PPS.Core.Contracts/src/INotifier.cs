namespace TorteMex.PPS.Core.Contracts
{
    //
    // INotifier provides a controlled mechanism for the transmission of notifications from a CNW plug-in
    // to the overall host notification framework so that they appear in the correct place with the correct
    // owner, and the host does not need to have a reference to the object.
    //
    // Implementations of this interface provide a callback inside CNW that the plug-ins can use to post notifications
    // to the user.
    //
    public interface INotifier
    {
        //
        // Used by plug-ins to post a notification to the user interface
        //
        void Notify(string message, string type);
    }
}
