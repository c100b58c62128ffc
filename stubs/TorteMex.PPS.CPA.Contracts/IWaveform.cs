// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Collections.Generic;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface IWaveform : IPlugin
    {
        IEnumerable<string> PropertyNames { get; }
        bool RequiresWizard { get; }
        object GlobalConfig { get; }
        void LaunchWizard();
        string GetPropertyValue(string propertyName);
        void ConsumeProperties(IWaveform source);
        INetwork GetAssociatedNetwork();
    }
}
