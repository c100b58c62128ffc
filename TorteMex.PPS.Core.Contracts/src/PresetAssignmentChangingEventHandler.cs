/*
 * Same shape as PresetAssignmentChangingEH, but its second parameter is
 * PresetAssignmentChangingEventArgs rather than PresetAssignmentChangingArg.
 */
using System.Xml.Serialization;
using System.Windows.Forms;


using TorteMex.PPS.CPA.Contracts;


namespace TorteMex.PPS.Core.Contracts
{
    public delegate void PresetAssignmentChangingEventHandler(IStation sender, PresetAssignmentChangingEventArgs e);
}
