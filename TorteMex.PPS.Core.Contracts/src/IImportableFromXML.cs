/*
 * Contract for objects that load their state from one XML node and return a bool.
 */
using System.Xml;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IImportableFromXML
    {
        bool FromXml(XmlNode node);
    }
}
