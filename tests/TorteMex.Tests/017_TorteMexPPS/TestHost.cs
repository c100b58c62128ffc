/*
 * Gives tests a platform host that implements several service interfaces itself. Properties that
 * return this route data-manager, registry, notification and application-info calls back into the
 * same object, while KeyManager, PluginStore, ValidationManager, WindowManager and
 * ApplicationWindow return null. Plan data, registries and notifications live in in-memory
 * collections, so each new TestHost starts empty, and tests can inspect Notifications, Stations
 * and Networks directly.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;
using Xunit;

namespace TorteMex.Tests.PPS.Core
{
    /// <summary>
    /// The tests that make WinForms controls run alone: Mono's GDI+ fails to find fonts when
    /// controls are made on several threads at once.
    /// </summary>
    [CollectionDefinition("TorteMex.PPS controls", DisableParallelization = true)]
    public class PpsControlsCollection
    {
    }

    /// <summary>
    /// The host's part for the tests: a plan data store, name registries, a property grid, a settings folder and a notification list; the other
    /// services are absent.
    /// </summary>
    public class TestHost : IPlatformServiceResolver, IDataManager, IUserNotificationService, IUniqueEntryRegistryServer, IApplicationInfoProvider
    {
        /// <summary>
        /// A single property grid per host, returned on every PropertyEditor read.
        /// </summary>
        private readonly VisualHint.SmartPropertyGrid.PropertyGrid m_propertyEditor = new VisualHint.SmartPropertyGrid.PropertyGrid();
        /// <summary>
        /// Registries are created on first request by name and then reused; see GetRegistry.
        /// </summary>
        private readonly Dictionary<string, Registry> m_registries = new Dictionary<string, Registry>();
        private readonly Dictionary<string, ICommunicationPlanData> m_data = new Dictionary<string, ICommunicationPlanData>();

        /// <summary>
        /// AddNotification appends every message here, whatever its source or type, for tests to
        /// assert on.
        /// </summary>
        public readonly List<string> Notifications = new List<string>();
        public readonly List<IStation> Stations = new List<IStation>();
        public readonly List<INetwork> Networks = new List<INetwork>();

        public IApplicationInfoProvider ApplicationInfoProvider { get { return this; } }
        public string UserApplicationDataFolderPath { get; set; }
        /// <summary>
        /// The common and user data folders are the same path, so all files land in the test's
        /// folder.
        /// </summary>
        public string CommonApplicationDataFolderPath { get { return UserApplicationDataFolderPath; } }
        public Form ApplicationWindow { get { return null; } }
        public IDataManager DataManager { get { return this; } }
        public IKeyManager KeyManager { get { return null; } }
        /// <summary>
        /// A new PluginExplorer is built on every read, so state set on one instance is not seen
        /// through the next.
        /// </summary>
        public PluginExplorer PluginExplorer { get { return new PluginExplorer(); } }
        public IPluginStore PluginStore { get { return null; } }
        public VisualHint.SmartPropertyGrid.PropertyGrid PropertyEditor { get { return m_propertyEditor; } }
        public IUniqueEntryRegistryServer UniqueEntryRegistryServer { get { return this; } }
        public IUserNotificationService UserNotificationService { get { return this; } }
        public IValidationManager ValidationManager { get { return null; } }
        public IWindowManager WindowManager { get { return null; } }

        public IEnumerable<IStation> PlanStations { get { return Stations; } }
        public IEnumerable<INetwork> PlanNetworks { get { return Networks; } }
        /// <summary>
        /// Returns an empty array rather than null, so callers can enumerate it.
        /// </summary>
        public IEnumerable<ITopology> PlanTopologies { get { return new ITopology[0]; } }
        public bool Contains(string key) { return m_data.ContainsKey(key); }
        /// <summary>
        /// Add throws on a duplicate key and Find throws on a missing key, as Dictionary does;
        /// Remove of a missing key does nothing.
        /// </summary>
        public void Add(string key, ICommunicationPlanData data) { m_data.Add(key, data); }
        public ICommunicationPlanData Find(string key) { return m_data[key]; }
        public void Remove(string key) { m_data.Remove(key); }

        /// <summary>
        /// Asking twice for the same name returns the same Registry, so entries added through one
        /// lookup are seen through the next; different names never share entries.
        /// </summary>
        public IUniqueEntryRegistry GetRegistry(string registryName)
        {
            Registry registry;
            if (!m_registries.TryGetValue(registryName, out registry))
            {
                m_registries[registryName] = registry = new Registry();
            }
            return registry;
        }

        /// <summary>
        /// A set of strings: adding an existing entry or removing a missing one is ignored.
        /// </summary>
        private class Registry : IUniqueEntryRegistry
        {
            private readonly HashSet<string> m_entries = new HashSet<string>();
            public bool Contains(string entry) { return m_entries.Contains(entry); }
            public void Add(string entry) { m_entries.Add(entry); }
            public void Remove(string entry) { m_entries.Remove(entry); }
        }

        public void AddNotification(object source, string message, UserNotificationMessageType messageType)
        {
            Notifications.Add(message);
        }
    }
}
