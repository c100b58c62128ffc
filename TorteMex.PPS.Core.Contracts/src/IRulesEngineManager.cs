using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for managing rules.
    /// </summary>
    public interface IRulesEngineManager
    {
        /// <summary>
        /// This method adds new rules
        /// </summary>
        /// <param name="filePath">Path to a rules file.</param>
        void AddRules(string filePath);

        /// <summary>
        /// Executes the initialization rules for the target object
        /// </summary>
        void ExecuteInitializationRules();

        /// <summary>
        /// Executes rules for the target object
        /// </summary>
        void ExecuteRules();
        
        /// <summary>
        /// Assigns the specified target object to the rules engine manager
        /// </summary>
        /// <param name="targetObject">The target object to assign</param>
        void AssignTarget(object targetObject);
    }
}
