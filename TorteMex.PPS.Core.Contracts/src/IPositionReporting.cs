using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    // <summary>
    //     Display-neutral interface for setting the position reporting display states and 
    //	   firing the position reporting updated event (used only by a certain position 
    //     reporting plugin)
    // </summary>
    public interface IPositionReporting
    {
        // <summary>
        //     Hide/unhide the auto-report button's container, and with it, the 
        //     entire data entry panel
        // </summary>
        // <param name="hide">Hide if true, unhide if false</param>
        void HideAutoReport(bool hide);

        // <summary>
        //     Hide/unhide the auto-reporting values in the auto-report display
        // </summary>
        // <param name="hide">Hide if true, unhide if false</param>
        void HideAutoReportValues(bool hide);

        // Get whether the interface is allowed to send position reporting messages right now
        bool AllowPositionReporting { get; }

        // Called to tell the dynamic display to set the AllowPositionReporting bool (e.g. hide after sending)
        event PositionReportingAllowValueChangedEventHandler PositionReportingAllowValueChanged;
    }
}
