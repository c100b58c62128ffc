/*
 * An enabled flag plus a telephony type string that is set and read through methods.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface ITelephonyType
    {
        bool Enabled { get; }
        void SetTelephonyType( string telephonyType );
        string GetTelephonyType();
    }
}
