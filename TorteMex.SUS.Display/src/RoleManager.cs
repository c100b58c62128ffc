using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Holds one role, either read from a role file (.rol) or built from the values a radio
    /// reported. A role file is a "role-file" element holding the role that is sent to the radio
    /// (RoleKernel: role id, echelon, station type as config-id, and a leader's networking node)
    /// and the other role ids the user can choose from:
    /// <code>
    /// &lt;role-file&gt;
    ///   &lt;role&gt;&lt;id name="..."/&gt;&lt;echelon id="..."/&gt;&lt;config-id name="..."/&gt;&lt;/role&gt;
    ///   &lt;role-id name="..."/&gt;
    /// &lt;/role-file&gt;
    /// </code>
    /// Like FillManager, Extract reads the values out of the document, Save writes them back
    /// into it and SaveRoleToDisk writes the document out.
    /// </summary>
    public class RoleManager
    {
        private const string RoleFileNodeName = "role-file";
        private const string RoleNodeName = "role";
        private const string RoleIdNodeName = "id";
        private const string EchelonNodeName = "echelon";
        private const string ConfigIdNodeName = "config-id";
        private const string AlternateRoleIdNodeName = "role-id";
        private const string LeaderNetworkingNodeName = "leader-networking";
        private const string NameAttribute = "name";
        private const string IdAttribute = "id";

        private XmlDocument roleContents;
        private string roleFilePath = string.Empty;
        private string roleId = string.Empty;
        private string stationType = string.Empty;
        private List<string> roleIds = new List<string>();
        private bool validationSuccessful;

        /// <summary>
        /// Reads the role file; throws ArgumentException when it is missing or not XML.
        /// </summary>
        public RoleManager(string roleFilePath) : this(roleFilePath, new string[0])
        {
        }

        /// <summary>
        /// Reads the role file and the schemas that Validate checks it against.
        /// </summary>
        public RoleManager(string roleFilePath, string[] validationFilePaths)
        {
            this.roleContents = new XmlDocument();
            this.roleContents.XmlResolver = null;
            try
            {
                this.roleContents.Load(roleFilePath);
                foreach (string validationFile in validationFilePaths)
                {
                    using (XmlReader reader = XmlReader.Create(validationFile))
                    {
                        this.roleContents.Schemas.Add(XmlSchema.Read(reader, null));
                    }
                }
            }
            catch (Exception e)
            {
                if (e is ArgumentException)
                {
                    throw;
                }
                throw new ArgumentException(e.Message, "roleFilePath", e);
            }
            this.roleFilePath = roleFilePath;
        }

        /// <summary>
        /// A role built from the ids a radio reported. It has no file until SaveRoleToDisk is
        /// given one.
        /// </summary>
        public RoleManager(string echelonId, string roleId, string configId)
        {
            this.roleContents = new XmlDocument();
            XmlElement roleFileNode = this.roleContents.CreateElement(RoleFileNodeName);
            this.roleContents.AppendChild(roleFileNode);
            XmlElement roleNode = this.roleContents.CreateElement(RoleNodeName);
            roleFileNode.AppendChild(roleNode);
            roleNode.AppendChild(this.roleContents.CreateElement(RoleIdNodeName)).Attributes.Append(this.roleContents.CreateAttribute(NameAttribute)).Value = roleId;
            roleNode.AppendChild(this.roleContents.CreateElement(EchelonNodeName)).Attributes.Append(this.roleContents.CreateAttribute(IdAttribute)).Value = echelonId;
            roleNode.AppendChild(this.roleContents.CreateElement(ConfigIdNodeName)).Attributes.Append(this.roleContents.CreateAttribute(NameAttribute)).Value = configId;
            this.Extract();
        }

        /// <summary>
        /// A leader radio's role: the ids plus the networking node with its addresses and routes.
        /// </summary>
        public RoleManager(string echelonId, string roleId, string configId,
            LeaderRadioNetworkElement sprNdisAddress, LeaderRadioNetworkElement ethernetAddress,
            LeaderRadioNetworkElement pppAddress, List<LeaderRadioRouteElement> routes)
            : this(echelonId, roleId, configId)
        {
            XmlElement networkingNode = this.roleContents.CreateElement(LeaderNetworkingNodeName);
            this.RoleNode.AppendChild(networkingNode);
            foreach (LeaderRadioNetworkElement address in new LeaderRadioNetworkElement[] { sprNdisAddress, ethernetAddress, pppAddress })
            {
                if (address != null && address.Element != null)
                {
                    networkingNode.AppendChild(this.roleContents.ImportNode(address.Element, true));
                }
            }
            foreach (LeaderRadioRouteElement route in routes)
            {
                networkingNode.AppendChild(this.roleContents.ImportNode(route.Element, true));
            }
        }

        /// <summary>
        /// Empty for a role that came from a radio and was never saved.
        /// </summary>
        public string RoleFilePath
        {
            get { return this.roleFilePath; }
        }

        public string RoleId
        {
            get { return this.roleId; }
            set { this.roleId = value; }
        }

        /// <summary>
        /// The other role ids the user can choose from; the current RoleId is normally not in it.
        /// </summary>
        public List<string> RoleIds
        {
            get { return this.roleIds; }
        }

        /// <summary>
        /// The station (configuration) of the plan that this role uses.
        /// </summary>
        public string StationType
        {
            get { return this.stationType; }
            set { this.stationType = value; }
        }

        /// <summary>
        /// The role as it is sent to the radio: a document whose root is the role element.
        /// </summary>
        public XmlNode RoleKernel
        {
            get
            {
                XmlDocument kernel = new XmlDocument();
                kernel.AppendChild(kernel.ImportNode(this.RoleNode, true));
                return kernel;
            }
        }

        /// <summary>
        /// Reads the role id, station type and other role ids from the document; when validation
        /// fails the values are left as they were.
        /// </summary>
        public void Extract()
        {
            if (this.Validate() && this.RoleNode != null)
            {
                this.roleId = this.GetAttribute(RoleIdNodeName, NameAttribute);
                this.stationType = this.GetAttribute(ConfigIdNodeName, NameAttribute);
                this.roleIds.Clear();
                foreach (XmlElement alternate in this.roleContents.DocumentElement.SelectNodes(AlternateRoleIdNodeName))
                {
                    this.roleIds.Add(alternate.GetAttribute(NameAttribute));
                }
            }
        }

        public bool Validate()
        {
            this.validationSuccessful = true;
            if (this.roleContents.Schemas.Count > 0)
            {
                this.roleContents.Schemas.Compile();
                this.roleContents.Validate(new ValidationEventHandler(this.RoleFileValidationHandler));
            }
            return this.validationSuccessful;
        }

        /// <summary>
        /// Writes RoleId, StationType and RoleIds back into the document; nothing reaches disk
        /// until SaveRoleToDisk.
        /// </summary>
        public void Save()
        {
            this.SetAttribute(RoleIdNodeName, NameAttribute, this.roleId);
            this.SetAttribute(ConfigIdNodeName, NameAttribute, this.stationType);
            XmlElement roleFileNode = this.roleContents.DocumentElement;
            foreach (XmlNode alternate in roleFileNode.SelectNodes(AlternateRoleIdNodeName))
            {
                roleFileNode.RemoveChild(alternate);
            }
            foreach (string alternateId in this.roleIds)
            {
                XmlElement alternate = this.roleContents.CreateElement(AlternateRoleIdNodeName);
                alternate.SetAttribute(NameAttribute, alternateId);
                roleFileNode.AppendChild(alternate);
            }
        }

        /// <summary>
        /// Writes the document to the given file, which becomes RoleFilePath. An empty path (a
        /// radio's role that was never saved) keeps the role in memory only.
        /// </summary>
        public void SaveRoleToDisk(string newFilePath)
        {
            if (!string.IsNullOrEmpty(newFilePath))
            {
                this.roleContents.Save(newFilePath);
                this.roleFilePath = newFilePath;
            }
        }

        private XmlElement RoleNode
        {
            // A role file holds the role element; a RoleKernel (what the fill sends) is the role element.
            get { return this.roleContents.DocumentElement.SelectSingleNode("self::" + RoleNodeName + "|" + RoleNodeName) as XmlElement; }
        }

        private string GetAttribute(string nodeName, string attributeName)
        {
            XmlElement element = this.RoleNode.SelectSingleNode(nodeName) as XmlElement;
            return (element != null) ? element.GetAttribute(attributeName) : string.Empty;
        }

        private void SetAttribute(string nodeName, string attributeName, string value)
        {
            XmlElement element = this.RoleNode.SelectSingleNode(nodeName) as XmlElement;
            if (element == null)
            {
                element = this.roleContents.CreateElement(nodeName);
                this.RoleNode.AppendChild(element);
            }
            element.SetAttribute(attributeName, value);
        }

        private void RoleFileValidationHandler(object sender, ValidationEventArgs e)
        {
            this.validationSuccessful = false;
            Logger.Log(LogLevel.Error, "*** RoleManager - XML validation error - " + e.Message);
        }
    }
}
