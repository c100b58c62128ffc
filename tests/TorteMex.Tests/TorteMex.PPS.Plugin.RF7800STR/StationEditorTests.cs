/*
 * Opens the TR station's role ID and net switch editors, both directly and through the property
 * grid's "..." button, and checks that edits made in them reach the station. EditOnGrid selects
 * the property, starts a WinForms timer and clicks the button. The dialog is modal, so the timer's
 * ticks keep firing inside the dialog's message loop, where they find the dialog and run the
 * test's work on it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TorteMex.PPS.Plugin.RF7800S.Core;
using PropertyEnumerator = VisualHint.SmartPropertyGrid.PropertyEnumerator;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;
using Xunit;

namespace TorteMex.Tests.PPS.Plugin.RF7800S
{
    [Collection("RF-7800S programming")]
    public class StationEditorTests
    {
        /// <summary>
        /// Selects the TR station's property on the host's grid, clicks its "..." and works the dialog of type T that opens.
        /// </summary>
        private static void EditOnGrid<T>(RF7800SHost host, string property, Action<T> work) where T : Form
        {
            // This is the host's grid; the calling test has already put it on a shown window.
            PropertyGrid grid = host.Services.PropertyEditor;
            grid.SelectedObject = host.TR;
            PropertyEnumerator e = grid.FirstProperty;
            // Walks the grid's properties in order until it reaches the one with the given name.
            while (e.Property.Name != property)
            {
                e.MoveNext();
            }
            grid.SelectProperty(e);
            bool opened = false;
            // A System.Windows.Forms.Timer ticks on this thread's message loop, which the modal
            // dialog keeps pumping while PerformClick is waiting.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(form => form.Visible);
                if (dialog != null)
                {
                    // Stopped before the work runs, so a second tick cannot run it again while the
                    // dialog is still open.
                    timer.Stop();
                    opened = true;
                    work(dialog);
                }
            };
            timer.Start();
            ((Button)grid.InPlaceControl).PerformClick();
            timer.Dispose();
            // Fails if no visible dialog of type T showed up while the button's click was running.
            Assert.True(opened);
        }

        [Fact]
        public void RoleIDDialogsAddButtonAddsARoleIDNamedWithThePrefix()
        {
            using (RF7800SHost host = new RF7800SHost())
            using (RoleIDConfigDialog dialog = new RoleIDConfigDialog(((AbstractRF7800SStation)host.TR).RoleIDs))
            {
                // Shown because PerformClick does nothing on a button that cannot be selected, and
                // buttons on a hidden form cannot be.
                dialog.Show();
                ((Button)dialog.Controls.Find("AddButton", true).Single()).PerformClick();
                // The first role ID added is named with the prefix followed by 001.
                Assert.Equal("RID001", dialog.RoleIDs.RoleIDs.Single().Name);
            }
        }

        [Fact]
        public void GridsButtonOpensRoleIDsAndNetSwitchesDialogsAndTheirEditsComeBack()
        {
            using (RF7800SHost host = new RF7800SHost())
            using (Form window = new Form())
            {
                // Placed on a shown window so that the grid's in-place button exists and can be
                // clicked.
                window.Controls.Add(host.Services.PropertyEditor);
                window.Show();
                AbstractRF7800SStation tr = (AbstractRF7800SStation)host.TR;

                EditOnGrid<RoleIDConfigDialog>(host, "RoleIDs", dialog =>
                {
                    dialog.RoleIDs.AddRoleID(new RoleIDSetting { Name = "R001" });
                    ((Button)dialog.Controls.Find("OKButton", true).Single()).PerformClick();
                });
                Assert.Equal("R001", tr.RoleIDs.RoleIDs.Single().Name);

                // The TR station starts with net switch 1, which the edit below removes.
                Assert.NotNull(tr.NetworkSwitches.GetNetSwitch(1));
                EditOnGrid<NetSwitchesConfigDialog>(host, "NetworkSwitches", dialog =>
                {
                    dialog.NetSwiches.RemoveNetSwitch(1);
                    // Setting DialogResult closes the modal dialog and accepts its edits.
                    dialog.DialogResult = DialogResult.OK;
                });
                Assert.Null(tr.NetworkSwitches.GetNetSwitch(1));
            }
        }
    }
}
