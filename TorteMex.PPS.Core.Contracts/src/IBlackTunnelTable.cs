/*
 * Holds the tunnels and a flag telling whether they have been generated yet. Changed tunnels are
 * passed to ModifyTunnel, and one tunnel is looked up by endpoint station plus integer application
 * options.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface IBlackTunnelTable : IExportableToXml {
        IEnumerable<IBlackTunnel> Tunnels { get; }
        bool HaveTunnelsBeenGenerated { get; }

        void ModifyTunnel(IBlackTunnel tunnel);

        IBlackTunnel Get(IStation endpointStation, int tunnelApplicationOptionsAsInteger);
    }
}
