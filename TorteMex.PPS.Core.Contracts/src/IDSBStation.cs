/*
 * A DSB station with a settable name, partner station and secondary flag, plus a read-only enabled
 * state. It declares operations to handle or enable DSB, check name length, toggle dialog editing
 * and update properties; the second version adds an RX station name.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IDSBStation
    {
        string DSBStationName { get;set; }
        
        IStation OtherDSBStation { get; set; }

        bool IsSecondary { get; set; }
        
        bool DSBEnabled { get; }
        
        void HandleDSBEnabled();
        
        void EnableDSB();
       
        bool CheckNameLength();
       
        void SetDialogEditingFlag(bool enable);

        void UpdateProperties();
    }

    public interface IDSBStation2 : IDSBStation {
        string RXStationName { get; }
    }
}
