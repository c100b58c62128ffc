using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Utility;
using System.Diagnostics;


namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// This class contains a list of role ID values used by the Role ID feature.
    /// </summary>
    [Serializable]
    public class RoleIDList : Configuration<AbstractRF7800SStation>
    {
        #region Constants

        private const string XML_ROLE_NODE = @"role";
        private const string XML_ECHELON_NODE = @"echelon";
        private const string XML_ECHELON_ID_ATTR = @"id";
        private const string XML_ROLES_NODE = @"roles";
        private const string TYPE_NAME = @"RoleIDList";
        private const string SERIALIZATION_IDENTIFIER = @"RoleIDListSerializationVersion";
        private const int SERIALIZATION_VERSION = 3;
        private const string SERIALIZATION_ROLE_ID_LIST = @"RoleIDList";
        private const string SERIALIZATION_ECHELON = @"Echelon";

        #endregion Constants

        #region Constructors
        
        /// <summary>
        /// Starts with no role IDs; nothing is registered in the plan-wide name set until AddRoleID
        /// is called.
        /// </summary>
        public RoleIDList(AbstractRF7800SStation parent)
            : base(parent)
        {
            m_roleIDs = new List<RoleIDSetting>();
        }
        
        public RoleIDList(AbstractRF7800SStation parent, RoleIDList other)
            : base(parent, other)
        {
            m_roleIDs = new List<RoleIDSetting>();

            // Each setting is copied so edits to the copy never touch the source list. The copied
            // names are not registered again, because the source's names are already in the
            // plan-wide set and a second entry would not be added.
            foreach (RoleIDSetting setting in other.m_roleIDs)
            {
                RoleIDSetting tmp = new RoleIDSetting(setting);
                // The copy must have this list's handler, or renaming a copied setting would leave
                // its old name reserved in the plan-wide set.
                tmp.NameChanged += new RoleIDNameChangedEventHandler(roleID_NameChanged);
                
                m_roleIDs.Add(tmp);
            }

            m_echelon = other.m_echelon;
        }
        #endregion Constructors

        #region Properties

        [Reportable(DisplayMode.TableRows)]
        public RoleIDSetting[] RoleIDs
        {
            get { return m_roleIDs.ToArray(); }
        }

        /// <summary>Add a role ID</summary>
        /// <param name="roleID">The role to be added</param>
        public void AddRoleID(RoleIDSetting roleID)
        {
            // Names are unique across the whole plan, not only this list. A name held by any
            // station is rejected here before anything changes, so the list and the set stay in
            // step.
            if (RoleIDsInUseData.IsRoleIDNameInUse(roleID.Name))
            {
                throw new InvalidOperationException(string.Format(CoreResource.RoleIDInUse, roleID.Name));
            }

            // The name is reserved before the setting joins the list, and the handler is attached
            // last, so later renames keep the plan-wide set current.
            RoleIDsInUseData.AddRoleID(roleID.Name);
            m_roleIDs.Add(roleID);

            //Reregister the hander for the NameChanged
            roleID.NameChanged += new RoleIDNameChangedEventHandler(roleID_NameChanged);
        }
        
        /// <summary>Sets the new name of the role ID and informs the role IDs that are in use of the change</summary>
        /// <param name="sender">The object that is sending this notification</param>
        /// <param name="e">The arguments associated with this notification</param>
        private void roleID_NameChanged(object sender, RoleIDNameChangedEventArgs e)
        {
            // The old name is released before the new one is checked. Renaming to the same name
            // never gets here, because the Name setter raises the event only when the value
            // changes.
            if (RoleIDsInUseData.IsRoleIDNameInUse(e.OldName))
            {
                RoleIDsInUseData.RemoveRoleID(e.OldName);
            }

            // This check runs after the setting already holds the new name. If it throws, the old
            // name is released and the new one is not reserved, so the caller has to put the name
            // back.
            if (RoleIDsInUseData.IsRoleIDNameInUse(e.NewName))
            {
                throw new InvalidOperationException(string.Format(CoreResource.RoleIDInUse, e.NewName));
            }

            RoleIDsInUseData.AddRoleID(e.NewName);
        }
        #endregion Properties
        
        #region Member Functions

        public bool RemoveRoleID(RoleIDSetting roleID)
        {
            // The name is released even if the setting turns out not to be in this list.
            if (RoleIDsInUseData.IsRoleIDNameInUse(roleID.Name))
            {
                RoleIDsInUseData.RemoveRoleID(roleID.Name);
            }

            return m_roleIDs.Remove(roleID);
        }

        public bool RemoveRoleID(string roleIDName)
        {
            bool result = false;

            // Only the first setting with a matching name is removed. The loop stops at once
            // because removing it shifts the list under the index.
            for (int i = 0; i < m_roleIDs.Count; i++)
            {
                if (roleIDName == m_roleIDs[i].Name)
                {
                    RemoveRoleID(m_roleIDs[i]);

                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>Gets or sets the echelon shared by the role IDs.</summary>
        public string Echelon
        {
            get { return m_echelon; }
            set { m_echelon = value; }
        }
        
        /// <summary>Converts this plugin's Role ID section to xml.</summary>
        /// <param name="parentNode">The parent node for this plugin's Role ID section.</param>
        public override void ToXml(XmlNode parentNode)
        {
            XmlDocument document = parentNode.OwnerDocument;

            XmlElement roleNode = document.CreateElement(XML_ROLE_NODE);

            XmlElement echelonNode = document.CreateElement(XML_ECHELON_NODE);
            XmlAttribute echelonAttribute = document.CreateAttribute(XML_ECHELON_ID_ATTR);

            // The echelon attribute is always written, as an empty value when no echelon is set.
            echelonAttribute.Value = m_echelon;

            echelonNode.Attributes.Append(echelonAttribute);

            roleNode.AppendChild(echelonNode);

            XmlElement rolesNode = document.CreateElement(XML_ROLES_NODE);

            // Each setting appends its own element under the roles element, keeping list order.
            foreach (RoleIDSetting roleIDSetting in m_roleIDs)
            {
                roleIDSetting.ToXml(rolesNode);
            }

            roleNode.AppendChild(rolesNode);

            parentNode.AppendChild(roleNode);
        }

        #endregion Member Functions

        #region Serialization

        protected override void OnObjectDeserializationComplete()
        {
            base.OnObjectDeserializationComplete();

            // After loading, a list whose station is not a clone drops its role IDs. Only lists
            // that belong to a clone keep them.
            if ((Parent != null) &&
                !Parent.IsClone)
            {
                m_roleIDs.Clear();
            }
        }

        /// <summary>Constructs this class during deserialization.</summary>
        /// <param name="info">The serialization info used to store and retrieve data.</param>
        /// <param name="context">The streaming context.</param>
        protected RoleIDList(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // First, get the serialization version that was used to serialize this object.
            // When the object no longer exists in the serialization info it will be because
            // the object is being loaded for the first time.  This means the serialization
            // version will be what we currently have, which is what we set the value to,
            // in order to avoid a different code path being executed.
            try { serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER); }
            catch (SerializationException e) { Trace.WriteLine(e.Message); }

            // Version 3, or any newer writer that marks version 3 as supported, stores the list as
            // object. Names from versions 2 and 3 are not registered again, since the plan-wide
            // set is saved with the plan.
            if ((serializationVersion == SERIALIZATION_VERSION) ||
                (SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION)))
            {
                registerRoleIDsInUse = false;

                // Anything wrapped inside this if statement only needs to be done by the
                // serialization version for which OnSerializing() is written.
                m_roleIDs = (List<RoleIDSetting>)info.GetValue(SERIALIZATION_ROLE_ID_LIST, typeof(object));
                m_echelon = info.GetString(SERIALIZATION_ECHELON);
            }
            else if (serializationVersion == 2)
            {
                registerRoleIDsInUse = false;
                m_roleIDs = (List<RoleIDSetting>)info.GetValue(SERIALIZATION_ROLE_ID_LIST, typeof(List<RoleIDSetting>));
                m_echelon = info.GetString(SERIALIZATION_ECHELON);
            }
            else if (serializationVersion == 1)
            {
                // Version 1 files do not carry the plan-wide name set, so names are registered
                // again in OnDeserializationComplete, and duplicates are dropped there.
                registerRoleIDsInUse = true;
                m_roleIDs = (List<RoleIDSetting>)info.GetValue(SERIALIZATION_ROLE_ID_LIST, typeof(List<RoleIDSetting>));
                m_echelon = info.GetString(SERIALIZATION_ECHELON);
            }
            else if (serializationVersion == -1)
            {
                // With no version entry, the list and echelon keep their field defaults.
                registerRoleIDsInUse = false;
            }
            else
            {
                throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
        }

        /// <summary>Gets the object data during serialization.</summary>
        /// <param name="info">The serialization info used for storing and retrieving data.</param>
        /// <param name="context">The streaming context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // First call the base class to serialize its portion of this class.
            base.GetObjectData(info, context);

            // Now handle anything in this class that is overridden in this version or new
            // for this version.
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);

            // Add the version instance that this class supports to be read during deserialization.
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, 2);

            // The list is stored as object so that both the version 3 and version 2 readers can
            // cast it back.
            info.AddValue(SERIALIZATION_ROLE_ID_LIST, m_roleIDs, typeof(object));
            info.AddValue(SERIALIZATION_ECHELON, m_echelon);
        }

        /// <summary>Handles matters after deserialization has completed.</summary>
        override public void OnDeserializationComplete()
        {
            bool displayRoleMsg = false;
            // The loop walks a copy of the list, so removing entries inside the loop is safe.
            // Settings with empty names are always dropped.
            foreach(RoleIDSetting roleSetting in m_roleIDs.ToArray())
            {
                if (string.IsNullOrEmpty(roleSetting.Name))
                {
                    m_roleIDs.Remove(roleSetting);
                    displayRoleMsg = true;
                }

                // When a name is already reserved, the setting is removed instead of being
                // renamed.
                if (registerRoleIDsInUse)
                {
                    if (!RoleIDsInUseData.IsRoleIDNameInUse(roleSetting.Name))
                    {
                        RoleIDsInUseData.AddRoleID(roleSetting.Name);
                    }
                    else
                    {
                        m_roleIDs.Remove(roleSetting);
                        displayRoleMsg = true;
                    }
                }
            }

            if (displayRoleMsg)
            {
                 // The warning is shown only when platform services are present. Without them, the
                 // dropped entries go unreported.
                 if (Parent.PlatformServices != null)
                 {
                     Parent.PlatformServices.UserNotificationService.AddNotification(Parent,
                          "Role IDs have been deleted due to an older version of the loaded plan file.",
                          UserNotificationMessageType.Warning);
                 }
            }

            // Registering again happens only for the load that asked for it.
            registerRoleIDsInUse = false;
        }

        #endregion Serialization

        #region IReportable members

        override public List<KeyValuePair<string, string>> GenerateReportableNameValuePairs()
        {
            List<KeyValuePair<string, string>> reportList = base.GenerateReportableNameValuePairs();

            // Each setting adds its own rows after the rows from the base class.
            foreach (RoleIDSetting setting in m_roleIDs)
                reportList.AddRange(setting.GenerateReportableNameValuePairs());

            return reportList;
        }

        #endregion IReportable members

        #region Class Data
        
        protected List<RoleIDSetting> m_roleIDs;
        
        protected string m_echelon = string.Empty;
        private bool registerRoleIDsInUse = false;
        
        private int serializationVersion = -1;
        #endregion Class Data
        }
}
