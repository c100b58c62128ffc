/*
 * A station that also reports, read-only, whether wideband is currently enabled on it.
 */
using System.Xml.Serialization;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;


namespace TorteMex.PPS.Core.Contracts
{
    public interface IWidebandCapable
        : IStation
    {
        bool IsWidebandEnabled
        {
            get;
        }
    }
}
