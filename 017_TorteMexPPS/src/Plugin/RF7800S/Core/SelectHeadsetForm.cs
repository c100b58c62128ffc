/*
 * Builds a fixed-size dialog that lists five headset models as large-icon items, and reports the
 * one the user picks through SelectedHeadset after the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// Shows the headsets the radio supports, each with its picture, for the user to pick one.
    /// </summary>
    public class SelectHeadsetForm : Form
    {
        private readonly ListView m_headsetList = new ListView();

        public SelectHeadsetForm()
        {
            Text = "Select Headset";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 260);

            ImageList images = new ImageList();
            // Every picture is scaled to 64 by 64 pixels for the list's large icons.
            images.ImageSize = new Size(64, 64);
            AddHeadset(images, "RF-3030-HS001", CoreResource.RF_3030_HS001);
            AddHeadset(images, "RF-3035-HS001", CoreResource.RF_3035_HS001);
            AddHeadset(images, "RF-3041-SK004", CoreResource.RF_3041_SK004);
            AddHeadset(images, "RF-3042-HS001", CoreResource.RF_3042_HS001);
            AddHeadset(images, "RF-3050-SM003", CoreResource.RF_3050_SM003);
            m_headsetList.LargeImageList = images;
            m_headsetList.MultiSelect = false;
            // Keeps the picked item highlighted while focus is on the OK or Cancel button.
            m_headsetList.HideSelection = false;
            m_headsetList.SetBounds(12, 12, 396, 200);
            Controls.Add(m_headsetList);

            Button okButton = new Button();
            okButton.Text = "OK";
            // OK closes the dialog even when nothing is picked, and the caller then gets null from
            // SelectedHeadset.
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(252, 225, 75, 23);
            Controls.Add(okButton);

            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(333, 225, 75, 23);
            Controls.Add(cancelButton);

            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// The model of the picked headset, or null when none is picked.
        /// </summary>
        public string SelectedHeadset
        {
            // MultiSelect is off, so at most one item can be selected, and the first selected item
            // is the pick.
            get { return m_headsetList.SelectedItems.Count > 0 ? m_headsetList.SelectedItems[0].Text : null; }
        }

        private void AddHeadset(ImageList images, string model, Image picture)
        {
            images.Images.Add(model, picture);
            // The model string is both the item text and its image key, so each item shows the
            // picture added under the same name.
            m_headsetList.Items.Add(model, model);
        }
    }
}
