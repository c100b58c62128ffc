/*
 * Restricts a TextBox to letters, digits and a list of extra characters by deleting any other
 * character whenever the text changes. The two flags and the extra list are read only on a change,
 * so setting them leaves text already entered as it is.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TorteMex.SUS.Display {
    public class RestrictedCharacterSetTextBox : TextBox {
        bool lettersAllowed;
        bool digitsAllowed;
        List<Char> additionalCharactersAllowed;

        public bool LettersAllowed {
            get { return lettersAllowed; }
            set { lettersAllowed = value; }
        }

        public bool DigitsAllowed {
            get { return digitsAllowed; }
            set { digitsAllowed = value; }
        }

        public Char[] AdditionalCharactersAllowed {
            get { return additionalCharactersAllowed.ToArray(); }
            set {
                additionalCharactersAllowed.Clear();
                for (int x = 0; x < value.Length; x++)
                    additionalCharactersAllowed.Add(value[x]);
            }
        }

        public RestrictedCharacterSetTextBox()
		{
            // With both flags false, only characters in the extra list survive an edit.
            lettersAllowed = false;
            digitsAllowed = false;
            additionalCharactersAllowed = new List<char>();
		}

        protected override void OnTextChanged(EventArgs e) {
            for (int x = 0; x < Text.Length; x++) {
                // The extra list overrides both flags; with digits allowed and '-' listed, "12a-3"
                // loses only 'a'. Each removal assigns Text, which re-enters this method on the
                // shortened text.
                if (Char.IsLetter(Text[x]) && !lettersAllowed && !additionalCharactersAllowed.Contains(Text[x]))
                    RemoveInvalidCharacter(x);
                else if (Char.IsDigit(Text[x]) && !digitsAllowed && !additionalCharactersAllowed.Contains(Text[x]))
                    RemoveInvalidCharacter(x);
                else if (!Char.IsLetterOrDigit(Text[x]) && !additionalCharactersAllowed.Contains(Text[x]))
                    RemoveInvalidCharacter(x);
            }
            base.OnTextChanged(e);
        }

        private void RemoveInvalidCharacter(int index) {
            Text = Text.Remove(index, 1);
            // Keeps the caret where the removed character was.
            SelectionStart = index;
            SelectionLength = 0;
        }

    	private void InitializeComponent() {
            this.SuspendLayout();
            this.ResumeLayout(false);

	    }
    }
}
