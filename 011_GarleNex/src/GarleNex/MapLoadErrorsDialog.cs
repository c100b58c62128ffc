using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GarleNex
{
    /// <summary>
    /// Tells what a map load did not do: the given text above the list of the errors, closed with
    /// the given buttons (OK, or OK and Cancel to accept a partial load).
    /// </summary>
    public class MapLoadErrorsDialog : Form
    {
        public MapLoadErrorsDialog(string text, List<string> errors, MessageBoxButtons buttons)
        {
            Text = SOLBENIAPlugIn.SOLBENIA_APP_IDENTIFIER;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;

            Label label = new Label();
            label.Text = text;
            label.Dock = DockStyle.Top;
            label.Height = 48;

            ListBox list = new ListBox();
            list.Dock = DockStyle.Fill;
            list.HorizontalScrollbar = true;
            list.Items.AddRange(errors.ToArray());

            FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonPanel.Height = 36;
            if (buttons == MessageBoxButtons.OKCancel)
            {
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                buttonPanel.Controls.Add(cancel);
                CancelButton = cancel;
            }
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            buttonPanel.Controls.Add(ok);
            AcceptButton = ok;

            Controls.Add(list);
            Controls.Add(label);
            Controls.Add(buttonPanel);
        }
    }
}
