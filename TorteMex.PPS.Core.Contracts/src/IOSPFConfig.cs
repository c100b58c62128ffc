/*
 * Read-only OSPF settings: area and Ethernet interface configurations, the router address, and
 * flags for importing static routes and exporting default routes.
 */
namespace TorteMex.PPS.Core.Contracts
{
    //
    // Interface needed to support migration of legacy 4.0 and 4.1 CWR plans.  
    //
    public interface IOSPFConfig
    {
        IOSPFAreaInterfacesConfiguration AreaInterfacesConfig { get; }
        bool ConfigureOSPF { get; }
        IAbstractOSPFInterfaceConfiguration EthernetInterfaceConfig { get; }
        bool ExportDefaultRoutes { get; }
        bool ImportStatic { get; }
        /// <summary>
        /// The convert method comes as an int rather than an enum type and pairs with the long
        /// value below.
        /// </summary>
        int ImportStaticConvertMethodAsInt { get; }
        long ImportStaticConvertValue { get; }
        IIPAddress RouterAddress { get; }
        bool UseEthernetIP { get; }
    }
}
