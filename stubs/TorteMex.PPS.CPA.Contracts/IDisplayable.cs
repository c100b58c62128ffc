// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface IDisplayable
    {
        Image Icon { get; }
        Image FullSizePicture { get; }
        UserControl DesignViewObject { get; }
    }
}
