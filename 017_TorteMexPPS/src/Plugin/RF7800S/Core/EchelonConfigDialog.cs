/*
 * Builds a tree of EchelonData's (name, parent) pairs and lets the user add an echelon through
 * EchelonData.AddEchelon, mirroring each accepted addition in the tree. It records the selected
 * node's text when OK is clicked. EchelonData.Services must be set before FillTree runs, because
 * every EchelonData call needs the data manager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// Shows the plan's echelons as a tree; the user picks one, or adds a new one under the
    /// selected echelon (at the top when none is selected). OK returns the picked echelon's name.
    /// </summary>
    public class EchelonConfigDialog : Form
    {
        private readonly TreeView m_echelonTree = new TreeView();
        private readonly TextBox m_newEchelonTextBox = new TextBox();
        private readonly Button m_addButton = new Button();
        private readonly Button m_okButton = new Button();
        private string m_selectedNodeName;

        public EchelonConfigDialog(IPlatformServiceResolver platformServices)
        {
            // Static and shared by every dialog; it throws on null, and without it EchelonData
            // throws InvalidOperationException.
            EchelonData.Services = platformServices;

            Text = "Select Echelon";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 330);

            m_echelonTree.SetBounds(12, 12, 296, 240);
            m_echelonTree.HideSelection = false;
            // OK becomes enabled only after a selection, so SelectedNode is set when the OK
            // handler reads it.
            m_echelonTree.AfterSelect += delegate { m_okButton.Enabled = true; };
            Controls.Add(m_echelonTree);

            m_newEchelonTextBox.SetBounds(12, 262, 215, 20);
            Controls.Add(m_newEchelonTextBox);

            m_addButton.Text = "Add";
            m_addButton.SetBounds(233, 260, 75, 23);
            m_addButton.Click += AddButton_Click;
            Controls.Add(m_addButton);

            m_okButton.Text = "OK";
            m_okButton.DialogResult = DialogResult.OK;
            m_okButton.Enabled = false;
            m_okButton.SetBounds(152, 297, 75, 23);
            // Mono clears the tree's selection when the dialog closes: the name is kept on OK.
            m_okButton.Click += delegate { m_selectedNodeName = m_echelonTree.SelectedNode.Text; };
            Controls.Add(m_okButton);

            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(233, 297, 75, 23);
            Controls.Add(cancelButton);

            AcceptButton = m_okButton;
            CancelButton = cancelButton;

            FillTree();
        }

        /// <summary>
        /// The name of the echelon selected when OK was pressed, or null when OK was not pressed.
        /// </summary>
        public string SelectedNodeName
        {
            get { return m_selectedNodeName; }
        }

        /// <summary>
        /// Parents must be listed before their children. For example, ("A", "") then ("B", "A")
        /// puts B under A, but in the reverse order B ends up at the top.
        /// </summary>
        private void FillTree()
        {
            Dictionary<string, TreeNode> nodes = new Dictionary<string, TreeNode>();
            foreach (KeyValuePair<string, string> echelon in EchelonData.Echelons)
            {
                TreeNode node = new TreeNode(echelon.Key);
                TreeNode parent;
                if (nodes.TryGetValue(echelon.Value, out parent))
                {
                    parent.Nodes.Add(node);
                }
                else
                {
                    m_echelonTree.Nodes.Add(node);
                }
                // A repeated name replaces the map entry, so later children attach to the last
                // node of that name.
                nodes[echelon.Key] = node;
            }
            m_echelonTree.ExpandAll();
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            // Trimmed text; empty or duplicate names make AddEchelon return false, and the tree is
            // left unchanged, keeping it matched to the data.
            string name = m_newEchelonTextBox.Text.Trim();
            TreeNode parent = m_echelonTree.SelectedNode;
            if (EchelonData.AddEchelon(name, parent != null ? parent.Text : string.Empty))
            {
                TreeNode node = new TreeNode(name);
                (parent != null ? parent.Nodes : m_echelonTree.Nodes).Add(node);
                // Selecting the new node raises AfterSelect, which enables OK, and makes the next
                // Add go under it.
                m_echelonTree.SelectedNode = node;
                m_newEchelonTextBox.Clear();
            }
        }
    }
}
