/*
 * Validates a value, returning pass or fail with a message, and exposes a notification type.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IValidatorAttribute
    {
        ValidatorNotificationType NotificationType { get; }

        bool Validate(object value, out string message);
    }
}
