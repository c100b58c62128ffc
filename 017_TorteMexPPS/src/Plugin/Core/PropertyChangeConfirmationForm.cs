using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Lists the related changes an edit of a waveform causes (property, old value, new value) and
    /// asks whether to make them: Yes makes them, No rolls them back.
    /// </summary>
    public class PropertyChangeConfirmationForm : Form
    {
        private readonly Label m_messageLabel;
        private readonly ListView m_changesList;
        private readonly CheckBox m_doNotShowAgainCheckBox;
        private object m_waveform;

        public PropertyChangeConfirmationForm()
        {
            Text = "Confirm Changes";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(460, 300);

            m_messageLabel = new Label();
            m_messageLabel.SetBounds(12, 9, 436, 30);
            Controls.Add(m_messageLabel);

            m_changesList = new ListView();
            m_changesList.View = View.Details;
            m_changesList.FullRowSelect = true;
            m_changesList.Columns.Add("Property", 180);
            m_changesList.Columns.Add("Old Value", 120);
            m_changesList.Columns.Add("New Value", 120);
            m_changesList.SetBounds(12, 42, 436, 190);
            Controls.Add(m_changesList);

            m_doNotShowAgainCheckBox = new CheckBox();
            m_doNotShowAgainCheckBox.Text = "Do not show this again";
            m_doNotShowAgainCheckBox.SetBounds(12, 240, 250, 20);
            Controls.Add(m_doNotShowAgainCheckBox);

            Button yesButton = new Button();
            yesButton.Text = "Yes";
            yesButton.DialogResult = DialogResult.Yes;
            yesButton.SetBounds(292, 267, 75, 23);
            Controls.Add(yesButton);

            Button noButton = new Button();
            noButton.Text = "No";
            noButton.DialogResult = DialogResult.No;
            noButton.SetBounds(373, 267, 75, 23);
            Controls.Add(noButton);

            AcceptButton = yesButton;
            CancelButton = noButton;
            Waveform = null;
        }

        /// <summary>
        /// The waveform whose properties change; its name is shown in the message.
        /// </summary>
        public object Waveform
        {
            get { return m_waveform; }
            set
            {
                m_waveform = value;
                IPlugin plugin = value as IPlugin;
                string name = plugin != null ? plugin.FriendlyName : (value != null ? value.ToString() : "this waveform");
                m_messageLabel.Text = string.Format("Changing {0} also makes the following changes. Do you want to continue?", name);
            }
        }

        /// <summary>
        /// The changes, each { property name, old value, new value }.
        /// </summary>
        public List<string[]> Changes
        {
            set
            {
                m_changesList.Items.Clear();
                foreach (string[] change in value)
                {
                    m_changesList.Items.Add(new ListViewItem(change));
                }
            }
        }

        /// <summary>
        /// True when the user asked not to see the dialog again.
        /// </summary>
        public bool DoNowShowAgain
        {
            get { return m_doNotShowAgainCheckBox.Checked; }
        }
    }
}
