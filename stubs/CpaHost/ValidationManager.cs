// Stands in for the PPS host program (the planning application that loads the PPS plug-ins; not in the tree):
// its plan validation, which asks each validating plug-in of the plan (stations, network presets) for its results.
using System;
using System.Collections.Generic;
using System.Linq;
using TorteMex.PPS.CPA.Contracts;

namespace CpaHost
{
    public class ValidationManager : IValidationManager
    {
        private readonly Plan m_plan;

        public ValidationManager(Plan plan)
        {
            m_plan = plan;
        }

        public IValidationResults ValidatePlan(ValidationResultsFilterDelegate filter, Dictionary<string, object> validationData)
        {
            ValidatorStatus status = new ValidatorStatus(validationData ?? new Dictionary<string, object>());
            IEnumerable<object> plugins = m_plan.PlanStations.Cast<object>().Concat(m_plan.PlanNetworks.Select(network => network.Preset));
            foreach (IValidator validator in plugins.OfType<IValidator>())
            {
                validator.Validate(status);
            }
            // the filter says whether the results are worth showing
            if (filter == null || filter(status))
            {
                foreach (IValidationResult result in status.Results)
                {
                    Console.WriteLine("[Validation {0}] {1}: {2}", result.Type, result.PropertyDisplayName, result.Description);
                }
            }
            return status;
        }
    }

    public class ValidatorStatus : IValidatorStatus, IValidationResults
    {
        public ValidatorStatus(Dictionary<string, object> validationData)
        {
            ValidationData = validationData;
        }

        public Dictionary<string, object> ValidationData { get; private set; }
        public List<IValidationResult> Results { get; } = new List<IValidationResult>();
        public void AddResult(IValidationResult result) { Results.Add(result); }

        private IEnumerable<IValidationResult> All
        {
            get { return Results.SelectMany(result => new[] { result }.Concat(result.ChildResults ?? new IValidationResult[0])); }
        }

        public int TotalWarnings { get { return All.Count(result => result.Type == ValidationResultType.Warning); } }
        public int TotalAdvisories { get { return 0; } }
        public int TotalMessages { get { return All.Count(result => result.Type != ValidationResultType.Warning); } }
    }
}
