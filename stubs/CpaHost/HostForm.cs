// Stands in for the PPS host program (the planning application that loads the PPS plug-ins; not in the tree):
// its window, with the plan, the selected object's properties in the property grid, and the notifications.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace CpaHost
{
    public class HostForm : Form
    {
        private readonly TreeView m_tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly ListBox m_notifications = new ListBox { Dock = DockStyle.Bottom, Height = 110 };
        private PlatformServices m_services;

        public HostForm()
        {
            Text = "CPA host (stand-in)";
            ClientSize = new Size(900, 560);
            Grid = new VisualHint.SmartPropertyGrid.PropertyGrid { Dock = DockStyle.Fill };
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(m_tree);
            split.Panel2.Controls.Add(Grid);
            Controls.Add(split);
            Controls.Add(m_notifications);
            Load += (sender, e) => split.SplitterDistance = 340;
            m_tree.AfterSelect += (sender, e) => Grid.SelectedObject = e.Node.Tag;
        }

        public VisualHint.SmartPropertyGrid.PropertyGrid Grid { get; private set; }

        public PlatformServices Services
        {
            set
            {
                m_services = value;
                m_services.Notified += text => m_notifications.Items.Add(text);
            }
        }

        public void ShowPlan()
        {
            Plan plan = m_services.Plan;
            m_tree.Nodes.Clear();
            TreeNode topology = m_tree.Nodes.Add(plan.Topology.Name);
            topology.Tag = plan.Topology;
            TreeNode networks = topology.Nodes.Add("Networks");
            foreach (INetwork network in plan.PlanNetworks)
            {
                TreeNode node = networks.Nodes.Add(network.ToString());
                node.Tag = network.Preset;
                foreach (IStation station in network.MemberStations)
                {
                    node.Nodes.Add(station.Name).Tag = station;
                }
            }
            TreeNode stations = topology.Nodes.Add("Stations");
            foreach (IStation station in plan.PlanStations)
            {
                stations.Nodes.Add(station.Name + " (" + station.FriendlyName + ")").Tag = station;
            }
            TreeNode plugins = m_tree.Nodes.Add("Plug-ins");
            foreach (IPlugin plugin in m_services.Plugins)
            {
                plugins.Nodes.Add(plugin.FriendlyName + " (" + plugin.GetType().Name + ")").Tag = plugin;
            }
            m_tree.ExpandAll();
            m_tree.SelectedNode = stations.Nodes.Cast<TreeNode>().Concat(plugins.Nodes.Cast<TreeNode>()).FirstOrDefault() ?? topology;
        }
    }
}
