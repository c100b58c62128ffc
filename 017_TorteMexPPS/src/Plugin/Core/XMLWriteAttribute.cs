using System;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// This attribute defines that the property its attached to should be stored off in the XML as an attribute 
    /// to the tag. The value as a string is added to the m_MyXMLTag to create the entry in the XML
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class XMLWriteAttribute : Attribute
    {
        /// <summary>
        /// Names of the element, and optionally its enclosing element, written for the marked
        /// property.
        /// </summary>
        private string m_MyXMLTag;
        private string m_MyParentXMLTag;
        private bool m_CreateDuplicateEntry;
        private bool m_IsSubType;
        /// <summary>
        /// Defaults to true; only the constructors that take a UseDescription flag can turn it off.
        /// </summary>
        private bool m_UseDescription = true;

        public XMLWriteAttribute()
        {
        }

        // For Custom Properties -- e.g. Dynamic Properties
        public XMLWriteAttribute(string XMLTag)
        {
            m_MyXMLTag = XMLTag;
        }

        // For Custom Sub Entities -- e.g. PMCN Config
        public XMLWriteAttribute(string XMLTag, bool UseDescription)
        {
            m_MyXMLTag = XMLTag;
            m_UseDescription = UseDescription;
        }

        // For Custom Sub Entities -- e.g. PMCN Config
        public XMLWriteAttribute(string OuterXMLTag, string InnerXMLTag)
        {
            m_MyXMLTag = InnerXMLTag;
            m_MyParentXMLTag = OuterXMLTag;
        }

        /// <summary>
        /// DuplicateEntry is stored as CreateDuplicate; UseDescription keeps its default of true.
        /// </summary>
        public XMLWriteAttribute(string OuterXMLTag, string InnerXMLTag, bool DuplicateEntry)
        {
            m_MyXMLTag = InnerXMLTag;
            m_MyParentXMLTag = OuterXMLTag;
            m_CreateDuplicateEntry = DuplicateEntry;
        }

        // For Custom Sub Entities -- e.g. PMCN Config
        public XMLWriteAttribute(string OuterXMLTag, string InnerXMLTag, bool DuplicateEntry, bool UseDescription)
        {
            m_MyXMLTag = InnerXMLTag;
            m_MyParentXMLTag = OuterXMLTag;
            m_CreateDuplicateEntry = DuplicateEntry;
            m_UseDescription = UseDescription;
        }

        public string Tag
        {
            get { return m_MyXMLTag; }
        }

        public string ParentTag
        {
            get { return m_MyParentXMLTag;}
        }

        public bool CreateDuplicate
        {
            get { return m_CreateDuplicateEntry; }
        }

        public bool UseDescription
        {
            get { return m_UseDescription; }
        }

        /// <summary>
        /// The only setting that can be changed after construction, through a named argument on the
        /// attribute.
        /// </summary>
        public bool IsSubType
        {
            get { return m_IsSubType; }
            set { m_IsSubType = value; }
        }

    }
}
