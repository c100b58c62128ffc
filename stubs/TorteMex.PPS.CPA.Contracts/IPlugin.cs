// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Collections.Generic;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface IPlugin : ICloneable
    {
        IEnumerable<IPlugin> DiscoveredPlugins { get; }
        IEnumerable<IPlugin> Features { get; }
        string FriendlyName { get; }
        bool IsExportControlled { get; }
        IPlatformServiceResolver PlatformServices { set; }
        string TargetPlatformVersion { get; }
        string Version { get; }
        event EventHandler StateChanged;
        void InitializePlugin();
        void OnDeserializationComplete();
    }
}
