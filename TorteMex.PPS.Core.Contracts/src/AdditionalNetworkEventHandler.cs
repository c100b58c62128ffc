using System;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void AdditionalNetworkEventHandler(object sender, IAdditionalNetwork additionalNetwork);
}
