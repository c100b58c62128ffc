using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// GPS service.
    /// When present on a station, this interface indicates that the station has GPS data associated with it.
    /// Part of the SOLI Group.
    /// 
    /// Validated 08/2012(f) to Post-1.0.2.6
    /// </summary>
    public interface IGPSData
    {
        /// <summary>
        /// All GPS settings are passed as integer enum values so plug-ins do not share enum types.
        /// </summary>
        int OperationalModeAsInt
        {
             get;
        }
        int DatumAsInt
        {
            get;
        }
        int DatumMGRSAsInt
        {
            get;
        }
        int LinearUnitsAsInt
        {
            get;
        }
        int PositionFormatAsInt
        {
            get;
        }
        int ElevationBaseAsInt
        {
            get;
        }
        int AngularUnitsAsInt
        {
            get;
        }
        int SleepCycleAsInt
        {
            get;
        }
        /// <summary>
        /// Four custom datum parameter slots, read separately.
        /// </summary>
        ICustomDatumData CustomDatumParams1
        {  
            get; 
        }
        ICustomDatumData CustomDatumParams2
        {  
            get; 
        }
        ICustomDatumData CustomDatumParams3
        {  
            get; 
        }
        ICustomDatumData CustomDatumParams4
        {  
            get; 
        }
    }
}
