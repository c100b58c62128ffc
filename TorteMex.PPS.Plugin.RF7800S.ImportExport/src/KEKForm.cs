using System;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.ImportExport.Properties;
using System.Resources;
using TorteMex.PPS.Plugin.RF7800S.Core;
using TorteMex.PPS.UI.Core;

namespace TorteMex.PPS.Plugin.RF7800S.ImportExport
{
    /// <summary>
    /// The form where the user specifies a KEK for encrypting AIP files on export, or
    /// decrypting AIP files on import.
    /// </summary>
    public class KEKForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// This is a set of characters that are allowed in a hexadecimal
        /// string. 0-9 and A-F.
        /// </summary>
        private const string HEX_CHARS = "0123456789ABCDEF";

        /// <summary>
        /// Rijndael 128 encryption is used to encrypt the key to AES-256, which is 32
        /// characters of hex.
        /// </summary>
        private const int RIJNDAEL128_INPUT_LENGTH = 32;

        /// <summary>
        /// Rijndael 256 encryption is 64 character (256 bit * 2 for hex).
        /// </summary>
        private const int RIJNDAEL256_INPUT_LENGTH = 64;

        /// <summary>
        /// The default KEK that will be used to decrypt old opo files.
        /// </summary>
        public const string DEFAULT_KEK = "3C342E33213532332630414042333435";

        /// <summary>
        /// Sets the limit to the number of times the user may try to enter the correct KEK.
        /// </summary>
        public const int MAX_KEK_ENTRY_ATTEMPTS = 3;

        /// <summary>
        /// The resource manager
        /// </summary>
        private ResourceManager m_resources;

        /// <summary>
        /// Allow the default KEK to be used.
        /// </summary>
        private bool m_allowDefaultKek;

        /// <summary>
        /// If true, then the user can generate AES KEKs.
        /// </summary>
        private bool m_allowGenerating;

        /// <summary>
        /// If true, then show the Rijndael options.
        /// </summary>
        private bool m_showRijndael;

        /// <summary>
        /// Encryption type 128bit value
        /// </summary>
        private string encryptionType128bit;

        /// <summary>
        /// Encryption type 256bit value
        /// </summary>
        private string encryptionType256bit;

        /// <summary>
        /// Encryption type phrase
        /// </summary>
        private string encryptionTypePhrase;

        /// <summary>
        /// Encription types when converted to a display string
        /// </summary>
        public enum KEKEncryptType
        {
            /// <summary>
            /// Declaration order sets the list order, and Passphrase is the only value listed when
            /// showRijndael is false.
            /// </summary>
            Passphrase,
            Rijndael128,
            Rijndael256,
        };

        /// <summary>
        /// Contains information about the status of the KEK testing.
        /// </summary>
        public class KEKState
        {
            /// <summary>
            /// Keep track of the different KEKs the user is trying.
            /// </summary>
            private string m_KEK;

            /// <summary>
            /// True if the default KEK is allowed.
            /// </summary>
            private bool m_allowDefaultKek;

            /// <summary>
            /// The number of times the default KEK and a separate KEK
            /// have both been tried.
            /// </summary>
            private int m_tries;

            /// <summary>
            /// Indicates whether the default KEK has already been tested.
            /// </summary>
            private bool m_triedDefault;

            /// <summary>
            /// The decryption algorithm, constructed from the KEK.
            /// </summary>
            /// <remarks>Should never be null except for right after object
            /// instantiation, at which time HasKEK must be false.</remarks>
            private RijndaelAlgorithm m_decryptor;

            /// <summary>
            /// Instatiates a KEKState that allows the default KEK.
            /// </summary>
            public KEKState() : this(true) 
            {
            }

