/*
 * Holds the state of one radio on a named port and fills it from the XML text the radio returns.
 * Each Extract method loads one response string into an XmlDocument, picks values out with the
 * XPath and attribute constants below, writes them into the public properties, marks the port
 * authenticated and logs what it found. The three Extract methods do not depend on each other;
 * each overwrites only the properties it finds values for, so earlier results survive a later
 * response that lacks them. Callers read and set the remaining properties, such as selection,
 * status text and the New* values, directly.
 */
using System;
using System.Xml;
using TorteMex.Utility.Log;
using PPS.Plugins.RF7800S.Programming;
using TorteMex.PPS.Plugin.RF7800S.Radio;


namespace TorteMex.PPS.Plugin.RF7800S.Programming
{
    public class SPRPort
    {
        #region Private Members

        /// <summary>
        /// Fixed at construction; it tags every log line this port writes.
        /// </summary>
        private readonly string m_portName;
        private RadioFirmwareVersion m_parsedFirmwareVersion;
        /// <summary>
        /// XPaths beginning with // search the whole response at any depth, and SelectSingleNode
        /// returns the first match in document order; each paired _ATTR constant names the
        /// attribute whose value is taken from that element. The firmware, serial and LEM paths
        /// have no attribute constant because element text is used instead.
        /// </summary>
        const string RESPONSE_DESCRIPTION_XPATH = "//description";
        const string RESPONSE_DESCRIPTION_ATTR = "text";
        const string RESPONSE_ROLE_ID_XPATH = "//id";
        const string RESPONSE_ROLE_ID_ATTR = "name";
        const string RESPONSE_CONFIG_ID_XPATH = "//config-id";
        const string RESPONSE_CONFIG_ID_ATTR = "name";
        const string RESPONSE_ECHELON_XPATH = "//echelon";
        const string RESPONSE_ECHELON_ATTR = "id";
        const string RESPONSE_FIRMWARE_XPATH = "//control_software_version";
        const string RESPONSE_SERIAL_XPATH = "//serial_num";
        const string RESPONSE_LEM_SERIAL_XPATH = "//lem_serial_num";
        const string RESPONSE_LEM_MAC_ADDRESS_XPATH = "//lem_ethernet_mac_address";
        const string RESPONSE_LEM_SOFTWARE_VERSION_XPATH = "//lem_software_version";


        #endregion
        #region Public Methods

        //constructor
        public SPRPort(string portName)
        {
            // A new port starts selected and active, in SSDS display mode, not authenticated, with
            // empty strings for the text fields; Description, Echelon, ConfigId, SerialNumber and
            // FirmwareVersion are not set here and stay null until a response supplies them.
            m_portName = portName;
            IsSelected = true;
            IsActive = true;
            // Stored as the enum's integer value, so readers cast it back to ProgrammingMode.
            DisplayMode = (int)ProgrammingMode.SSDS;
            BatteryLevel = "unknown";  // for default, 'unknown' means its not setup yet
            RoleId = String.Empty;
            IsAuthenticated = false;
            FillLoaderName = String.Empty;
            StationType = String.Empty;
            StatusMessage = String.Empty;
            StatusTime = String.Empty;
            NewRoleId = String.Empty;
            NewDesc = String.Empty;
            NewConfigId = String.Empty;
            NewEchelon = String.Empty;
            // Gives ParsedFirmwareVersion a default instance before any firmware response is
            // parsed.
            m_parsedFirmwareVersion = new RadioFirmwareVersion();

        }

        public string PortName
        {
            get
            {
                return m_portName;
            }
        }

        public bool IsSelected { get; set; }

        public bool IsActive { get; set; }

        public int DisplayMode { get; set; }

        public string RoleId { get; set; }

        public string BatteryLevel { get; set; }
        
        public string Description { get; set; }

        public bool IsAuthenticated { get; set; }

        public string FillLoaderName { get; set; }

        public string Echelon { get; set; }

        public string ConfigId { get; set; }

        public string SerialNumber { get; set; }

        public string FirmwareVersion { get; set; }

