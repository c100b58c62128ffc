/*
 * A user control showing a single label, whose text and layout, like the control's own, come from
 * its resources.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace GarleNex
{
    public class ForwardingDisplayControl : UserControl
    {
        public ForwardingDisplayControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForwardingDisplayControl));
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ForwardingDisplayControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.label1);
            this.Name = "ForwardingDisplayControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private Label label1;
 

    }
}
