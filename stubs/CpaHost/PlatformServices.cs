// Stands in for the PPS host program (the planning application that loads the PPS plug-ins; not in the tree):
// the services it hands to each plug-in through IPlatformServiceResolver, with only what the plug-ins call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace CpaHost
{
    public class PlatformServices : IPlatformServiceResolver, IApplicationInfoProvider, IUserNotificationService,
        IPluginStore, IUniqueEntryRegistryServer, IWindowManager
    {
        private readonly Dictionary<string, UniqueEntryRegistry> m_registries = new Dictionary<string, UniqueEntryRegistry>();

        public PlatformServices(Form window, VisualHint.SmartPropertyGrid.PropertyGrid grid)
        {
            ApplicationWindow = window;
            PropertyEditor = grid;
            Plan = new Plan(this);
            KeyManager = new KeyManager();
            ValidationManager = new ValidationManager(Plan);
            PluginExplorer = new PluginExplorer();
            Directory.CreateDirectory(UserApplicationDataFolderPath);
            Directory.CreateDirectory(CommonApplicationDataFolderPath);
        }

        public Plan Plan { get; private set; }
        public Dictionary<string, UniqueEntryRegistry> Registries { get { return m_registries; } }
        public List<IPlugin> Plugins { get; } = new List<IPlugin>();
        public event Action<string> Notified;

        public IApplicationInfoProvider ApplicationInfoProvider { get { return this; } }
        public Form ApplicationWindow { get; private set; }
        public IDataManager DataManager { get { return Plan; } }
        public IKeyManager KeyManager { get; private set; }
        public PluginExplorer PluginExplorer { get; private set; }
        public IPluginStore PluginStore { get { return this; } }
        public VisualHint.SmartPropertyGrid.PropertyGrid PropertyEditor { get; private set; }
        public IUniqueEntryRegistryServer UniqueEntryRegistryServer { get { return this; } }
        public IUserNotificationService UserNotificationService { get { return this; } }
        public IValidationManager ValidationManager { get; private set; }
        public IWindowManager WindowManager { get { return this; } }

        // the host's data folders, per user (this machine has no writable common folder for it)
        public string UserApplicationDataFolderPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CpaHost"); }
        }

        public string CommonApplicationDataFolderPath
        {
            get { return Path.Combine(UserApplicationDataFolderPath, "Common"); }
        }

        // the product identifier plug-ins that are installed (found beside the host); none is made up here
        public IEnumerable<IProductIdentifier> ProductIdentifierPlugins { get { return Plugins.OfType<IProductIdentifier>(); } }
        public IEnumerable<IStation> StationPlugins { get { return Plugins.OfType<IStation>(); } }

        public void AddNotification(object source, string message, UserNotificationMessageType messageType)
        {
            IPlugin plugin = source as IPlugin;
            IStation station = source as IStation;
            string text = String.Format("[{0}] {1}: {2}", messageType,
                station != null ? station.Name : plugin != null ? plugin.FriendlyName : Convert.ToString(source), message);
            Console.WriteLine(text);
            Notified?.Invoke(text);
        }

        public IUniqueEntryRegistry GetRegistry(string registryName)
        {
            if (!m_registries.ContainsKey(registryName))
            {
                m_registries[registryName] = new UniqueEntryRegistry();
            }
            return m_registries[registryName];
        }

        public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Console.WriteLine("[MessageBox] {0}: {1}", caption, text);
            return MessageBox.Show(ApplicationWindow, text, caption, buttons, icon);
        }
    }

    /// <summary>
    /// The names in use of one kind (such as station names); a kept plan holds them.
    /// </summary>
    [Serializable]
    public class UniqueEntryRegistry : IUniqueEntryRegistry
    {
        private readonly HashSet<string> m_entries = new HashSet<string>();

        public bool Contains(string entry) { return m_entries.Contains(entry); }
        public void Add(string entry) { m_entries.Add(entry); }
        public void Remove(string entry) { m_entries.Remove(entry); }
        public void Replace(UniqueEntryRegistry other) { m_entries.Clear(); m_entries.UnionWith(other.m_entries); }
    }

    /// <summary>
    /// The plan's traffic encryption keys; generated keys are random values of the type's length.
    /// </summary>
    public class KeyManager : IKeyManager
    {
        private static readonly Dictionary<TEKType, int> s_bits = new Dictionary<TEKType, int>
        {
            { TEKType.AES128, 128 }, { TEKType.AES256, 256 }, { TEKType.AES_256, 256 }, { TEKType.TYPE2_AES, 256 },
            { TEKType.CITADEL128, 128 }, { TEKType.CITADEL256, 256 }, { TEKType.TYPE2_DES, 64 }, { TEKType.CCEP_3DES, 192 }
        };
        private readonly List<ITEK> m_keys = new List<ITEK>();

        public IEnumerable<ITEK> Keys { get { return m_keys; } }
        public bool IsRestrictedMode { get { return false; } }
        public bool IsPassphraseInUse { get { return false; } }
        public bool KeyGenerationInstalled { get { return true; } }
        public event TEKAddedEventHandler TEKAdded;
        public event TEKRemovedEventHandler TEKRemoved;

        public bool CanGenerateKey(TEKType keyType, ref string reason, string keyName = "")
        {
            if (!s_bits.ContainsKey(keyType))
            {
                reason = keyType + " keys are not generated here.";
                return false;
            }
            if (keyName != "" && m_keys.Any(key => key.Name == keyName))
            {
                reason = "A key named " + keyName + " exists.";
                return false;
            }
            return true;
        }

        public ITEK GenerateKey(TEKType keyType, bool restricted, DateTime expirationDate, string description, string keyName = "")
        {
            string reason = null;
            if (!CanGenerateKey(keyType, ref reason, keyName))
            {
                return null;
            }
            byte[] value = new byte[s_bits[keyType] / 8];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(value);
            }
            return AddKey(keyName != "" ? keyName : "KEY" + (m_keys.Count + 1), keyType, description,
                BitConverter.ToString(value).Replace("-", ""), DateTime.Today, expirationDate);
        }

        public ITEK AddKey(string name, TEKType keyType, string description, string keyValue, DateTime effectiveDate, DateTime expirationDate)
        {
            Tek key = new Tek { Name = name, KeyType = keyType, Description = description, Value = keyValue, EffectiveDate = effectiveDate, ExpirationDate = expirationDate };
            m_keys.Add(key);
            TEKAdded?.Invoke(this, key);
            return key;
        }

        public void RemoveKey(ITEK key)
        {
            m_keys.Remove(key);
            TEKRemoved?.Invoke(this, key);
        }
    }

    /// <summary>
    /// A key of the plan; a kept plan holds its values, not its users.
    /// </summary>
    [Serializable]
    public class Tek : ITEK
    {
        [NonSerialized] private readonly List<object> m_users = new List<object>();

        public string Name { get; set; }
        public TEKType KeyType { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        [field: NonSerialized] public event EventHandler KeyPropertyChanged;

        public void RegisterUser(object user)
        {
            if (!m_users.Contains(user))
            {
                m_users.Add(user);
            }
        }

        public void UnregisterUser(object user) { m_users.Remove(user); }
    }
}
