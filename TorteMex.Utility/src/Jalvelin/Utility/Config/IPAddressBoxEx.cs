/*
 * Builds four octet text boxes, left to right with a dot label between each pair, and wires the
 * KeyPress, Leave and TextChanged handlers of every one to this control. The IPAddress getter
 * joins the octet texts and the setter splits a dotted string into them. acceptedAddress is the
 * state shared by the setter and OnValidating: it is the address that a failed subnet check puts
 * back. Each octet's TextChanged raises IPAddressChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Jalvelin.Utility.Config
{
    /// <summary>
    /// An IP address edit box of four octet boxes. With ValidateInput on, only digits are typed,
    /// an octet above 255 becomes 255, and on leaving the control an address outside Subnet under
    /// Mask is put back to the last accepted one (the mask 0.0.0.0 lets every address through).
    /// </summary>
    public class IPAddressBoxEx : UserControl
    {
        private const string ZERO_ADDRESS = "0.0.0.0";

        private readonly TextBox[] octets = new TextBox[4];
        private string mask = ZERO_ADDRESS;
        private string subnet = ZERO_ADDRESS;
        private string acceptedAddress = ZERO_ADDRESS;
        private bool validateInput = true;

        public event EventHandler IPAddressChanged;

        public IPAddressBoxEx()
        {
            // Each octet is 28 wide and each dot 8, so the four octets end at x = 4 * 28 + 3 * 8 =
            // 136, and the control is 140 wide.
            int x = 0;
            for (int i = 0; i < octets.Length; i++)
            {
                if (i > 0)
                {
                    Label dot = new Label();
                    dot.Text = ".";
                    dot.AutoSize = true;
                    dot.Location = new Point(x, 2);
                    Controls.Add(dot);
                    x += 8;
                }

                TextBox octet = new TextBox();
                octet.BorderStyle = BorderStyle.None;
                octet.MaxLength = 3;
                octet.Text = "0";
                octet.TextAlign = HorizontalAlignment.Center;
                octet.Location = new Point(x, 2);
                octet.Width = 28;
                octet.KeyPress += new KeyPressEventHandler(Octet_KeyPress);
                octet.Leave += new EventHandler(Octet_Leave);
                octet.TextChanged += new EventHandler(Octet_TextChanged);
                Controls.Add(octet);
                octets[i] = octet;
                x += octet.Width;
            }
            Size = new Size(x + 4, 20);
        }

        public TextBox Octet1 { get { return octets[0]; } }
        public TextBox Octet2 { get { return octets[1]; } }
        public TextBox Octet3 { get { return octets[2]; } }
        public TextBox Octet4 { get { return octets[3]; } }

        /// <summary>
        /// The address in dotted form; an empty octet reads as 0.
        /// </summary>
        public string IPAddress
        {
            get
            {
                string[] parts = new string[octets.Length];
                for (int i = 0; i < octets.Length; i++)
                {
                    parts[i] = octets[i].Text.Length == 0 ? "0" : octets[i].Text;
                }
                return string.Join(".", parts);
            }
            set
            {
                string[] parts = (value ?? string.Empty).Split('.');
                for (int i = 0; i < octets.Length; i++)
                {
                    octets[i].Text = i < parts.Length ? parts[i].Trim() : "0";
                }
                // Read back through the getter, so an empty part is stored as "0".
                acceptedAddress = IPAddress;
            }
        }

        public string Mask
        {
            get { return mask; }
            set { mask = value; }
        }

        public string Subnet
        {
            get { return subnet; }
            set { subnet = value; }
        }

        [DefaultValue(true)]
        public bool ValidateInput
        {
            get { return validateInput; }
            set { validateInput = value; }
        }

        public bool ReadOnly
        {
            get { return octets[0].ReadOnly; }
            set
            {
                foreach (TextBox octet in octets)
                {
                    octet.ReadOnly = value;
                }
            }
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            // An address outside the subnet is replaced, then whichever address remains becomes
            // the accepted one; e.Cancel is never set, so focus still leaves the control.
            if (validateInput && !IsInSubnet(IPAddress))
            {
                IPAddress = acceptedAddress;
            }
            acceptedAddress = IPAddress;
            base.OnValidating(e);
        }

        private bool IsInSubnet(string address)
        {
            uint maskValue = ToUInt32(mask);
            return (ToUInt32(address) & maskValue) == (ToUInt32(subnet) & maskValue);
        }

        private static uint ToUInt32(string address)
        {
            uint result = 0;
            foreach (string part in address.Split('.'))
            {
                uint octet;
                uint.TryParse(part, out octet);
                // An unparseable part counts as 0, and the & 0xFF keeps only the low 8 bits of a
                // part above 255.
                result = (result << 8) | (octet & 0xFF);
            }
            return result;
        }

        private void Octet_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A dot moves focus to the next tab stop and is swallowed even with ValidateInput off;
            // control characters such as backspace pass so editing still works.
            if (e.KeyChar == '.')
            {
                SelectNextControl((Control)sender, true, true, false, false);
                e.Handled = true;
            }
            else if (validateInput && !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void Octet_Leave(object sender, EventArgs e)
        {
            TextBox octet = (TextBox)sender;
            int value;
            // MaxLength 3 limits an octet to 999, and only a value that parses and exceeds 255 is
            // clamped, when the box loses focus.
            if (validateInput && int.TryParse(octet.Text, out value) && value > 255)
            {
                octet.Text = "255";
            }
        }

        private void Octet_TextChanged(object sender, EventArgs e)
        {
            // Raised once for each octet whose text changes, so the IPAddress setter or a clamp
            // can raise it up to four times.
            if (IPAddressChanged != null)
            {
                IPAddressChanged(this, EventArgs.Empty);
            }
        }
    }
}