        public RadioFirmwareVersion ParsedFirmwareVersion
        {
            get { return m_parsedFirmwareVersion; }
            set { m_parsedFirmwareVersion = value; }
        }

        public string StationType { get; set; }

        /// <summary>
        /// The New* values start empty and nothing in this class changes them afterwards; they are
        /// kept apart from RoleId, Description, ConfigId and Echelon, which the Extract methods
        /// fill.
        /// </summary>
        public string NewRoleId { get; set; }

        public string NewDesc { get; set; }

        public string NewConfigId { get; set; }

        public string NewEchelon { get; set; }
        
        public string StatusMessage { get; set; }

        public string StatusTime { get; set; }

        public void ExtractBatteryLevelFromResponse(string response)
        {
            //battery level determined with <li_ion> battery uses compensated_available_capacity:design_capacity and <aa_pack> battery uses status element
            int batteryLevel = 0;

            XmlDocument docResponse = new XmlDocument();
            // Trim strips surrounding whitespace so any XML declaration starts at the first
            // character; malformed XML makes LoadXml throw an XmlException.
            docResponse.LoadXml(response.Trim());
            // The root element must be named status; li_ion and aa_pack are looked up only as its
            // direct children.
            XmlElement statusStation = docResponse.SelectSingleNode("status") as XmlElement;
            XmlElement liIonBattery = statusStation.SelectSingleNode("li_ion") as XmlElement;
            XmlElement aaBattery = statusStation.SelectSingleNode("aa_pack") as XmlElement;

            // Reset before parsing so a response without a usable reading shows unknown rather
            // than the previous level.
            BatteryLevel = "unknown";
            bool batteryValueIsValid = true;

            // A li_ion element takes precedence; aa_pack is read only when li_ion is absent.
            if (liIonBattery != null)
            {
                XmlElement elementCompensatedAvailableCapacity = liIonBattery.SelectSingleNode("compensated_available_capacity") as XmlElement;
                XmlElement elementDesignCapacity = liIonBattery.SelectSingleNode("design_capacity") as XmlElement;

                int capacity = 0, designCapacity = 0;
                // Valid only when both child elements exist, both parse as integers and the design
                // capacity is nonzero, which keeps the division below from dividing by zero.
                batteryValueIsValid = elementCompensatedAvailableCapacity != null &&
                                      elementDesignCapacity != null &&
                                      (Int32.TryParse(elementCompensatedAvailableCapacity.InnerText, out capacity) && Int32.TryParse(elementDesignCapacity.InnerText, out designCapacity)) &&
                                      (designCapacity != 0);

                if (batteryValueIsValid)
                {
                    // Integer percentage, truncated: 1800 of 2000 gives 180000 / 2000 = 90, and
                    // 1999 of 2000 gives 99, not 100.
                    batteryLevel = (capacity * 100) / designCapacity;
                    // Caps readings above design capacity: 2100 of 2000 computes 105 and is stored
                    // as 100.
                    batteryLevel = Math.Min(batteryLevel, 100);
                }
            }
            else if (aaBattery != null)
            {
                XmlElement elementStatus = aaBattery.SelectSingleNode("status") as XmlElement;
                batteryValueIsValid = (elementStatus != null);

                if (batteryValueIsValid)
                {
                    string statusText = elementStatus.InnerText;
                    // The AA pack reports only a status word, mapped to fixed levels: ok is 85,
                    // low is 35, critical is 0; any other word leaves the level unknown.
                    if (statusText == "ok")
                    {
                        batteryLevel = 85;
                    }
                    else if (statusText == "low")
                    {
                        batteryLevel = 35;
                    }
                    else if (statusText == "critical")
                    {
                        batteryLevel = 0;
                    }
                    else
                    {
                        batteryValueIsValid = false;
                    }
                }
            }
            else
            {
                batteryValueIsValid = false;
            }

            if (batteryValueIsValid)
            {
                // A level of 90, for example, becomes the string 90%.
                BatteryLevel = batteryLevel + @"%";
            }

            // Set even when no battery value was found, since a parsed status response is enough.
            IsAuthenticated = true;

            LogProvider.LogProviderSingleton.AppendLineToLog(String.Format("{0} Battery Level: {1}", PortName, BatteryLevel));

        }

