/*
 * A single settable flag turning dual PTT on or off.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IDualPTT {        
        bool DualPTTEnabled { get; set; }        
    }
}
