using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TorteMex.SUS.Utility
{
    public class Switch
    {
        int position;
        string netName;
        bool covert; // translation from whether there is a netName or not
        bool assigned;
        string voxGroup;

        PTT[] pushToTalkSettings;
        bool pttOverride;

        XmlElement switchElement;

        /// <summary>
        /// The position of the switch on the radio. Cannot collide with other
        /// switches on the station.
        /// </summary>
        public int Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// The name of the VOX group this switch belongs to
        /// </summary>
        public string VoxGroup
        {
            get { return voxGroup; }
            set { voxGroup = value; }
        }

        /// <summary>
        /// The name of the network this switch terminates on. If the switch
        /// is covert, then this property will be equal to "none". If the
        /// switch terminates on a standard 56K channel, then this property
        /// will be equal to "-"
        /// </summary>
        public string NetName
        {
            get { return netName; }
            set { netName = value; }
        }

        /// <summary>
        /// Flag indicating if this switch gets forced into covert mode or not.
        /// Newer fill files default to true.
        /// </summary>
        public bool Covert
        {
            get { return covert; }
            set { covert = value; }
        }

        /// <summary>
        /// Flag indicating if the switch is assigned or not. If the switch is not
        /// assigned, it should not be written into the fill file.
        /// </summary>
        public bool Assigned
        {
            get { return assigned; }
            set { assigned = value; }
        }

        /// <summary>
        /// Collection of PTT objects that represent specific PTT functions. These
        /// only appear in the file if the switch is using specific PTT settings,
        /// instead of the global defaults.
        /// </summary>
        public PTT[] PushToTalkSettings
        {
            get { return pushToTalkSettings; }
            set { pushToTalkSettings = value; }
        }

        /// <summary>
        /// Flag indicating if this switch has PTT overrides defined or not. This is easier to keep track of
        /// instead of looking at PushToTalkSettings length all the time.
        /// </summary>
        public bool PttOverride
        {
            get { return pttOverride; }
            set { pttOverride = value; }
        }

        /// <summary>
        /// Default constructor fills out with defaults from parameter class
        /// </summary>
        public Switch()
        {
            FillFileParameters parms = FillFileParameters.GetInstance();

            position  = 0;
            assigned  = false;
            // This stays in place when a loaded switch has no covert attribute.
            covert    = true;
            netName   = FillFileParameters.DefaultNet;
            voxGroup  = FillFileParameters.DefaultVoxGroup;
            pttOverride = false;

            pushToTalkSettings = new PTT[parms.MaxSwitchPttSettings];

            for ( int i = 0; i < pushToTalkSettings.Length; i++ )
            {
                // Writing fields straight into fresh array elements relies on PTT being a value
                // type. Button n sits at index n - 1.
                pushToTalkSettings[i].ButtonNumber = i + 1;
                pushToTalkSettings[i].Function = "none";
                pushToTalkSettings[i].Group = "none";
            }

            XmlDocument doc = new XmlDocument();
            switchElement = doc.CreateElement("switch");
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="otherSwitch"></param>
        public Switch( Switch otherSwitch )
            : this ()
        {
            FillFileParameters parms = FillFileParameters.GetInstance();


            position  = otherSwitch.position;
            assigned  = otherSwitch.assigned;
            covert    = otherSwitch.covert;
            netName   = otherSwitch.netName;
            voxGroup  = otherSwitch.voxGroup;
            pttOverride = otherSwitch.PttOverride;

            pushToTalkSettings = new PTT[parms.MaxSwitchPttSettings];

            // Copies slot by slot, so the other switch's array needs at least MaxSwitchPttSettings
            // entries.
            for (int i = 0; i < pushToTalkSettings.Length; i++)
            {
                pushToTalkSettings[i] =
                    new PTT(otherSwitch.pushToTalkSettings[i].ButtonNumber,
                            otherSwitch.pushToTalkSettings[i].Function,
                            otherSwitch.pushToTalkSettings[i].Group);
            }

            // Cloned so XML edits on the copy never reach the original's element.
            switchElement = otherSwitch.switchElement.CloneNode(true) as XmlElement;
        }

        /// <summary>
        /// Loading constructor
        /// </summary>
        /// <param name="switchNode">XML node to load configuratoin from</param>
        public Switch(XmlElement switchNode)
            : this()
        {
            FillFileParameters parms = FillFileParameters.GetInstance();


            // GetAttribute returns an empty string for a missing attribute, so a switch without a
            // numeric pos throws FormatException.
            position = int.Parse(switchNode.GetAttribute("pos"));
            // Only assigned switches are written to the file, so any switch read from it counts as
            // assigned.
            assigned = true;

            // A missing net attribute yields an empty string, not the default net.
            netName = switchNode.GetAttribute("net");
            string strCovert = switchNode.GetAttribute( "covert");

            // Without the attribute the default of true stays. bool.Parse accepts "true" or
            // "false" in any case and throws on anything else.
            if (strCovert != string.Empty)
                covert = bool.Parse(strCovert);

            // Load VOX
            XmlElement voxSettings = switchNode.SelectSingleNode("vox-group") as XmlElement;

            if (voxSettings != null)
            {
                // With no vox-group element the default group stays.
                voxGroup = voxSettings.GetAttribute("name");
            }

            // Load PTT, if available
            XmlNodeList buttonNodes = switchNode.SelectNodes("ptt");

            for (int i = 0; i < buttonNodes.Count; i++)
            {
                XmlElement pttNode = buttonNodes[i] as XmlElement;

                int buttonNumber = int.Parse(pttNode.GetAttribute("num"));

                // num is 1-based, and a value outside 1 to MaxSwitchPttSettings throws. Buttons
                // not listed keep function and group "none". A repeated num overwrites the earlier
                // one.
                pushToTalkSettings[buttonNumber - 1] = new PTT(buttonNumber, pttNode.GetAttribute("func"),
                                                                pttNode.GetAttribute("group"));
            }

            // Any ptt element at all marks the switch as overriding.
            pttOverride = buttonNodes.Count > 0;

            switchElement = switchNode.CloneNode(true) as XmlElement;
        }

        public override string ToString()
        {
            return "Switch " + position;
        }

        /// <summary>
        /// Generate XML node for this switch
        /// </summary>
        /// <returns>XMLNode for the switch</returns>
        public XmlNode ToXml()
        {
            switchElement.SetAttribute("pos", position.ToString());
            switchElement.SetAttribute("net", netName);
            // Boolean.ToString gives "True" or "False", so this writes "true" or "false".
            switchElement.SetAttribute("covert", covert.ToString().ToLower());

            // Set VOX
            XmlElement voxSettings = switchElement.SelectSingleNode("vox-group") as XmlElement;

            // An existing vox-group element is always kept and updated, even back to the default.
            // A new one is created only for a non-default group.
            if (voxSettings != null)
            {
                voxSettings.SetAttribute("name", voxGroup);
            }
            else
            {
                if (voxSettings == null && !voxGroup.Equals(FillFileParameters.DefaultVoxGroup))
                {
                    voxSettings = switchElement.OwnerDocument.CreateElement("vox-group");
                    voxSettings.SetAttribute("name", voxGroup);
                    switchElement.AppendChild(voxSettings);
                }
            }

            // Set PTT overrides - easiest is to delete all and re-add everything
            XmlNodeList buttonNodes = switchElement.SelectNodes("ptt");

            foreach (XmlNode buttonNode in buttonNodes.Cast<XmlNode>().ToList())
            {
                switchElement.RemoveChild(buttonNode);
            }

            // Only add new nodes if there are overrides. Might be tricky inserting these because
            // we don't want to insert before the vox-group element if we can avoid it - it gives
            // an invalid fill.
            if (pttOverride)
            {
                List<XmlElement> pttNodes = new List<XmlElement>();

                // When overriding, every button is written, including those still set to "none".
                for (int i = 0; i < pushToTalkSettings.Length; i++)
                {
                    XmlElement pttNode = switchElement.OwnerDocument.CreateElement("ptt");
                    pttNode.SetAttribute("num", pushToTalkSettings[i].ButtonNumber.ToString());
                    pttNode.SetAttribute("func", pushToTalkSettings[i].Function);
                    pttNode.SetAttribute("group", pushToTalkSettings[i].Group);
                    pttNodes.Add(pttNode);
                }

                // If there is no vox-group element, we can simply insert these directly into the switch node
                if (voxSettings == null)
                {
                    if (switchElement.HasChildNodes)
                    {
                        // Insert the PTT nodes individually in reverse order, so they end up in the correct order
                        // in the document.
                        for (int i = pttNodes.Count - 1; i >= 0; i--)
                        {
                            // Prepending keeps the ptt elements ahead of any other children.
                            switchElement.InsertBefore(pttNodes[i], switchElement.FirstChild);
                        }
                    }
                    else
                    {
                        foreach (XmlElement pttNode in pttNodes)
                        {
                            switchElement.AppendChild(pttNode);
                        }
                    }
                }
                else // insert each directly after the vox-group element, in reverse order
                {
                    // Insert the PTT nodes individually in reverse order, so they end up in the correct order
                    // in the document.
                    for (int i = pttNodes.Count - 1; i >= 0; i--)
                    {
                        // Each insert lands directly after vox-group, so inserting buttons 3, 2
                        // and 1 in turn yields vox-group, 1, 2, 3.
                        switchElement.InsertAfter(pttNodes[i], voxSettings);
                    }
                }


            }

            // The clone still belongs to this switch's own document, so the caller must import it.
            return switchElement.CloneNode(true);
        }

        public override bool Equals(object obj)
        {
            bool result = true;

            if (obj is Switch)
            {
                Switch other = obj as Switch;

                // The kept XML element is not compared.
                result &= position.Equals(other.position);
                result &= netName.Equals(other.netName);
                result &= covert.Equals(other.covert);
                result &= assigned.Equals(other.assigned);
                result &= voxGroup.Equals(other.voxGroup);
                result &= pttOverride.Equals(other.PttOverride);

                for (int i = 0; i < pushToTalkSettings.Length; i++)
                {
                    result &= pushToTalkSettings[i].Equals(other.pushToTalkSettings[i]);
                }
            }
            else
                result = false;


            return result;
        }

        public override int GetHashCode()
        {
            // XORs the same fields Equals compares, so equal switches hash alike. Changing any
            // field changes the hash.
            int chash = position.GetHashCode() ^ netName.GetHashCode() ^ covert.GetHashCode() ^ assigned.GetHashCode() ^ voxGroup.GetHashCode() ^ pttOverride.GetHashCode();
            
            for (int i = 0; i < pushToTalkSettings.Length; i++)
            {
                chash ^= pushToTalkSettings[i].GetHashCode();
            }


            return chash;
        }
    }
}
