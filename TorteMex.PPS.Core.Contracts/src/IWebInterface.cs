/*
 * Read-only web settings: server and SSL on/off flags, public and secure port numbers, and a
 * session TTL.
 */
using System.Xml.Serialization;
using System.Windows.Forms;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IWebInterface
    {
        bool WebServer { get; }

        bool SSLEnable { get; }

        int PublicPort { get; }

        int SecurePort { get; }

        int SessionTTL { get; }
    }
}
