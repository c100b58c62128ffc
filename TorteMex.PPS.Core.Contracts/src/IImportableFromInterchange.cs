using System.Xml;

namespace TorteMex.PPS.Core.Contracts
{
    // Summary:
    //     Describes an object that can be imported from a network interchange.
    public interface IImportableFromInterchange
    {
        // Summary:
        //     Imports itself from a network interchange document.
        //
        // Parameters:
        //   parentNode:
        //     The node in the interchange containing the object that should be deserialized.
        //
        //   nsmgr:
        //     The XML namespace manager for the document.
        void FromXml(XmlNode parentNode, XmlNamespaceManager nsmgr);
    }
}
