using System;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void AdditionalNetworkPathEventHandler(object sender, System.Collections.Generic.IList<IANW2Object> path, IAdditionalNetwork additionalNetwork);
}