            /// <summary>
            /// Instantiates a KEKState, which specifies whether the default
            /// KEK is allowed.
            /// </summary>
            /// <param name="allowDefaultKek">Set to true if the default KEK is allowed.</param>
            public KEKState(bool allowDefaultKek)
            {
                // Starts with no key and no decryptor, so HasKEK is false and Decrypt must not be
                // called until KEK is set.
                m_KEK = String.Empty;
                m_allowDefaultKek = allowDefaultKek;
                m_triedDefault = false;
                m_tries = 0;
                m_decryptor = null;
            }

            /// <summary>
            /// True if the default KEK is an option.
            /// </summary>
            public bool AllowDefaultKek
            {
                get { return m_allowDefaultKek; }
                set { m_allowDefaultKek = value; }
            }

            /// <summary>
            /// True if the default KEK has been tried.
            /// </summary>
            public bool TriedDefault
            {
                get { return m_triedDefault; }
                set { m_triedDefault = value; }
            }

            /// <summary>
            /// Decrypt using the KEK, if one has been assigned.
            /// </summary>
            /// <param name="cipherText"></param>
            /// <returns></returns>
            public string Decrypt(string cipherText)
            {
                // Requires KEK to have been assigned first, because m_decryptor is null from
                // construction until then. A wrong key surfaces as InvalidCipherKeyException,
                // which DecryptAndGetKEK counts as a failed try.
                return m_decryptor.Decrypt(cipherText);
            }

            /// <summary>
            /// Called when a try was unsuccessful.
            /// </summary>
            public void Fail()
            {
                // Clears the key without going through the KEK setter, so no decryptor is built.
                // HasKEK becomes false and the caller's loop prompts again.
                m_tries++;
                m_KEK = string.Empty;
            }

            /// <summary>
            /// Gets the number of times the user has tried to enter
            /// a KEK.
            /// </summary>
            public int Tries
            {
                get { return m_tries; }
            }

            /// <summary>
            /// Gets or sets the KEK.  If the value is set, this is considered
            /// a new attempt.
            /// </summary>
            public string KEK
            {
                get { return m_KEK; }
                set
                {
                    m_KEK = value;
                    // Each assignment builds a new decryptor, even for an unchanged value.
                    // DecryptAndGetKEK relies on this to limit the default key to a single setup
                    // per state.
                    m_decryptor = new RijndaelAlgorithm(m_KEK);
                }
            }

            /// <summary>
            /// Returns true if the first trial has succeeded.
            /// </summary>
            public bool HasKEK
            {
                // True as soon as any non-empty KEK is assigned, before any decryption has been
                // tried. Fail clears it so the next pass prompts again.
                get { return m_KEK != string.Empty; }
            }
        }

        #region Public Methods

        /// <summary>
        /// This event fires when the key type is changed.
        /// </summary>
        public event EventHandler KeyTypeChanged;

        /// <summary>
        /// This event fires when the generate key button has been pressed.
        /// </summary>
        public event EventHandler GenerateKeyPressed;

        /// <summary>
        /// Gets or sets the KEK that is specified.
        /// </summary>
        public string Value
        {
            get
            {
                string KEK = string.Empty;

                // Each branch matches the display text given to the items in Initialize, so the
                // DefaultKek resource text must differ from every converted enum name.
                if (((System.Object)this.keyAlgorithmComboBoxEx.SelectedValue).ToString() 
                    == this.encryptionTypePhrase)
                {
                    // Convert the given text into a KEK
                    if (!String.IsNullOrEmpty(this.kekTextBoxEx.Text))
                    {
                        KEK = PassphraseConverter.ConvertPassphraseToKEK(this.kekTextBoxEx.Text);
                    }
                    else
                    {
                        // An empty passphrase still goes through the converter, so in passphrase
                        // mode Value is always the converter's output and never the raw text.
                        KEK = PassphraseConverter.ConvertPassphraseToKEK(string.Empty);
                    }
                }
                else if (((System.Object)this.keyAlgorithmComboBoxEx.SelectedValue).ToString() 
                    == Properties.Resources.DefaultKek)
                {
                    // For this choice the text box holds only an explanation, so the key comes
                    // from the constant, which is 32 hex characters like a 128-bit key.
                    KEK = DEFAULT_KEK;
                }
                else
                {
                    // Just return the text.  It'll either be 128- or 256-bit, validated by
                    // TextBoxEx.
                    KEK = this.kekTextBoxEx.Text;
                    
                }
                return KEK;
            }
        }

