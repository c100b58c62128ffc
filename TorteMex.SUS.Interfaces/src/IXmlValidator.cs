using System.Xml.Schema;
using System.Xml;

namespace TorteMex.SUS.Interfaces
{
    /// <summary>
    /// This interface defines the generic class which 
    /// is used to validate fragments of xml which pertain
    /// to status requests with a corresponding xsd.  Different
    /// XmlValidator objects will be created for each radio status 
    /// request (i.e. battery, interface, etc.)
    /// </summary>
    public interface IXmlValidator
    {
        /// <summary>
        /// Pull the data out
        /// </summary>
        void Extract();
        /// <summary>
        /// Save the data
        /// </summary>
        void Save();
        /// <summary>
        /// A set of schemas for the request/response type
        /// </summary>
        XmlSchemaSet Schemas
        { get; }
        /// <summary>
        /// Main Xml Data/response/request
        /// </summary>
        XmlNode XmlData { get; set; }
        /// <summary>
        /// Determines if the data in XmlData is valid
        /// </summary>
        /// <returns>If the schema is valid</returns>
        bool Validate();

    }
}
