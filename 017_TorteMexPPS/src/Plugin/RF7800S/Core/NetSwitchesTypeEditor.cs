/*
 * Modal property-grid editor for NetSwitches values. It records the current plan and key file
 * sizes from PlanSizeData and opens a NetSwitchesConfigDialog on the edited object. On OK it
 * removes the parent radio from each network the dialog lists, with ModifyingNetSwitches raised
 * during the removals, then copies the dialog's switches into the object. On any other result it
 * restores the recorded file sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    public class NetSwitchesTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(
            System.ComponentModel.ITypeDescriptorContext context, 
            IServiceProvider provider, 
            object value)
        {
            // If any check fails, the value is returned without a dialog being shown.
            if (context != null && provider != null && value is NetSwitches)
            {
                IWindowsFormsEditorService editorService =
                    (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if (editorService != null)
                {
                    NetSwitches netSwitches = value as NetSwitches;

                    // Captured before the dialog opens so the cancel branch can put these sizes
                    // back.
                    int currKeyFileSize = TorteMex.PPS.Plugin.RF7800S.Core.PlanSizeData.CurrentKeyFileSize;
                    int currPlanFileSize = TorteMex.PPS.Plugin.RF7800S.Core.PlanSizeData.CurrentPlanFileSize;

                    if (netSwitches != null)
                    {
                        NetSwitchesConfigDialog dialog = new NetSwitchesConfigDialog(netSwitches);

                        if (editorService.ShowDialog(dialog) == System.Windows.Forms.DialogResult.OK)
                        {
                            // Raised only for the removal loop and lowered before Copy runs.
                            netSwitches.Parent.ModifyingNetSwitches = true;

                            //remove radio from nets it doesn't belong to anymore
                            foreach (INetwork net in dialog.NetsToRemoveFrom)
                            {
                                net.Remove(netSwitches.Parent);
                            }

                            netSwitches.Parent.ModifyingNetSwitches = false;

                            // Copying into the existing instance applies the edit in place.
                            netSwitches.Copy(dialog.NetSwiches);

                        }
                        else
                        {
                            PlanSizeData.ResetFileSizes(currPlanFileSize, currKeyFileSize);
                        }
                    }
                }
            }

            // The base UITypeEditor returns the same value it was given, so the caller receives
            // the original object, now updated.
            return base.EditValue(context, provider, value);
        }
    }
}