        /// <summary>
        /// Create a Form that allows the user to choose or enter a key for encrypting RF-7800S
        /// authentication data.
        /// </summary>
        public KEKForm() : this(false, false, false) {}
        
        /// <summary>
        /// Creates the key form with the option of allowing the default KEK.
        /// </summary>
        /// <param name="allowDefaultKek"></param>
        public KEKForm(bool allowDefaultKek) : this(allowDefaultKek, false, false) {}

        /// <summary>
        /// Creates the key form with the option of allowing KEK generation.
        /// </summary>
        /// <param name="allowGenerating"></param>
        public KEKForm(bool allowDefaultKek, bool allowGenerating) : this(allowDefaultKek, allowGenerating, false) 
        {
        }

        /// <summary>
        /// Stores the currently selected algorithm.
        /// </summary>
        private string selectedAlgorithm = string.Empty;

        /// <summary>
        /// Creates the key form.
        /// </summary>
        /// <param name="allowDefaultKek">If true, then the default KEK is allowed.</param>
        /// <param name="allowGenerating">If true, then the user can autogenerate KEKs</param>
        /// <param name="showRijndael"></param>
        public KEKForm(bool allowDefaultKek, bool allowGenerating, bool showRijndael)
        {
            m_allowDefaultKek = allowDefaultKek;
            m_allowGenerating = allowGenerating;
            m_showRijndael = showRijndael;

            // The option flags are set before Initialize because it reads them while building the
            // list.
            this.Initialize();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Set up the form with an initial set of actions.
        /// </summary>
        private void Initialize()
        {
            // Initalize the form resources
            InitializeComponent();
            // Runs after InitializeComponent so the controls exist, and it overwrites the texts
            // the designer applied.
            InitializeResources();

            // Simple hack, rather than duplicating them in Resources.resx.
            encryptionType128bit = AsciiEnumConverter.FromKEKEncryptType(KEKEncryptType.Rijndael128);
            encryptionType256bit = AsciiEnumConverter.FromKEKEncryptType(KEKEncryptType.Rijndael256);
            encryptionTypePhrase = AsciiEnumConverter.FromKEKEncryptType(KEKEncryptType.Passphrase);

            // InitializeComponent already subscribed KEKFileGenPanel_Load, so on Load that handler
            // runs first and this one second.
            this.Load += new System.EventHandler(this.KEKForm_Load);

            // Setup this list
            if (m_allowDefaultKek)
            {
                ComboBoxExItem defaultKekItem = new ComboBoxExItem();
                defaultKekItem.Tag = null;
                defaultKekItem.Text = Properties.Resources.DefaultKek;

                this.keyAlgorithmComboBoxEx.Items.Add(defaultKekItem);
            }

            foreach (KEKEncryptType encType in Enum.GetValues(typeof(KEKEncryptType)))
            {
                // Passphrase is always offered. The hex options need showRijndael, which the one-
                // and two-argument constructors pass as false, so PromptKEK and DecryptAndGetKEK
                // never show them.
                if (m_showRijndael || (encType == KEKEncryptType.Passphrase))
                {
                    ComboBoxExItem item = new ComboBoxExItem();
                    item.Tag = encType;
                    item.Text = AsciiEnumConverter.FromKEKEncryptType(encType);

                    this.keyAlgorithmComboBoxEx.Items.Add(item);
                }
            }

            // Index 0 is the default-key item when it was added, otherwise Passphrase. Passphrase
            // is always added, so there is always an item to select.
            keyAlgorithmComboBoxEx.SelectedIndex = 0;
        }

        private void KEKForm_Load(object sender, EventArgs e)
        {
            // Places the dialog at the top-left corner of the working area each time it loads.
            DesktopLocation = new System.Drawing.Point(0, 0);
        }

        /// <summary>
        /// For internationalization.  Internationalize KEK labels and generate button text.
        /// </summary>
        private void InitializeResources()
        {
            this.m_resources = new ResourceManager(typeof(KEKForm));
            this.kekLabel.Text = this.m_resources.GetString("kekLabel.Text");
            this.keyBasedAlgorithmLabel.Text = this.m_resources.GetString("keyBasedAlgorithmLabel.Text");
            this.generateKekButton.Text = this.m_resources.GetString("generateKekButton.Text");
        }

        /// <summary>
        /// Fires when the form is first loaded.
        /// </summary>
        private bool m_updatingDisplay;
        private void KEKFileGenPanel_Load(object sender, EventArgs e)
        {
            // While the flag is set, keyAlgorithmComboBoxEx_SelectedIndexChanged ignores selection
            // changes, so loading raises no KeyTypeChanged.
            m_updatingDisplay = true;
            this.SetFormAccordingToAlgorithm();
            m_updatingDisplay = false;
        }

        /// <summary>
        /// Update the display based on the currently selected algorithm.
        /// </summary>
        private void SetFormAccordingToAlgorithm()
        {
            string algorithm = ((System.Object)this.keyAlgorithmComboBoxEx.SelectedValue).ToString();

            // Don't waste time updating if nothing's changed.
            if (algorithm == this.selectedAlgorithm)
            {
                return;
            }

            this.selectedAlgorithm = algorithm;

            if (this.selectedAlgorithm == this.encryptionType128bit)
            {
                this.kekTextBoxEx.Clear();
                this.kekTextBoxEx.ReadOnly = false;

                // A 128-bit key in hex takes exactly 128 / 4 = 32 characters. Upper casing keeps
                // the entry in the same case as HEX_CHARS.
                this.kekTextBoxEx.StringOptions.MinLength = KEKForm.RIJNDAEL128_INPUT_LENGTH;
                this.kekTextBoxEx.StringOptions.MaxLength = KEKForm.RIJNDAEL128_INPUT_LENGTH;
                this.kekTextBoxEx.StringOptions.AllowAllCharacters = false;
                this.kekTextBoxEx.CharacterCasing = CharacterCasing.Upper;

                this.generateKekButton.Visible = m_allowGenerating;

            }
            else if (this.selectedAlgorithm == this.encryptionType256bit)
            {
                this.kekTextBoxEx.Clear();
                this.kekTextBoxEx.ReadOnly = false;

                // A 256-bit key needs 256 / 4 = 64 hex characters, fixed at both ends.
                this.kekTextBoxEx.StringOptions.MinLength = KEKForm.RIJNDAEL256_INPUT_LENGTH;
                this.kekTextBoxEx.StringOptions.MaxLength = KEKForm.RIJNDAEL256_INPUT_LENGTH;
                this.kekTextBoxEx.StringOptions.AllowAllCharacters = false;
                this.kekTextBoxEx.CharacterCasing = CharacterCasing.Upper;

                this.generateKekButton.Visible = m_allowGenerating;

            }
            else if (this.selectedAlgorithm == this.encryptionTypePhrase)
            {
                this.kekTextBoxEx.ReadOnly = false;

                this.kekTextBoxEx.StringOptions.MinLength = 0;
                // A passphrase may be empty or up to 64 characters of any kind, and it keeps its
                // case.
                this.kekTextBoxEx.StringOptions.MaxLength = KEKForm.RIJNDAEL256_INPUT_LENGTH;
                this.kekTextBoxEx.StringOptions.AllowAllCharacters = true;
                this.kekTextBoxEx.CharacterCasing = CharacterCasing.Normal;

                this.generateKekButton.Visible = false;
                this.kekTextBoxEx.Text = String.Empty;
            }
            else if (this.selectedAlgorithm == Properties.Resources.DefaultKek)
            {
                // The box is read-only and shows explanatory text. Value ignores this text and
                // returns DEFAULT_KEK.
                this.kekTextBoxEx.ReadOnly = true;
                this.generateKekButton.Visible = false;
                this.kekTextBoxEx.CharacterCasing = CharacterCasing.Normal;
                this.kekTextBoxEx.Text = Properties.Resources.DefaultKekExplanation;
            }
        }

        /// <summary>
        /// Fired when the user chooses a different KEK Algorithm.   Update the display.
        /// </summary>
        private void keyAlgorithmComboBoxEx_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!m_updatingDisplay)
            {
                this.SetFormAccordingToAlgorithm();
                if (KeyTypeChanged != null)
                {
                    this.KeyTypeChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// Fired when the user chooses to generate a KEK.  Generate one and populate the
        /// KEK textbox.
        /// </summary>
        private void generateKekButton_Click(object sender, System.EventArgs e)
        {
            int keySizeInBits = 128;
            // Any choice other than the 256-bit one gets a 128-bit key. The button is only shown
            // for the two hex choices.
            if (((System.Object)this.keyAlgorithmComboBoxEx.SelectedValue).ToString() == encryptionType256bit)
            {
                keySizeInBits = 256;
            }

            string keyString = RandomKeyGenerator.GenerateRandomKeyString(keySizeInBits);
            this.kekTextBoxEx.Text = keyString;

            if (GenerateKeyPressed != null)
            {
                this.GenerateKeyPressed(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Convenience method for prompting the user for a KEK.
        /// </summary>
        /// <returns>The KEK the user entered, or an empty string if he cancelled.</returns>
        static public string PromptKEK(IKeyManager manager)
        {
            // Allows the default key but not generation, and returns an empty string on cancel.
            return PromptKEK(manager, true, false);
        }

        /// <summary>
        /// Prompt the user for his KEK and allows him to specify options.
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="allowDefaultKek"></param>
        /// <param name="allowGenerating"></param>
        /// <returns></returns>
        static public string PromptKEK(IKeyManager manager, bool allowDefaultKek, bool allowGenerating)
        {
            KEKForm kekForm = new KEKForm(allowDefaultKek, allowGenerating);
            string KEK = string.Empty;

            if (kekForm.ShowDialog() == DialogResult.OK)
            {
                KEK = kekForm.Value;
            }
            return KEK;
        }

        /// <summary>
        /// Works hard to decrypt the data, prompting the user for a KEK 
        /// as many times as needed, until decryption is successful or the user cancels.
        /// 
        /// If the kekState already knows a KEK, this will try to decrypt with it first.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="kekState"></param>
        /// <returns></returns>
        static public string DecryptAndGetKEK(string data, ref KEKState kekState)
        {
            // One form serves every prompt in this call, so a retry still shows the choice and
            // text the user left there.
            KEKForm kekForm = new KEKForm(kekState.AllowDefaultKek);
            string plainText = string.Empty;

            bool done = false;
            while (!done)
            {
                try
                {
                    // A state that already holds a KEK, for example from an earlier call with the
                    // same ref state, skips both the default try and the prompt and goes straight
                    // to decryption.
                    if (!kekState.HasKEK)
                    {
                        // Try the default KEK first, to save the user's time.  An alternative would be to remove this
                        // validation from TextBoxEx.  The reason I chose this is that we only have to take the time to
                        // calculate the Rijndael KEK key on the first trial for this KEKState, whereas the alternative 
                        // would cause us to reinitialize the algorithm with the new KEK each time the user left the 
                        // KEK dialog.
                        if (kekState.AllowDefaultKek && !kekState.TriedDefault)
                        {
                            // The default key is tried once per KEKState, before any prompt. A
                            // failure here only sets TriedDefault and never calls Fail, so it does
                            // not count against MAX_KEK_ENTRY_ATTEMPTS. On success the state keeps
                            // DEFAULT_KEK, so later calls that share it decrypt with it directly.
                            kekState.KEK = DEFAULT_KEK;
                            try
                            {
                                plainText = kekState.Decrypt(data);
                                break;
                            }
                            catch (InvalidCipherKeyException)
                            {
                                kekState.TriedDefault = true;
                            }
                        }


                        if (kekForm.ShowDialog() == DialogResult.OK)
                        {
                            kekState.KEK = kekForm.Value;
                        }
                        else
                        {
                            // Only InvalidCipherKeyException is caught below, so this cancel
                            // leaves the loop and reaches the caller, and no plain text is
                            // returned.
                            throw new OperationCanceledException(Properties.Resources.CancelMessage);
                        }
                    }

                    plainText = kekState.Decrypt(data);
                }
                catch (InvalidCipherKeyException)
                {
                    // Clear out the key so the user can try again.
                    kekState.Fail();
                    
                    // Tries is never reset, so it counts failures across every call that shares
                    // this KEKState, including a carried-over key that fails. With a limit of 3,
                    // the first and second failures show the retry message and the third shows the
                    // final message and rethrows.
                    if (kekState.Tries >= MAX_KEK_ENTRY_ATTEMPTS)
                    {
                        MessageBox.Show(Properties.Resources.InvalidCipherKeyExceptionMax, 
                            Properties.Resources.KeyDecryptionTitle, MessageBoxButtons.OK);
                        // Rethrows the same InvalidCipherKeyException with its stack intact, so
                        // the caller sees a wrong-key failure rather than a cancel.
                        throw;
                    }
                   
                    MessageBox.Show(Properties.Resources.InvalidCipherKeyException, 
                            Properties.Resources.KeyDecryptionTitle, MessageBoxButtons.OK);
                    continue;
                }
                done = true;
            }

            return plainText;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label kekLabel;
        private TorteMex.PPS.UI.Core.ComboBoxEx keyAlgorithmComboBoxEx;
        private System.Windows.Forms.Label keyBasedAlgorithmLabel;
        private System.Windows.Forms.Button generateKekButton;
        private TorteMex.PPS.UI.Core.TextBoxEx kekTextBoxEx;
        private System.Windows.Forms.Button cancel;
        private System.Windows.Forms.Button ok;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KEKForm));
            this.kekLabel = new System.Windows.Forms.Label();
            this.keyBasedAlgorithmLabel = new System.Windows.Forms.Label();
            this.generateKekButton = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.ok = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.keyAlgorithmComboBoxEx = new TorteMex.PPS.UI.Core.ComboBoxEx();
            this.kekTextBoxEx = new TorteMex.PPS.UI.Core.TextBoxEx();
            this.SuspendLayout();
            // 
            // kekLabel
            // 
            resources.ApplyResources(this.kekLabel, "kekLabel");
            this.kekLabel.Name = "kekLabel";
            // 
            // keyBasedAlgorithmLabel
            // 
            resources.ApplyResources(this.keyBasedAlgorithmLabel, "keyBasedAlgorithmLabel");
            this.keyBasedAlgorithmLabel.Name = "keyBasedAlgorithmLabel";
            // 
            // generateKekButton
            // 
            resources.ApplyResources(this.generateKekButton, "generateKekButton");
            this.generateKekButton.Name = "generateKekButton";
            this.generateKekButton.UseVisualStyleBackColor = true;
            this.generateKekButton.Click += new System.EventHandler(this.generateKekButton_Click);
            // 
            // cancel
            // 
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancel, "cancel");
            this.cancel.Name = "cancel";
            this.cancel.UseVisualStyleBackColor = true;
            // 
            // ok
            // 
            this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.ok, "ok");
            this.ok.Name = "ok";
            this.ok.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // keyAlgorithmComboBoxEx
            // 
            this.keyAlgorithmComboBoxEx.AutoSizeDropDown = true;
            this.keyAlgorithmComboBoxEx.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.keyAlgorithmComboBoxEx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.keyAlgorithmComboBoxEx.FormattingEnabled = true;
            this.keyAlgorithmComboBoxEx.ImageList = null;
            resources.ApplyResources(this.keyAlgorithmComboBoxEx, "keyAlgorithmComboBoxEx");
            this.keyAlgorithmComboBoxEx.Name = "keyAlgorithmComboBoxEx";
            this.keyAlgorithmComboBoxEx.ShowTooltipAlways = false;
            this.keyAlgorithmComboBoxEx.ShowTooltipForLongText = true;
            this.keyAlgorithmComboBoxEx.SelectedIndexChanged += new System.EventHandler(this.keyAlgorithmComboBoxEx_SelectedIndexChanged);
            // 
            // kekTextBoxEx
            // 
            this.kekTextBoxEx.AllowCopyToClipboard = true;
            resources.ApplyResources(this.kekTextBoxEx, "kekTextBoxEx");
            this.kekTextBoxEx.CommitValueOnEnterKeyPress = true;
            this.kekTextBoxEx.DecimalOptions.AllowLeadingZeros = false;
            this.kekTextBoxEx.DecimalOptions.AllowTrailingZeros = false;
            this.kekTextBoxEx.DecimalOptions.Max = 100;
            this.kekTextBoxEx.DecimalOptions.Min = 0;
            this.kekTextBoxEx.DecimalOptions.MultipleOf = 0;
            this.kekTextBoxEx.DecimalOptions.Precision = 2;
            this.kekTextBoxEx.DecimalValue = ((double)(0));
            this.kekTextBoxEx.IconType = TorteMex.PPS.UI.Core.TextBoxExIconType.None;
            this.kekTextBoxEx.IntegerOptions.AllowLeadingZeros = false;
            this.kekTextBoxEx.IntegerOptions.Max = 100;
            this.kekTextBoxEx.IntegerOptions.Min = 0;
            this.kekTextBoxEx.IntegerValue = 0;
            this.kekTextBoxEx.Name = "kekTextBoxEx";
            this.kekTextBoxEx.ShowToolTipOnError = false;
            this.kekTextBoxEx.StringOptions.AllowAllCharacters = true;
            this.kekTextBoxEx.StringOptions.AllowDigits = true;
            this.kekTextBoxEx.StringOptions.AllowedCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            this.kekTextBoxEx.StringOptions.AllowLetters = true;
            this.kekTextBoxEx.StringOptions.AllowSpaces = true;
            this.kekTextBoxEx.StringOptions.CultureAware = false;
            this.kekTextBoxEx.StringOptions.MaxLength = 32767;
            this.kekTextBoxEx.StringOptions.MinLength = 0;
            this.kekTextBoxEx.Type = TorteMex.PPS.UI.Core.TextBoxExType.String;
            this.kekTextBoxEx.UnsignedIntegerOptions.AllowLeadingZeros = false;
            this.kekTextBoxEx.UnsignedIntegerOptions.Max = ((uint)(100u));
            this.kekTextBoxEx.UnsignedIntegerOptions.Min = ((uint)(0u));
            this.kekTextBoxEx.UnsignedIntegerValue = ((uint)(0u));
            this.kekTextBoxEx.ValidateInput = true;
            // 
            // KEKForm
            // 
            this.AcceptButton = this.ok;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.CancelButton = this.cancel;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ok);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.kekLabel);
            this.Controls.Add(this.keyAlgorithmComboBoxEx);
            this.Controls.Add(this.keyBasedAlgorithmLabel);
            this.Controls.Add(this.generateKekButton);
            this.Controls.Add(this.kekTextBoxEx);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "KEKForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.KEKFileGenPanel_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
