using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Additional Features can choose to implement this interface if they 
    /// want to provide special instructions to the end user on how to program
    /// the feature to a physical device.
    /// </summary>
    public interface IProgrammingInstructionsProvider
    {
        /// <summary>
        /// Friendly name for display
        /// </summary>
        string FriendlyName { get; }

        /// <summary>
        /// 16x16 Icon
        /// </summary>
        Image Icon { get; }

        /// <summary>
        /// panel to display the custom instructions
        /// </summary>
        UserControl InstructionsPanel { get; }

        /// <summary>
        /// Array of categories for instructions
        /// </summary>
        IProgrammingInstructionCategory[] Categories { get; }
    }
}
