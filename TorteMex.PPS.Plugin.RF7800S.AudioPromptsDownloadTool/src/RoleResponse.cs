/*
 * Copies an XML node into its own document, validates it against a role schema built from two
 * embedded resources, and extracts three identifiers only when validation succeeds. IsValid reads
 * the validity that the constructor's Validate call records.
 */
using System.Xml;
using System.Xml.Schema;
using System.IO;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public class RoleResponse
    {
        private const string ROLE_NODE_NAME = "role";
        private const string ROLEID_NODENAME = "id";
        private const string ROLEIDNAME_ATTR = "name";
        private const string ECHELONID_NODENAME ="echelon"; 
        private const string ECHELONIDNAME_ATTR = "id";
        private const string CONFIGID_NODENAME = "config-id";
        private const string CONFIGIDNAME_ATTR = "name";

        private XmlDocument responseDocument;

        public string RoleId { get; private set; }
        public string EchelonId { get; private set; }
        public string ConfigId { get; private set; } 

        public RoleResponse(XmlNode responseNode)
        {
            responseDocument = new XmlDocument();
            // Clearing the resolver stops LoadXml from fetching external resources the markup
            // refers to.
            responseDocument.XmlResolver = null;
            responseDocument.LoadXml(responseNode.OuterXml);
            XmlSchema baseSchema = XmlSchema.Read(XmlReader.Create(new StringReader(Properties.Resources.sprdatatypes)), null);
            XmlSchema roleSchema = XmlSchema.Read(XmlReader.Create(new StringReader(Properties.Resources.xmlroleschema)), null);
            // The role schema's own includes are swapped for one that holds the base schema in
            // memory, so Compile needs no file lookup.
            roleSchema.Includes.Clear();
            XmlSchemaInclude include1 = new XmlSchemaInclude();
            include1.Schema = baseSchema;
            roleSchema.Includes.Add(include1);
            responseDocument.Schemas.Add(roleSchema);
            responseDocument.Schemas.Compile();

            // With no handler given, a schema violation throws XmlSchemaValidationException out of
            // the constructor; otherwise the result is stored in SchemaInfo.Validity.
            responseDocument.Validate(null);
            if (IsValid())
            {
                ParseXml();
            }

        }

        public virtual bool IsValid()
        {
            bool retVal = false;

            if (responseDocument.SchemaInfo.Validity  == XmlSchemaValidity.Valid)
            {
                retVal = true;
            }

            return retVal;
        }

        private void ParseXml()
        {
            // The relative path is evaluated from the document node, so it matches only a root
            // element named role.
            XmlElement roleNode = responseDocument.SelectSingleNode(ROLE_NODE_NAME) as XmlElement;

            if(roleNode != null)
            {
                XmlElement roleIdNode = roleNode.SelectSingleNode(ROLEID_NODENAME) as XmlElement;
                if(roleIdNode != null)
                {
                    RoleId = roleIdNode.GetAttribute(ROLEIDNAME_ATTR);
                }
            }

            // The echelon and config-id lookups are children of the same role element; any missing
            // element leaves its property null.
            XmlElement echelonIdNode =  roleNode.SelectSingleNode(ECHELONID_NODENAME) as XmlElement;
            if(echelonIdNode != null)
            {
                EchelonId = echelonIdNode.GetAttribute(ECHELONIDNAME_ATTR);
            }

            XmlElement configIdNode =  roleNode.SelectSingleNode(CONFIGID_NODENAME) as XmlElement;
            if(configIdNode != null)
            {
                ConfigId = configIdNode.GetAttribute(CONFIGIDNAME_ATTR);
            }
        }
    }
}
