using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Core;
using Xunit;

namespace TorteMex.Tests.PPS.Core
{
    public class StationDialogTests
    {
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

        private static TestStation CreateStation(TestHost host)
        {
            TestStation station = new TestStation();
            station.PlatformServices = host;
            return station;
        }

        [Fact]
        public void NetSwitchesDialogShowsOneRowPerSwitch()
        {
            TestStation station = CreateStation(new TestHost());
            using (NetSwitchesConfigDialog dialog = new NetSwitchesConfigDialog(station.NetworkSwitches))
            {
                dialog.Show();
                Application.DoEvents();
                DataGridView grid = FindGrid(dialog);
                Assert.Equal(NetSwitches.MAX_NET_SWITCHES, grid.Rows.Count);
                dialog.Close();
            }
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
