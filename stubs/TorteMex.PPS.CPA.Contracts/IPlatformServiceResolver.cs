// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Windows.Forms;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface IPlatformServiceResolver
    {
        IApplicationInfoProvider ApplicationInfoProvider { get; }
        Form ApplicationWindow { get; }
        IDataManager DataManager { get; }
        IKeyManager KeyManager { get; }
        PluginExplorer PluginExplorer { get; }
        IPluginStore PluginStore { get; }
        VisualHint.SmartPropertyGrid.PropertyGrid PropertyEditor { get; }
        IUniqueEntryRegistryServer UniqueEntryRegistryServer { get; }
        IUserNotificationService UserNotificationService { get; }
        IValidationManager ValidationManager { get; }
        IWindowManager WindowManager { get; }
    }
}
