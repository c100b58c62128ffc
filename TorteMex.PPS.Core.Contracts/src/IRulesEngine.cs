using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for objects that expose rules into a rules engine to execute.
    /// </summary>
    public interface IRulesEngine
    {
        /// <summary>
        /// Gets or sets the rules engine manager that manages this rules engine
        /// </summary>
        IRulesEngineManager RulesEngineManager { get; set; }
        
        /// <summary>
        /// Executes the rules via RulesEngineManager against target object
        /// </summary>
        void ExecuteRules();
    }
}
