using System;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ICommunicationPlanData2 : TorteMex.PPS.CPA.Contracts.ICommunicationPlanData
    {
        IPlatformServiceResolver PlatformServices { get; set; }
        void InitializeData();
        void OnDeserializationComplete();
    }
}
