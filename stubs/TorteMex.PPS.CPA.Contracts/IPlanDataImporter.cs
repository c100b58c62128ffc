// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Collections.Generic;
using System.Xml;

namespace TorteMex.PPS.CPA.Contracts
{
    /// <summary>
    /// The host's File › Import: the importer reads the file and hands back the plan's XML that the host loads
    /// (null when nothing was imported).
    /// </summary>
    public interface IPlanDataImporter : IPlugin
    {
        XmlDocument Import(string fileName);
        IEnumerable<string> GetFileFilters();
    }
}
