/*
 * Asks for a folder name. FolderName is copied into the text box on Load and read back only on OK,
 * so after Cancel it still holds the preset value. Keystrokes are filtered as typed: letters,
 * digits, control keys, '-', '_', space and '.' pass, and every other character is swallowed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarleNex
{
	/// <summary>
	/// Summary description for Form_NewFolderName.
	/// </summary>
	public class Form_NewFolderName : Form
	{
		private MainMenu mainMenu1;
		private string m_strName;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button m_bCancel;
		private System.Windows.Forms.Button m_bOk;
        private System.Windows.Forms.TextBox m_tbPath;

        public Form_NewFolderName()
		{
			InitializeComponent();
            MinimumSize = Size;
        }

		private void button1_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			// Stores the text as typed. An empty name is returned as well; the browse dialog
			// ignores it.
			m_strName = m_tbPath.Text;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void textBox1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (!Char.IsLetterOrDigit(e.KeyChar))
			{
				// Control characters such as Backspace pass, so editing still works.
				if (Char.IsControl(e.KeyChar))
				{
					return;
				}
				switch (e.KeyChar)
				{
					case '-':
					case '_':
					case ' ':
					case '.':
						break;
					default:
						// Handled = true drops the character before it reaches the box.
						e.Handled = true;
						break;
				}
			}
		}

		private void Form_NewFolderName_Load(object sender, System.EventArgs e)
		{
			m_tbPath.Text = FolderName;
		}

		public string FolderName
		{
			get { return m_strName; }
			set { m_strName = value; }
		}

		#region Disposal Stuff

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_NewFolderName));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.label1 = new System.Windows.Forms.Label();
            this.m_bCancel = new System.Windows.Forms.Button();
            this.m_bOk = new System.Windows.Forms.Button();
            this.m_tbPath = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_bCancel
            // 
            resources.ApplyResources(this.m_bCancel, "m_bCancel");
            this.m_bCancel.Name = "m_bCancel";
            this.m_bCancel.Click += new System.EventHandler(this.button1_Click);
            // 
            // m_bOk
            // 
            resources.ApplyResources(this.m_bOk, "m_bOk");
            this.m_bOk.Name = "m_bOk";
            this.m_bOk.Click += new System.EventHandler(this.button2_Click);
            // 
            // m_tbPath
            // 
            this.m_tbPath.HideSelection = false;
            resources.ApplyResources(this.m_tbPath, "m_tbPath");
            this.m_tbPath.Name = "m_tbPath";
            this.m_tbPath.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            // 
            // Form_NewFolderName
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_bOk);
            this.Controls.Add(this.m_bCancel);
            this.Controls.Add(this.m_tbPath);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.Name = "Form_NewFolderName";
            this.Load += new System.EventHandler(this.Form_NewFolderName_Load);
            this.ResumeLayout(false);

		}
        #endregion

    }
}
