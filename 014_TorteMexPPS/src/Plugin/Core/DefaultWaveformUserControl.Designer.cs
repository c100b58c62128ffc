using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.Core
{
    partial class DefaultWaveformUserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_waveformImage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_waveformImage)).BeginInit();
            this.SuspendLayout();
            // 
            // m_waveformImage
            // 
            this.m_waveformImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_waveformImage.Location = new System.Drawing.Point(0, 0);
            this.m_waveformImage.Margin = new System.Windows.Forms.Padding(0);
            this.m_waveformImage.Name = "m_waveformImage";
            this.m_waveformImage.Size = new System.Drawing.Size(128, 78);
            this.m_waveformImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.m_waveformImage.TabIndex = 0;
            this.m_waveformImage.TabStop = false;
            // 
            // DefaultWaveformUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.m_waveformImage);
            this.Name = "DefaultWaveformUserControl";
            this.Size = new System.Drawing.Size(128, 78);
            ((System.ComponentModel.ISupportInitialize)(this.m_waveformImage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private PictureBox m_waveformImage;
    }
}
