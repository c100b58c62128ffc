/*
 * Tests the station plug-in's configuration pieces against a TestHost: the network-switch dialog
 * and report, the role-ID dialog and its cell length limit, the echelon dialog, the headset volume
 * range, and saving station options to a per-type config file. Each test builds a bare TestStation
 * through CreateStation so that its PlatformServices point at the host. Dialog tests call Show and
 * Application.DoEvents, then search the form's controls with FindGrid. Dialogs are closed inside
 * using blocks, so their handles are released before the next test. The class belongs to the
 * non-parallel controls collection, so it never creates forms at the same time as the other
 * members of that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Core;
using TorteMex.PPS.Plugin.SPG;
using TorteMex.PPS.UI.Core;
using TorteMex.PPS.Utility;
using Xunit;

namespace TorteMex.Tests.PPS.Core
{
    [Collection("TorteMex.PPS controls")]
    public class StationDialogTests
    {
        /// <summary>
        /// The smallest concrete station: Clone returns a fresh instance and LaunchProgrammer does
        /// nothing, so only the abstract base's behaviour is exercised.
        /// </summary>
        [Serializable]
        public class TestStation : AbstractRF7800SStation
        {
            public override object Clone()
            {
                return new TestStation();
            }

            public override void LaunchProgrammer(XmlDocument planData, IProgrammingStatus statusRecipient, IEnumerable<IStation> stationList)
            {
            }
        }

        /// <summary>
        /// Setting PlatformServices before any other use gives the station the host's registries
        /// and data folder. Tests that write files pass a host whose UserApplicationDataFolderPath
        /// is set.
        /// </summary>
        private static TestStation CreateStation(TestHost host)
        {
            TestStation station = new TestStation();
            station.PlatformServices = host;
            return station;
        }

        [Fact]
        public void NetSwitchesDialogShowsEachSwitchWithItsNetworksPTTsAndEditsACopy()
        {
            TestStation station = CreateStation(new TestHost());
            RouteGeneratorTests.Network net = new RouteGeneratorTests.Network { Name = "ALPHA" };
            // The network gets PTT1 to PTT5 values, so the switch row has PTT settings to show.
            for (int ptt = 1; ptt <= 5; ptt++)
            {
                net.Values["PTT" + ptt] = "Talk";
            }
            // Only switch position 2 is assigned, which leaves position 1 unassigned for the
            // contrast checked below.
            station.NetworkSwitches.AddNetSwitch(new NetSwitchSetting(2, net));

            using (NetSwitchesConfigDialog dialog = new NetSwitchesConfigDialog(station.NetworkSwitches))
            {
                dialog.Show();
                // DoEvents lets the form finish loading, so the grid rows exist before they are
                // read.
                Application.DoEvents();
                DataGridView grid = FindGrid(dialog);
                // There is one row for every possible switch position, assigned or not: row 0 is
                // position 1 and row 1 is position 2.
                Assert.Equal(NetSwitches.MAX_NET_SWITCHES, grid.Rows.Count);
                Assert.Equal(CoreResourceText("NOT_ASSIGNED"), grid.Rows[0].Cells["NetworkNameColumn"].Value);
                Assert.Equal("ALPHA", grid.Rows[1].Cells["NetworkNameColumn"].Value);
                // Without an override the switch shows the network's own PTT settings, read only.
                Assert.Equal("Talk", grid.Rows[1].Cells["PTT1Column"].Value);
                Assert.True(grid.Rows[1].Cells["PTT1Column"].ReadOnly);

                // Position 2 is removed through the dialog's collection, yet the station still has
                // it, which shows that the dialog edits a copy.
                dialog.NetSwiches.RemoveNetSwitch(2);
                Assert.NotNull(station.NetworkSwitches.GetNetSwitch(2));
                dialog.Close();
            }
        }

        [Fact]
        public void ReportListsEveryNetSwitchPosition()
        {
            TestStation station = CreateStation(new TestHost());
            station.NetworkSwitches.AddNetSwitch(new NetSwitchSetting(2, new RouteGeneratorTests.Network { Name = "ALPHA" }));

            List<KeyValuePair<string, string>> report = station.NetworkSwitches.GenerateReportableNameValuePairs();

            // Keys number the positions from 1, and an unassigned position reports NOT ASSIGNED.
            // The count check confirms there is exactly one entry per position.
            Assert.Contains(new KeyValuePair<string, string>("Network Switch: 2", "Network: ALPHA"), report);
            Assert.Contains(new KeyValuePair<string, string>("Network Switch: 1", "NOT ASSIGNED"), report);
            Assert.Equal(NetSwitches.MAX_NET_SWITCHES, report.Count(pair => pair.Key.StartsWith("Network Switch: ")));
        }

        [Fact]
        public void StationOptionsAreSavedAsTheTypesConfigFile()
        {
            // A new folder named by a GUID keeps the saved file apart from other runs. The finally
            // block deletes it recursively, even when an assertion fails.
            TestHost host = new TestHost { UserApplicationDataFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) };
            Directory.CreateDirectory(host.UserApplicationDataFolderPath);
            try
            {
                TestStation station = CreateStation(host);
                // InitializePlugin creates the Configuration object, whose RoleIDNamePrefix starts
                // as Node.
                station.InitializePlugin();
                AbstractRF7800SConfigurationOption options = (AbstractRF7800SConfigurationOption)station.Configuration;
                Assert.Equal("Node", options.RoleIDNamePrefix);

                options.RoleIDNamePrefix = "TEAM";
                // Commit writes the options to the host's user data folder, in a file named after
                // the station type's full name plus .config.
                station.Commit();

                string path = Path.Combine(host.UserApplicationDataFolderPath, typeof(TestStation).FullName + ".config");
                using (FileStream file = File.OpenRead(path))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The file is read back with a BinaryFormatter that uses
                    // CPASerializationBinder, and the prefix must come back as TEAM.
                    formatter.Binder = new CPASerializationBinder();
                    Assert.Equal("TEAM", ((AbstractRF7800SConfigurationOption)formatter.Deserialize(file)).RoleIDNamePrefix);
                }
            }
            finally
            {
                Directory.Delete(host.UserApplicationDataFolderPath, true);
            }
        }

        /// <summary>
        /// Reads the text for a key from the plug-in's CoreResource resources, so assertions
        /// compare against the same string the dialog shows.
        /// </summary>
        private static string CoreResourceText(string key)
        {
            return new System.Resources.ResourceManager("TorteMex.PPS.Plugin.RF7800S.Core.CoreResource", typeof(NetSwitches).Assembly).GetString(key);
        }

        [Fact]
        public void RoleIDDialogOpensOnTheStationsRoleIDs()
        {
            TestStation station = CreateStation(new TestHost());
            using (RoleIDConfigDialog dialog = new RoleIDConfigDialog(station.RoleIDs))
            {
                dialog.Show();
                Application.DoEvents();
                Assert.NotNull(FindGrid(dialog));
                dialog.Close();
            }
        }

        [Fact]
        public void RoleIDCellTakesTwentyCharactersButNotATwentyFirst()
        {
            TestStation station = CreateStation(new TestHost());
            // One role ID gives the grid a row with a cell that BeginEdit can open.
            station.RoleIDs.AddRoleID(new RoleIDSetting { Name = "R001" });
            using (RoleIDConfigDialog dialog = new RoleIDConfigDialog(station.RoleIDs))
            {
                dialog.Show();
                DataGridView grid = FindGrid(dialog);
                grid.BeginEdit(true);
                // The cell is edited in the Role ID column's own editing control, with its settings.
                TextBox box = (DataGridViewTextBoxExEditingControl)grid.EditingControl;
                Assert.Equal("R001", box.Text);
                // With 19 characters a 20th key press is accepted. With 20 characters a 21st is
                // marked Handled, which means it is refused.
                Assert.False(RefusesKeyAfter(box, new string('A', 19)));
                Assert.True(RefusesKeyAfter(box, new string('A', 20)));
                dialog.Close();
            }
        }

        /// <summary>
        /// Fills the box and puts the caret at the end. It then raises KeyPress through the
        /// protected Control.OnKeyPress by reflection, as a real key would. The editing control
        /// sets Handled when it rejects the character, so the result is true for a refused key.
        /// </summary>
        private static bool RefusesKeyAfter(TextBox box, string text)
        {
            box.Text = text;
            box.SelectionStart = text.Length;
            KeyPressEventArgs key = new KeyPressEventArgs('B');
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { key });
            return key.Handled;
        }

        [Fact]
        public void EchelonDialogGivesTheEchelonChosenWhenOKClosedIt()
        {
            using (EchelonConfigDialog dialog = new EchelonConfigDialog(new TestHost()))
            {
                // The Shown handler drives the modal dialog from inside: it types BDE1, clicks Add
                // and then OK, so ShowDialog returns without a user. Each Single call fails the
                // test if more than one control matches.
                dialog.Shown += delegate
                {
                    dialog.Controls.OfType<TextBox>().Single().Text = "BDE1";
                    dialog.Controls.OfType<Button>().Single(button => button.Text == "Add").PerformClick();
                    dialog.Controls.OfType<Button>().Single(button => button.Text == "OK").PerformClick();
                };
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                Assert.Equal("BDE1", dialog.SelectedNodeName);
            }
        }

        [Fact]
        public void HeadsetDefaultVolumeTakesTheHeadsetsVolumeRange()
        {
            HeadsetVolume volume = new Headset(CreateStation(new TestHost())).Volume;
            volume.DefaultVolume = 90;
            // 200 lies outside the headset's volume range, so the setter throws a ToolTipException
            // and the earlier value of 90 stays.
            Assert.Throws<ToolTipException>(() => volume.DefaultVolume = 200);
            Assert.Equal(90, volume.DefaultVolume);
        }

        /// <summary>
        /// Searches the control tree depth first. Each child is returned if it is a DataGridView;
        /// otherwise its own children are searched. The result is the first grid found, or null if
        /// there is none.
        /// </summary>
        private static DataGridView FindGrid(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                DataGridView grid = control as DataGridView ?? FindGrid(control);
                if (grid != null)
                {
                    return grid;
                }
            }
            return null;
        }
    }
}
