/*
 * Describes one instruction category: a display name, an icon image and instruction text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IProgrammingInstructionCategory
    {
        string FriendlyName{ get; }
        Image Icon { get; }
        string Instructions { get; }
    }
}
