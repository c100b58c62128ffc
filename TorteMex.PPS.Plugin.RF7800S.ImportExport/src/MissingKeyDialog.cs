/*
 * Shows a modal dialog that lets the user pick one crypto key for all imported networks whose keys
 * are missing: either an existing plan key of one of four supported types, or a new key created
 * through the key manager. The constructor fills both combo boxes and the read-only list of
 * network names, and decides which radio button starts checked. The radio handlers enable only the
 * inputs of the checked option. OK turns the choice into SelectedKey and sets DialogResult to OK,
 * so callers should read SelectedKey only after the dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Core;
using TorteMex.PPS.UI.Core;
using System.Text;

namespace TorteMex.PPS.Plugin.RF7800S.ImportExport
{
    public partial class MissingKeyDialog : Form
    {
        #region Private Fields

        protected IPlatformServiceResolver m_services;
        protected ITEK m_selectedKey;
        protected bool m_updating;

        #endregion

        #region Public Properties

        /// <summary>
        /// Stays null until OK succeeds, so a cancelled dialog yields null.
        /// </summary>
        public ITEK SelectedKey
        {
            get { return m_selectedKey; }
        }

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Creates a new instance of the MissingKeyDialog
        /// </summary>
        public MissingKeyDialog(IPlatformServiceResolver services, List<string> netsWithMissingKeys)
        {
            // Either argument being null throws before any control is built.
            if (services == null ||
                netsWithMissingKeys == null)
            {
                throw new ArgumentNullException();
            }

            m_updating = true;
            InitializeComponent();

            m_services = services;

            // In restricted mode the generate option and its inputs are disabled and the type list
            // is left empty, so only an existing key can be chosen.
            if (m_services.KeyManager.IsRestrictedMode)
            {
                GenerateNewButton.Text += " [cannot create keys while in Restricted Key Mode]";
                GenerateNewButton.Enabled = false;
                KeyNameTextBox.Enabled = false;
                KeyNameTextBox.Text = string.Empty;
                KeyTypeCombo.Enabled = false;
            }
            else
            {
                // This is only the starting choice: when existing keys are found, the later check
                // of SelectExistingButton unchecks this one, because both radio buttons share the
                // same group box.
                GenerateNewButton.Checked = true;

                KeyTypeCombo.Items.Clear();
                // The display strings come from AsciiEnumConverter, and OK turns the selected
                // string back with ToTEKType, so the two conversions must round-trip.
                KeyTypeCombo.Items.Add(AsciiEnumConverter.FromTEKType(TEKType.AES_256));
                KeyTypeCombo.Items.Add(AsciiEnumConverter.FromTEKType(TEKType.CCEP_3DES));
                KeyTypeCombo.Items.Add(AsciiEnumConverter.FromTEKType(TEKType.TYPE2_AES));
                KeyTypeCombo.Items.Add(AsciiEnumConverter.FromTEKType(TEKType.TYPE2_DES));
                KeyTypeCombo.SelectedIndex = 0;
            }

            ExistingKeyCombo.Items.Clear();
            foreach (ITEK tek in m_services.KeyManager.Keys)
            {
                // Keeps only keys of the same four types that the generate option offers.
                if (tek.KeyType == TEKType.TYPE2_AES ||
                    tek.KeyType == TEKType.TYPE2_DES ||
                    tek.KeyType == TEKType.AES_256 ||
                    tek.KeyType == TEKType.CCEP_3DES)
                {
                    // The ITEK is stored as the item's Tag, and OK casts it back; for example, a
                    // key KEY001 of type AES_256 is shown as "KEY001 (AES_256)".
                    var item = new ComboBoxExItem(string.Format("{0} ({1})", tek.Name,tek.KeyType.ToString()), tek);
                    ExistingKeyCombo.Items.Add(item);
                }
            }

            if (ExistingKeyCombo.Items.Count == 0)
            {
                // The placeholder is a plain string, not a ComboBoxExItem, so the select option is
                // disabled to keep OK from casting it.
                ExistingKeyCombo.Items.Add("<No valid keys exist in the plan>");
                SelectExistingButton.Enabled = false;
                ExistingKeyCombo.Enabled = false;
            }
            else
            {
                SelectExistingButton.Checked = true;
            }
            // Index 0 always exists here, because the list holds either real keys or the
            // placeholder.
            ExistingKeyCombo.SelectedIndex = 0;

			StringBuilder netNameSb = new StringBuilder();
			// Joins the names with ", ", so ["N1", "N2"] becomes "N1, N2".
			foreach (String netName in netsWithMissingKeys)
			{
				if (netNameSb.Length > 0)
				{
					netNameSb.Append(", ");
				}
				netNameSb.Append(netName);
			}
			this.textBox1.Text = netNameSb.ToString();

            m_updating = false;
        }

        #endregion

        #region Private Methods

        private void SelectExistingButton_CheckedChanged(object sender, EventArgs e)
        {
            ExistingKeyCombo.Enabled = SelectExistingButton.Checked;
        }

        private void GenerateNewButton_CheckedChanged(object sender, EventArgs e)
        {
            KeyNameTextBox.Enabled = GenerateNewButton.Checked;
            KeyTypeCombo.Enabled = GenerateNewButton.Checked;           
        }

        /// <summary>
        /// Also runs on Enter, because OKButton is the AcceptButton. If the new name collides or no
        /// type is selected, DialogResult is not set and the dialog stays open.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            if (SelectExistingButton.Checked)
            {
               m_selectedKey = (ITEK) ((ComboBoxExItem) ExistingKeyCombo.SelectedItem).Tag;
               DialogResult = DialogResult.OK;
            }
            else if (GenerateNewButton.Checked)
            {
				bool keyExists = false;
                foreach (ITEK tek in m_services.KeyManager.Keys)
                {
                    // This is a plain == comparison, so it matches case-sensitively.
                    if (tek.Name ==  KeyNameTextBox.Text)
                    {
                        KeyNameTextBox.ErrorProvider.SetError(KeyNameTextBox, "A key with such name already exists.");
						keyExists = true;
						break;
                    }
                }

                if (!keyExists)
                {
                    if (KeyTypeCombo.SelectedItem != null)
                    {
						TEKType tekType = AsciiEnumConverter.ToTEKType(KeyTypeCombo.SelectedItem.ToString());

						int keyLength;

						switch (tekType)
						{
							case TEKType.AES_256:
							case TEKType.TYPE2_AES:
								{
									keyLength = 128;
									break;
								}
							default:
								{
									keyLength = 256;
									break;
								}
						}

						string keyValue = RandomKeyGenerator.GenerateRandomKeyString(keyLength);

						// The key is added to the plan at once, valid from now with no end date,
						// before the dialog closes.
						m_selectedKey = m_services.KeyManager.AddKey(
							KeyNameTextBox.Text,
							tekType,
							"Generated by RF-7800S import.",
							keyValue,
							DateTime.Now,
							DateTime.MaxValue);
						DialogResult = DialogResult.OK;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the duplicate-name error as soon as the user edits the name, so a stale message
        /// does not stay visible.
        /// </summary>
        private void KeyNameTextBox_TextChanged(object sender, EventArgs e)
        {
            if (KeyNameTextBox.ErrorProvider.GetError(KeyNameTextBox).Length > 0)
            {
                KeyNameTextBox.ErrorProvider.SetError(KeyNameTextBox, string.Empty);
            }
        }

        #endregion
    }
}
