// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface IValidationResult
    {
        string Description { get; }
        string Details { get; }
        string PropertyDisplayName { get; }
        string PropertyName { get; }
        object SourceObject { get; }
        IPlugin SourcePlugin { get; }
        object Tag { get; }
        ValidationResultType Type { get; }
        ValidationResultState DefaultState { get; }
        ValidationResultAutoFixDelegate AutoFixCallback { get; }
        IEnumerable<IValidationResult> ChildResults { get; }
        IValidationResult Parent { get; set; }
        Image ImageOverride { get; }
        void AddChildResult(IValidationResult result);
        bool RemoveChildResult(IValidationResult result);
    }
}
