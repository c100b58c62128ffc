using TorteMex.PPS.UI.Core;

namespace TorteMex.PPS.Plugin.RF7800S.ImportExport
{
    partial class MissingKeyDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SelectExistingButton = new System.Windows.Forms.RadioButton();
            this.GenerateNewButton = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.KeyNameTextBox = new TorteMex.PPS.UI.Core.TextBoxEx();
            this.KeyTypeCombo = new TorteMex.PPS.UI.Core.ComboBoxEx();
            this.ExistingKeyCombo = new TorteMex.PPS.UI.Core.ComboBoxEx();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(257, 193);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 0;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelButton
            // 
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(338, 193);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(75, 23);
            this.CancelButton.TabIndex = 1;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(401, 20);
            this.label1.TabIndex = 2;
            this.label1.Text = "Note: Crypto keys in use by imported networks (listed below) appear to be missing:";
            // 
            // SelectExistingButton
            // 
            this.SelectExistingButton.AutoSize = true;
            this.SelectExistingButton.Location = new System.Drawing.Point(6, 10);
            this.SelectExistingButton.Name = "SelectExistingButton";
            this.SelectExistingButton.Size = new System.Drawing.Size(131, 17);
            this.SelectExistingButton.TabIndex = 4;
            this.SelectExistingButton.TabStop = true;
            this.SelectExistingButton.Text = "Select an existing key:";
            this.SelectExistingButton.UseVisualStyleBackColor = true;
            this.SelectExistingButton.CheckedChanged += new System.EventHandler(this.SelectExistingButton_CheckedChanged);
            // 
            // GenerateNewButton
            // 
            this.GenerateNewButton.AutoSize = true;
            this.GenerateNewButton.Location = new System.Drawing.Point(6, 62);
            this.GenerateNewButton.Name = "GenerateNewButton";
            this.GenerateNewButton.Size = new System.Drawing.Size(124, 17);
            this.GenerateNewButton.TabIndex = 5;
            this.GenerateNewButton.TabStop = true;
            this.GenerateNewButton.Text = "Generate a new key:";
            this.GenerateNewButton.UseVisualStyleBackColor = true;
            this.GenerateNewButton.CheckedChanged += new System.EventHandler(this.GenerateNewButton_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.KeyNameTextBox);
            this.groupBox1.Controls.Add(this.KeyTypeCombo);
            this.groupBox1.Controls.Add(this.ExistingKeyCombo);
            this.groupBox1.Controls.Add(this.GenerateNewButton);
            this.groupBox1.Controls.Add(this.SelectExistingButton);
            this.groupBox1.Location = new System.Drawing.Point(12, 75);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(401, 112);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(201, 86);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Key Type:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 86);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Key Name:";
            // 
            // KeyNameTextBox
            // 
            this.KeyNameTextBox.AllowCopyToClipboard = true;
            this.KeyNameTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.KeyNameTextBox.CommitValueOnEnterKeyPress = true;
            this.KeyNameTextBox.DecimalOptions.AllowLeadingZeros = false;
            this.KeyNameTextBox.DecimalOptions.AllowTrailingZeros = false;
            this.KeyNameTextBox.DecimalOptions.Max = 100D;
            this.KeyNameTextBox.DecimalOptions.Min = 0D;
            this.KeyNameTextBox.DecimalOptions.MultipleOf = 0D;
            this.KeyNameTextBox.DecimalOptions.Precision = 2;
            this.KeyNameTextBox.DecimalValue = 0D;
            this.KeyNameTextBox.IconType = TorteMex.PPS.UI.Core.TextBoxExIconType.None;
            this.KeyNameTextBox.IntegerOptions.AllowLeadingZeros = false;
            this.KeyNameTextBox.IntegerOptions.Max = 100;
            this.KeyNameTextBox.IntegerOptions.Min = 0;
            this.KeyNameTextBox.IntegerValue = 0;
            this.KeyNameTextBox.LastKnownGoodValue = "KEY001";
            this.KeyNameTextBox.Location = new System.Drawing.Point(83, 83);
            this.KeyNameTextBox.Name = "KeyNameTextBox";
            this.KeyNameTextBox.ShowToolTipOnError = true;
            this.KeyNameTextBox.Size = new System.Drawing.Size(100, 20);
            this.KeyNameTextBox.StringOptions.AllowAllCharacters = false;
            this.KeyNameTextBox.StringOptions.AllowDigits = true;
            this.KeyNameTextBox.StringOptions.AllowedCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            this.KeyNameTextBox.StringOptions.AllowLetters = true;
            this.KeyNameTextBox.StringOptions.AllowSpaces = false;
            this.KeyNameTextBox.StringOptions.CultureAware = false;
            this.KeyNameTextBox.StringOptions.MaxLength = 8;
            this.KeyNameTextBox.StringOptions.MinLength = 1;
            this.KeyNameTextBox.StringValue = "KEY001";
            this.KeyNameTextBox.TabIndex = 9;
            this.KeyNameTextBox.Text = "KEY001";
            this.KeyNameTextBox.Type = TorteMex.PPS.UI.Core.TextBoxExType.String;
            this.KeyNameTextBox.UnsignedIntegerOptions.AllowLeadingZeros = false;
            this.KeyNameTextBox.UnsignedIntegerOptions.Max = ((uint)(100u));
            this.KeyNameTextBox.UnsignedIntegerOptions.Min = ((uint)(0u));
            this.KeyNameTextBox.UnsignedIntegerValue = ((uint)(0u));
            this.KeyNameTextBox.ValidateInput = true;
            this.KeyNameTextBox.TextChanged += new System.EventHandler(this.KeyNameTextBox_TextChanged);
            // 
            // KeyTypeCombo
            // 
            this.KeyTypeCombo.AutoSizeDropDown = true;
            this.KeyTypeCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.KeyTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.KeyTypeCombo.FormattingEnabled = true;
            this.KeyTypeCombo.ImageList = null;
            this.KeyTypeCombo.Location = new System.Drawing.Point(262, 83);
            this.KeyTypeCombo.Name = "KeyTypeCombo";
            this.KeyTypeCombo.ShowTooltipAlways = false;
            this.KeyTypeCombo.ShowTooltipForLongText = true;
            this.KeyTypeCombo.Size = new System.Drawing.Size(121, 21);
            this.KeyTypeCombo.TabIndex = 8;
            // 
            // ExistingKeyCombo
            // 
            this.ExistingKeyCombo.AutoSizeDropDown = true;
            this.ExistingKeyCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ExistingKeyCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ExistingKeyCombo.FormattingEnabled = true;
            this.ExistingKeyCombo.ImageList = null;
            this.ExistingKeyCombo.Location = new System.Drawing.Point(21, 33);
            this.ExistingKeyCombo.Name = "ExistingKeyCombo";
            this.ExistingKeyCombo.ShowTooltipAlways = false;
            this.ExistingKeyCombo.ShowTooltipForLongText = true;
            this.ExistingKeyCombo.Size = new System.Drawing.Size(314, 21);
            this.ExistingKeyCombo.TabIndex = 7;
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(15, 28);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(398, 27);
            this.textBox1.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 59);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(267, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Please select a key to be used in all affected networks:";
            // 
            // MissingKeyDialog
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(425, 226);
            this.ControlBox = false;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "MissingKeyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Missing Keys Configuration";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton SelectExistingButton;
        private System.Windows.Forms.RadioButton GenerateNewButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private TorteMex.PPS.UI.Core.ComboBoxEx ExistingKeyCombo;
        private TorteMex.PPS.UI.Core.TextBoxEx KeyNameTextBox;
        private TorteMex.PPS.UI.Core.ComboBoxEx KeyTypeCombo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label4;
    }
}
