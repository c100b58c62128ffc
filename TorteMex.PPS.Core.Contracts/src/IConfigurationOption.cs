/*
 * An option told through OnRolledBack that a rollback happened.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IConfigurationOption {
        void OnRolledBack();
    }    
}
