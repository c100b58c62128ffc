namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Chooses how a validation notice is shown: in the message log or in a dialog.
    /// </summary>
    public enum ValidatorNotificationType
    {
        MessageLog, 
        Dialog
    }
}