        public void ExtractFirmwareFromResponse(string response)
        {
            // Extract XML details of station
            XmlDocument docResponse = new XmlDocument();

            docResponse.LoadXml(response.Trim());

            XmlNode serialNode = docResponse.SelectSingleNode(RESPONSE_SERIAL_XPATH);
            if (serialNode != null)
            {
                SerialNumber = serialNode.InnerText;
            }

            XmlNode firmwareNode = docResponse.SelectSingleNode(RESPONSE_FIRMWARE_XPATH);
            if (firmwareNode != null)
            {
                FirmwareVersion = firmwareNode.InnerText;
                // TryParse writes its out value straight into the backing field, replacing the
                // constructor's default instance.
                RadioFirmwareVersion.TryParse(FirmwareVersion, out m_parsedFirmwareVersion);
            }

            XmlNode lemSoftwareNode = docResponse.SelectSingleNode(RESPONSE_LEM_SOFTWARE_VERSION_XPATH);

            // Serial number and firmware keep their previous values when their elements are
            // missing, yet the port is still marked authenticated.
            IsAuthenticated = true;

            LogProvider.LogProviderSingleton.AppendLineToLog(String.Format("{0} Serial Number: {1}", PortName, SerialNumber));
            LogProvider.LogProviderSingleton.AppendLineToLog(String.Format("{0} Firmware Version: {1}", PortName, FirmwareVersion));
        }

        public void ExtractRoleFileFromResponse(string response)
        {
            /* 
                 * The response is XML 
                 * Parse it to extract the description, role id, config id and echelon
                 */

            // Extract XML details of station
            XmlDocument docResponse = new XmlDocument();

            docResponse.LoadXml(response.Trim());

            // Get Description
            XmlNode descNode = docResponse.SelectSingleNode(RESPONSE_DESCRIPTION_XPATH);

            if (descNode != null)
            {
                // The value comes from the text attribute of the first description element, not
                // from the element's inner text.
                XmlAttribute descAttr = descNode.Attributes[RESPONSE_DESCRIPTION_ATTR];

                Description = descAttr.Value;
            }

            // Get Role ID
            XmlNode roleIdNode = docResponse.SelectSingleNode(RESPONSE_ROLE_ID_XPATH);
            if (roleIdNode != null)
            {
                XmlAttribute roleIdAttr = roleIdNode.Attributes[RESPONSE_ROLE_ID_ATTR];

                RoleId = roleIdAttr.Value;
            }

            // Get Config_ID
            XmlNode configIdNode = docResponse.SelectSingleNode(RESPONSE_CONFIG_ID_XPATH);
            if (configIdNode != null)
            {
                XmlAttribute configAttr = configIdNode.Attributes[RESPONSE_CONFIG_ID_ATTR];

                ConfigId = configAttr.Value;
            }

            // Get Echelon - uses current Echelon when not present in file
            XmlNode echelonNode = docResponse.SelectSingleNode(RESPONSE_ECHELON_XPATH);
            if (echelonNode != null)
            {
                XmlAttribute echelonAttr = echelonNode.Attributes[RESPONSE_ECHELON_ATTR];
                Echelon = echelonAttr.Value;
            }

            // Logged after all four lookups, so each line shows the value now held, whether newly
            // read or left from an earlier response.
            IsAuthenticated = true;

            LogProvider.LogProviderSingleton.AppendLineToLog(String.Format("{0} Description: {1}", PortName, Description));
            LogProvider.LogProviderSingleton.AppendLineToLog(String.Format("{0} Role ID: {1}", PortName, RoleId));
            LogProvider.LogProviderSingleton.AppendLineToLog(String.Format("{0} Config ID: {1}", PortName, ConfigId));
            LogProvider.LogProviderSingleton.AppendLineToLog(String.Format("{0} Echelon: {1}", PortName, Echelon));

        }





        #endregion
    }
}
