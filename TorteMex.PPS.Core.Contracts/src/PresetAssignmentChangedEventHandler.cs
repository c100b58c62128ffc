/*
 * Same shape as PresetAssignmentChangedEH, but its second parameter is
 * PresetAssignmentChangedEventArgs rather than PresetAssignmentChangedEventArg.
 */
using System.Xml.Serialization;
using System.Windows.Forms;


using TorteMex.PPS.CPA.Contracts;


namespace TorteMex.PPS.Core.Contracts
{
    public delegate void PresetAssignmentChangedEventHandler(IStation sender, PresetAssignmentChangedEventArgs e);
}
