/*
 * Net holds one net entry (name, key tag, power level, push-to-talk button settings and SA data)
 * together with an XmlElement that mirrors them. A Net is built with defaults, copied from another
 * Net, or read from an existing net element. ToXml writes the fields back into that kept element,
 * leaves its other child nodes where they are, and returns a deep copy. Equals compares every
 * field, while GetHashCode uses only the name.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace TorteMex.SUS.Utility {
    /// <summary>
    /// Class for holding Name, Key (tag), Power setting, PTT settings and SA data of a net, which represents
    /// each of the entries that we want to save in the file/protocol.
    /// </summary>
    public class Net {
        /// <summary>
        /// Name of network; stored as an attribute to the net node.
        /// </summary>
        private string name;
        public string Name {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Selected key tag; stored as an attribute of the key node under net node.
        /// </summary>
        private string keyTag;
        public string KeyTag {
            get { return keyTag; }
            set { keyTag = value; }
        }
        /// <summary>
        /// Selected power level; stored as an attribute of the power node under net node.
        /// </summary>
        private int powerLevel;
        public int PowerLevel {
            get { return powerLevel; }
            set { powerLevel = value; }
        }
        /// <summary>
        /// Contains PTT settings; stored as multiple ptt nodes under the net node.
        /// </summary>
        private PTT[] pushToTalkSettings;
        public PTT[] PushToTalkSettings {
            get { return pushToTalkSettings; }
            set { pushToTalkSettings = value; }
        }

        /// <summary>
        /// Written as the sa child, which ToXml replaces in place or appends as the last child of
        /// the net node.
        /// </summary>
        private SAData saData;
        public SAData SaData {
            get { return saData; }
            set { saData = value; }
        }

        /// <summary>
        /// The actual XML node that we're storing this information within.
        /// </summary>
        protected XmlElement netNode;
        protected XmlElement NetNode {
            get { return netNode; }
            set { netNode = value; }
        }



        /// <summary>
        /// The PTT array length comes from MaxNetPttSettings, and buttons are numbered from 1. With
        /// a maximum of 3, it holds buttons 1, 2 and 3, each with "none" for function and group.
        /// The net element belongs to its own new XmlDocument, so ToXml can always use
        /// OwnerDocument.
        /// </summary>
        public Net() {
            FillFileParameters parms = FillFileParameters.GetInstance();
            name = "NewNet";
            keyTag = "";
            powerLevel = 2; 
            pushToTalkSettings = new PTT[parms.MaxNetPttSettings];
            for (int i = 0; i < pushToTalkSettings.Length; i++) {
                pushToTalkSettings[i] = new PTT(i + 1, "none", "none");
            }
            saData = new SAData();
            netNode = (new XmlDocument()).CreateElement("net");
        }
        /// <summary>
        /// Calling this() first sizes the PTT array from MaxNetPttSettings, and each entry is then
        /// rebuilt by index as a new PTT.
        /// </summary>
        public Net(Net otherNet)
            : this() {
            name = otherNet.name;
            keyTag = otherNet.keyTag;
            powerLevel = otherNet.powerLevel;
            for (int i = 0; i < otherNet.pushToTalkSettings.Length; i++) {
                pushToTalkSettings[i] = new PTT(
                      otherNet.pushToTalkSettings[i].ButtonNumber
                    , otherNet.pushToTalkSettings[i].Function
                    , otherNet.pushToTalkSettings[i].Group);
            }
            saData = new SAData(otherNet.saData);
            // The deep clone keeps ToXml calls on the copy from editing the other net's node.
            netNode = otherNet.netNode.CloneNode(true) as XmlElement;
        }
        /// <summary>
        /// Defaults from this() remain for anything absent: no key or power child keeps "" and 2. A
        /// non-numeric level makes int.Parse throw. The ptt children fill array slots in document
        /// order from index 0, and later slots keep their defaults. A ptt without num, func or
        /// group fails on the null attribute.
        /// </summary>
        public Net(XmlElement newNetNode)
            : this() {
            name = newNetNode.GetAttribute("name");
            XmlElement key = newNetNode.SelectSingleNode("key") as XmlElement;
            if (key != null) {
                keyTag = key.GetAttribute("tag");
            }
            XmlElement power = newNetNode.SelectSingleNode("power") as XmlElement;
            if (power != null) {
                powerLevel = int.Parse(power.GetAttribute("level"));
            }
            XmlNodeList ptts = newNetNode.SelectNodes("ptt");
            for (int i = 0; i < ptts.Count; i++) {
                pushToTalkSettings[i] = new PTT(
                      int.Parse(ptts[i].Attributes["num"].Value)
                    , ptts[i].Attributes["func"].Value
                    , ptts[i].Attributes["group"].Value);
            }
            
            XmlNode saNode = newNetNode.SelectSingleNode("sa");
            if (saNode != null) {
                saData = new SAData(saNode as XmlElement);
            }
            // The clone shares the source element's OwnerDocument, so nodes created in ToXml
            // belong to that document without changing the caller's element.
            netNode = newNetNode.CloneNode(true) as XmlElement;
        }
        
        
        /// <summary>
        /// Updates the stored XML node (NetNode) and returns a copy of it.
        /// </summary>
        /// <returns>The XML node representing this data</returns>
        public virtual XmlNode ToXml() {

            // create the name
            this.netNode.SetAttribute("name", this.Name);

            XmlElement keyElement = this.netNode.SelectSingleNode("key") as XmlElement;
            // When the key child is missing, it is created and placed as the first child.
            if (keyElement == null) {
                keyElement = this.netNode.OwnerDocument.CreateElement("key");
                this.netNode.InsertBefore(keyElement, this.netNode.FirstChild);
            }
            keyElement.SetAttribute("tag", this.KeyTag);

            XmlElement powerElement = this.netNode.SelectSingleNode("power") as XmlElement;

            if (powerElement == null) {
                powerElement = this.netNode.OwnerDocument.CreateElement("power");

                // When there is no freq child, InsertAfter with a null reference inserts power at
                // the very beginning, ahead of the key.
                XmlElement freqNode = this.netNode.SelectSingleNode("freq") as XmlElement;
                this.netNode.InsertAfter(powerElement, freqNode);
            }
            powerElement.SetAttribute("level", this.PowerLevel.ToString());

            // search for and remove any ptt nodes already present
            XmlNodeList pttList = this.netNode.SelectNodes("ptt");
            foreach (XmlNode pttEntry in pttList) {
                this.netNode.RemoveChild(pttEntry);
            }

            // create a collection of push to talk elements
            List<XmlElement> pttSettings = new List<XmlElement>();

            // One ptt element is built for every array slot, including buttons still set to
            // "none".
            for (int i = 0; i < pushToTalkSettings.Length; i++) {
                XmlElement newPTT = this.netNode.OwnerDocument.CreateElement("ptt");
                newPTT.SetAttribute("num", this.pushToTalkSettings[i].ButtonNumber.ToString());
                newPTT.SetAttribute("func", this.pushToTalkSettings[i].Function);
                newPTT.SetAttribute("group", this.pushToTalkSettings[i].Group);
                pttSettings.Add(newPTT);
            }
            XmlNode breakINNode = this.netNode.SelectSingleNode("breakin");
            XmlNode slotNode = this.netNode.SelectSingleNode("slot");
            // Every element goes in right after the same anchor, so each one pushes the earlier
            // ones down. Reversing restores order: [1,2,3] becomes [3,2,1], and inserting gives
            // anchor,3, then anchor,2,3, then anchor,1,2,3.
            pttSettings.Reverse();
            // The ptt block goes after breakin when it exists, otherwise after slot, otherwise
            // after power.
            if (breakINNode != null) {

                foreach (XmlElement pttElement in pttSettings) {
                    this.netNode.InsertAfter(pttElement, breakINNode);
                }
            }
            else if (slotNode != null) {
                foreach (XmlElement pttElement in pttSettings) {
                    this.netNode.InsertAfter(pttElement, slotNode);
                }
            }
            else {
                foreach (XmlElement pttElement in pttSettings) {
                    this.netNode.InsertAfter(pttElement, powerElement);
                }
            }
            // ImportNode copies the SA element into the net node's document, which it needs before
            // it can be inserted there.
            XmlNode saNode = this.netNode.OwnerDocument.ImportNode(this.saData.ToXml(), true);

            XmlNode originalSaNode = this.netNode.SelectSingleNode("sa");
            if (originalSaNode == null) {
                // Inserting after LastChild appends the sa node at the end. LastChild is not null
                // here because key and power were added above.
                this.netNode.InsertAfter(saNode, this.netNode.LastChild);
            }
            else {
                this.netNode.ReplaceChild(saNode, originalSaNode);
            }
            // A copy is returned so that callers cannot edit the kept node directly.
            return this.netNode.CloneNode(true);
        }

        public override string ToString() {
            return this.name;
        }

        /// <summary>
        /// Any non-Net argument, including null, gives false. The PTT loop runs over this object's
        /// array length and reads the other array at the same indexes.
        /// </summary>
        public override bool Equals(object obj) {
            bool result = true;
            if (obj is Net) {
                Net other = obj as Net;
                result &= this.name.Equals(other.name);
                result &= this.keyTag.Equals(other.keyTag);
                result &= this.powerLevel.Equals(other.powerLevel);
                result &= this.saData.Equals(other.saData);
                for (int i = 0; i < pushToTalkSettings.Length; i++) {
                    result &= this.pushToTalkSettings[i].Equals(other.pushToTalkSettings[i]);
                }
            }
            else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Only the name is hashed. This stays consistent with Equals, because nets that are equal
        /// always have equal names.
        /// </summary>
        public override int GetHashCode() {
            return this.name.GetHashCode();
        }
    }
}
