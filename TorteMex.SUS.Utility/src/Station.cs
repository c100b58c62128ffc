using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TorteMex.SUS.Utility
{
    /// <summary>
    /// Represents a single radio (with its network switches)
    /// </summary>
    public class Station
    {
        /// <summary>
        /// Holds the station's XML, including content this class does not model, so ToXml can write
        /// it back. A fresh station starts from an empty config element.
        /// </summary>
        string name;
        Switch [] switches;
        XmlElement stationNode;

        /// <summary>
        /// Readable name of the station
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        // List and layout of all network switches on the station
        public Switch [] Switches
        {
            get { return switches; }
            set { switches = value; }
        }

        // Default constructor fills out parameters with the defaults from the parameter class.
        public Station()
        {
            FillFileParameters parms = FillFileParameters.GetInstance();

            name      = "NewStation";

            // Slots are indexed by Position - 1, so positions run from 1 to MaxNumberOfSwitches.
            // Every slot holds a Switch, assigned or not.
            switches = new Switch [parms.MaxNumberOfSwitches];

            for (int i = 0; i < switches.Length; i++)
            {
                switches[i] = new Switch();
                switches[i].Position = i + 1;
            }

            stationNode = (new XmlDocument()).CreateElement("config");

            // A station always has switch 1 assigned to no network/56K (none)
            switches[0].Assigned = true;
            switches[0].NetName = FillFileParameters.DefaultNet;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="otherStation"></param>
        public Station(Station otherStation)
            : this()
        {
            FillFileParameters parms = FillFileParameters.GetInstance();

            name  = otherStation.name;

            // Copy switches over, making sure to load them into the correct slot
            for (int i = 0; i < otherStation.switches.Length; i++)
            {
                // Each copy lands in the slot for its own Position. A position outside 1 to
                // MaxNumberOfSwitches throws IndexOutOfRangeException.
                switches[otherStation.switches[i].Position - 1] = new Switch(otherStation.switches[i]);
            }

            stationNode = otherStation.stationNode.CloneNode(true) as XmlElement;
        }

        /// <summary>
        /// Loading constructor
        /// </summary>
        /// <param name="node">XML config node to load from</param>
        public Station(XmlElement node)
            : this()
        {
            FillFileParameters parms = FillFileParameters.GetInstance();

            name = node.GetAttribute("id");

            XmlNodeList switchNodes = node.SelectNodes("switch");

            for (int i = 0; i < switchNodes.Count; i++)
            {
                Switch thisSwitch = new Switch(switchNodes[i] as XmlElement);

                // Switches absent from the XML keep their unassigned defaults. Switch 1 stays
                // assigned to the default net unless the file defines it. A repeated pos
                // overwrites the earlier one.
                switches[thisSwitch.Position - 1] = thisSwitch;
            }

            // Cloned so later edits to this station never change the source document.
            stationNode = node.CloneNode(true) as XmlElement;
        }

        /// <summary>
        /// Generate XML node for this object.
        /// </summary>
        /// <returns></returns>
        public XmlNode ToXml()
        {
            // Stub in an 'id' attribute
            stationNode.SetAttribute("id", name);

            // Switch elements are dropped and rebuilt from the model, so unassigned switches leave
            // the output while other children and attributes stay.
            XmlNodeList switchNodes = stationNode.SelectNodes("switch");
            for (int i = 0; i < switchNodes.Count; i++)
            {
                stationNode.RemoveChild(switchNodes[i]);
            }

            // Add switch nodes for all assigned switches
            for (int i = 0; i < switches.Length; i++)
            {
                if (switches[i].Assigned == true)
                {
                    // The switch element belongs to its own XmlDocument, so it must be imported
                    // before appending. Rebuilt switches end up after any other children.
                    XmlNode switchNode = stationNode.OwnerDocument.ImportNode(switches[i].ToXml(), true);

                    stationNode.AppendChild(switchNode);
                }
            }

            // The clone still belongs to this object's document, so the caller must import it.
            return stationNode.CloneNode(true);
        }

        public override string ToString()
        {
            return name;
        }

        public override bool Equals(object obj)
        {
            
            bool result = true;
            if (obj is Station)
            {
                Station otherStation = obj as Station;
                result &= name.Equals(otherStation.name);
                for (int i = 0; i < switches.Length; i++)
                {
                    // The kept XML content is not compared.
                    result &= switches[i].Equals(otherStation.switches[i]);
                }
            }
            else
                result = false;
             
            return result;
        }

        public override int GetHashCode()
        {
            // Equal stations share a name, so hashing only the name stays consistent with Equals.
            // Renaming a station while it is in a hash set changes its hash.
            return name.GetHashCode();
        }
    }
}
