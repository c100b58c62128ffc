namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Chooses how a validation notice is shown: in the message log or in a dialog.
    /// </summary>
    public enum ValidatorNotificationType
    {
        MessageLog, 
        Dialog,
        // The names the validator attributes use: a notice through the component's INotifier
        // goes to the message log, an exception to a dialog.
        ErrorProvider = MessageLog,
        ExceptionBox = Dialog,
        NOTIFY_CALLER_OF_CHANGE = ExceptionBox
    }
}
