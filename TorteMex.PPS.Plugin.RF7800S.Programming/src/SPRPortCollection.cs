namespace TorteMex.PPS.Plugin.RF7800S.Programming
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Microsoft.Win32;
    
    /// <summary>
    /// Holds the application ports keyed by port name, along with the collection-wide choices of
    /// what to program.
    /// </summary>
    public class SPRPortCollection : IEnumerable<SPRPort>, IDisposable
    {
        #region Constants

        private const String USB_REGISTRY_KEY = "SYSTEM\\CurrentControlSet\\Enum\\usbcdcacm";

        private const String USB_SPR_APP_PORT_SUBKEY = "Vid_19a5&Pid_0012&MI_02";

        private const String USB_PARAMETERS_SUBKEY = "\\Device Parameters";
            
        private const String USB_PORT_NAME_SUBKEY = "PortName";

        #endregion

        #region Data

        private Boolean m_disposed;

        private Boolean m_programPlan;

        private Boolean m_programKeys;

        private Boolean m_programCam;

        private readonly Dictionary<String, SPRPort> m_sprPorts;

        #endregion

        #region Construction

        public SPRPortCollection()
        {
            this.m_disposed = false;
            this.m_sprPorts = new Dictionary<String, SPRPort>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Keeps the entry so it can be reactivated later, but drops its authentication and
        /// per-device details. An unknown port name is ignored.
        /// </summary>
        public void SetInactive(String portName)
        {
            if (this.m_sprPorts.ContainsKey(portName))
            {
                // This SPR port is now inactive.
                this.m_sprPorts[portName].IsActive = false;

                // The authentication flag needs to be cleared.
                this.m_sprPorts[portName].IsAuthenticated = false;

                // Reset the fill loader and battery level.
                this.m_sprPorts[portName].BatteryLevel = "unknown";
                this.m_sprPorts[portName].FillLoaderName = String.Empty;
            }
        }

        public bool Contains(String portName)
        {
            bool contains = false;
            // An entry that is present but inactive counts as not contained.
            if (this.m_sprPorts.ContainsKey(portName) && this.m_sprPorts[portName].IsActive)
            {
                // The required port is in the dictionary and it is active.
                contains = true;
            }

            // Return the search result.
            return contains;
        }

        /// <summary>
        /// Syncs the dictionary with ports that are both listed in the registry and present on the
        /// machine. A new port gets a fresh entry. A known port is marked active again but keeps
        /// its authentication flag. A registry port that is no longer present is removed outright.
        /// Ports not listed in the registry are never touched here.
        /// </summary>
        public bool EnumerateDevices()
        {
            // Get the list of SPR application ports from the registry.
            StringCollection registrySerialPorts = GetSPRAppPortsFromRegistry();

            // Get the list of serial port names.
            StringCollection devicePortNames = new StringCollection();
            devicePortNames.AddRange(SerialPort.GetPortNames());

            // Process the list of SPR application ports.
            foreach (String registryAppPortName in registrySerialPorts)
            {
                if (devicePortNames.Contains(registryAppPortName))
                {
                    if (!this.m_sprPorts.ContainsKey(registryAppPortName))
                    {
                        // This is a new SPR port so add it to the dictionary.
                        this.m_sprPorts.Add(registryAppPortName, new SPRPort(registryAppPortName));
                    }
                    else
                    {
                        // This SPR port is now active.
                        this.m_sprPorts[registryAppPortName].IsActive = true;
                    }
                }
                else if (this.m_sprPorts.ContainsKey(registryAppPortName))
                {
                    // This SPR port is not longer active so remove it from the port list.
                    this.m_sprPorts.Remove(registryAppPortName);
                }
            }

            // This counts inactive entries too, so any entry that is not authenticated makes this
            // true.
            return IsAuthenticationNeeded();
        }

        /// <summary>
        /// Reads the registry on every call instead of using the dictionary, so a port can be an
        /// application port without being tracked. The match ignores case.
        /// </summary>
        public Boolean IsAppPort(String portName)
        {
            Boolean isAppPort = false;

            StringCollection ports = GetSPRAppPortsFromRegistry();
            foreach (String appPortName in ports)
            {
                if (portName.Equals(appPortName, StringComparison.OrdinalIgnoreCase))
                {
                    isAppPort = true;
                    break;
                }
            }

            // Return the search result.
            return isAppPort;
        }

        /// <summary>
        /// Same test as Contains: only active entries count.
        /// </summary>
        public Boolean IsActiveApplicationPort(String portName)
        {
            Boolean found = false;

            // Search the collection.
            if (this.m_sprPorts.ContainsKey(portName) && this.m_sprPorts[portName].IsActive)
            {
                found = true;
            }

            // Return the search result.
            return found;
        }

        public List<SPRPort> SPRPorts
        {
            get
            {
                List<SPRPort> sprPorts;
                // Returns a snapshot copy, so callers may iterate it while the dictionary changes.
                lock (this.m_sprPorts)
                {
                    sprPorts = new List<SPRPort>(this.m_sprPorts.Values);
                }

                return sprPorts;
            }
        }

        public SPRPort this[String portName] 
        { 
            get
            {
                // Throws KeyNotFoundException for a port name that is not tracked.
                return this.m_sprPorts[portName];
            }
        }

        /// <summary>
        /// Returns the first match in dictionary order, or null if none matches. Inactive ports are
        /// searched too, though SetInactive blanks their fill loader name.
        /// </summary>
        public SPRPort FindByFillLoaderName(String fillLoaderName)
        {
            SPRPort sprPort = null;

            // Search the collection.
            foreach (SPRPort currentSprPort in this.m_sprPorts.Values)
            {
                // The comparison is ordinal and case-sensitive. A null argument never matches.
                if (currentSprPort.FillLoaderName.Equals(fillLoaderName))
                {
                    // This SPR port matches the fill loader name.
                    sprPort = currentSprPort;
                    break;
                }
            }

            // Return the search result.
            return sprPort;
        }

        /// <summary>
        /// Returns the first match, or null. Inactive ports are included.
        /// </summary>
        public SPRPort FindByRoleId(String roleId)
        {
            SPRPort sprPort = null;

            // Search the collection.
            foreach (SPRPort currentSprPort in this.m_sprPorts.Values)
            {
                if (currentSprPort.RoleId.Equals(roleId))
                {
                    // This SPR port matches the role id.
                    sprPort = currentSprPort;
                    break;
                }
            }

            // Return the search result.
            return sprPort;
        }
        
        public Int32 Count
        {
            get { return this.m_sprPorts.Count; }
        }

        /// <summary>
        /// Includes inactive entries. For example, one active authenticated port plus two inactive
        /// ports gives 2.
        /// </summary>
        public Int32 CountNotAuthenticated
        {
            get
            {
                Int32 count = (from sprPort in this.m_sprPorts.Values
                               where !sprPort.IsAuthenticated
                               select sprPort).Count();
                return count;
            }
        }

        /// <summary>
        /// Only active entries are counted, so the two inactive ports in the example above give 0.
        /// </summary>
        public Int32 CountActiveNotAuthenticated
        {
            get
            {
                Int32 count = (from sprPort in this.m_sprPorts.Values
                               where sprPort.IsActive && !sprPort.IsAuthenticated
                               select sprPort).Count();
                return count;
            }
        }

        public Boolean ProgramPlan
        {
            get { return this.m_programPlan; }
            set { this.m_programPlan = value; }
        }

        public Boolean ProgramKeys
        {
            get { return this.m_programKeys; }
            set { this.m_programKeys = value; }
        }

        public Boolean ProgramCam
        {
            get { return this.m_programCam; }
            set { this.m_programCam = value; }
        }

        /// <summary>
        /// Removing an unknown name is a no-op.
        /// </summary>
        public void Remove(String portName)
        {
            // Remove the SPR port from the port list.
            this.m_sprPorts.Remove(portName);
        }

        /// <summary>
        /// Refreshes only the one requested port. Unlike EnumerateDevices, re-adding a known port
        /// clears its authentication flag, and a port that has gone away stays in the dictionary
        /// marked inactive rather than being removed. An unknown name, or one not in the registry,
        /// changes nothing.
        /// </summary>
        public Boolean Add(String portName)
        {
            // Get the list of SPR application ports from the registry.
            StringCollection registrySerialPorts = GetSPRAppPortsFromRegistry();

            // Get the list of serial port names.
            StringCollection devicePortNames = new StringCollection();
            devicePortNames.AddRange(SerialPort.GetPortNames());

            // Process the list of SPR application ports.
            foreach (String registryAppPortName in registrySerialPorts)
            {
                // Compare name to requested port name.
                if (portName.Equals(registryAppPortName, StringComparison.OrdinalIgnoreCase))
                {
                    // This is the port we're looking for.
                    if (devicePortNames.Contains(registryAppPortName))
                    {
                        if (!this.m_sprPorts.ContainsKey(registryAppPortName))
                        {
                            // This is a new SPR port so add it to the dictionary.
                            this.m_sprPorts.Add(registryAppPortName, new SPRPort(registryAppPortName));
                        }
                        else
                        {
                            // If the port is already in the list, just need to update a couple of flags.
                            this.m_sprPorts[registryAppPortName].IsActive = true;
                            this.m_sprPorts[registryAppPortName].IsAuthenticated = false;
                        }
                    }
                    else if (this.m_sprPorts.ContainsKey(registryAppPortName))
                    {
                        // This SPR port is not longer active so just set the active flag to false.
                        this.m_sprPorts[registryAppPortName].IsActive = false;
                    }

                    // No need to go any further.
                    break;
                }
            }

            return IsAuthenticationNeeded();
        }

        /// <summary>
        /// ContainsValue compares entries, not port names. Adding a different object whose PortName
        /// is already a key makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public Boolean Add(SPRPort port)
        {
            Boolean added = false;
            if (!this.m_sprPorts.ContainsValue(port))
            {
                this.m_sprPorts.Add(port.PortName, port);
                added = true;
            }

            // Return the operation result.
            return added;
        }

        public void Clear()
        {
            this.m_sprPorts.Clear();
        }

        /// <summary>
        /// Forces every port, active or not, to be authenticated again.
        /// </summary>
        public void ClearAllAuthenticationFlags()
        {
            foreach (SPRPort sprPort in this.m_sprPorts.Values)
            {
                // This port must be retested.
                sprPort.IsAuthenticated = false;
            }
        }

        public void ClearIsAuthenticated(string portName)
        {
            // Throws KeyNotFoundException for a port name that is not tracked.
            this.m_sprPorts[portName].IsAuthenticated = false;
        }

        public void ClearStatus()
        {
            foreach (SPRPort sprPort in this.m_sprPorts.Values)
            {
                sprPort.StatusMessage = String.Empty;
                sprPort.StatusTime = String.Empty;
            }
        }

        public Boolean AnySelected()
        {
            Boolean anySelected = false;
            foreach (SPRPort sprPort in this.m_sprPorts.Values)
            {
                // A selected port counts only once it is authenticated.
                if (sprPort.IsAuthenticated && sprPort.IsSelected)
                {
                    // At least one SPR port is ready and selected.
                    anySelected = true;
                    break;
                }
            }

            // Return the operation result.
            return anySelected;
        }

        public Boolean AnyActive()
        {
            Boolean anyActive = false;
            foreach (SPRPort sprPort in this.m_sprPorts.Values)
            {
                // An empty collection gives false.
                if (sprPort.IsActive)
                {
                    // At least one SPR port is active.
                    anyActive = true;
                    break;
                }
            }

            // Return the operation result.
            return anyActive;
        }

        /// <summary>
        /// An empty collection gives false, so with no ports no authentication is requested.
        /// </summary>
        public Boolean IsAuthenticationNeeded()
        {
            Boolean authenticateNeeded = false;
            foreach (SPRPort sprPort in this.m_sprPorts.Values)
            {
                if (!sprPort.IsAuthenticated)
                {
                    // At least one SPR port is not authenticated.
                    authenticateNeeded = true;
                    break;
                }
            }

            // Return the operation result.
            return authenticateNeeded;
        }

        #endregion

        #region IEnumerable<SPRPort> Members

        public IEnumerator<SPRPort> GetEnumerator()
        {
            // Enumerates the live dictionary, so adding or removing ports during enumeration
            // throws InvalidOperationException.
            return this.m_sprPorts.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.m_sprPorts.Values.GetEnumerator();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Repeat calls do nothing. Disposal only empties the dictionary, and the collection stays
        /// usable afterwards.
        /// </summary>
        public void Dispose()
        {
            if (!this.m_disposed)
            {
                Clear();

                this.m_disposed = true;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns an empty collection when either registry key is missing, so callers then see no
        /// application ports and leave existing entries alone.
        /// </summary>
        private static StringCollection GetSPRAppPortsFromRegistry()
        {
            // Create a collection of SPR application port names.
            StringCollection sprSerialPorts = new StringCollection();

            // Open the USB Communication Device Class key.
            RegistryKey usbComDeviceClass = Registry.LocalMachine.OpenSubKey(USB_REGISTRY_KEY);
            if (usbComDeviceClass != null)
            {
                // Open the SPR application Vid & Pid key.
                RegistryKey sprApplicationPortSubKey = usbComDeviceClass.OpenSubKey(USB_SPR_APP_PORT_SUBKEY);
                if (sprApplicationPortSubKey != null)
                {
                    // Process each USB device.
                    foreach (String portSubkeyName in sprApplicationPortSubKey.GetSubKeyNames())
                    {
                        // Open the device parameters subkey.
                        RegistryKey portSubkey = sprApplicationPortSubKey.OpenSubKey(portSubkeyName + USB_PARAMETERS_SUBKEY);
                        if (portSubkey != null)
                        {
                            // Save the port name.
                            sprSerialPorts.Add((String)portSubkey.GetValue(USB_PORT_NAME_SUBKEY));
                        }
                    }
                }
            }

            return sprSerialPorts;
        }
        
        #endregion
    }
}
