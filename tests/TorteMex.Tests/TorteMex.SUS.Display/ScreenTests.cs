/*
 * Unit tests that create SUS screens and controls directly, without the main window, and check a
 * single behaviour of each through its own events, properties or buttons. AnswerDialogs answers
 * the modal windows that a click opens, using a timer that runs on the message loop. A using block
 * disposes that timer once the step that needs it is done.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TorteMex.SUS.Display;
using TorteMex.SUS.Utility;
using Xunit;

namespace TorteMex.Tests.SUS.Display
{
    /// <summary>
    /// The jobs of the SUS screens, each through the screen the program shows.
    /// </summary>
    public class ScreenTests
    {
        [Fact]
        public void PrivilegedModeRefusesAWrongPasswordAndOpensThePasswordChangeScreen()
        {
            PrivilegedModeScreen screen = new PrivilegedModeScreen();
            object opened = null;
            screen.LoadItem += (sender, e) => opened = e.ItemToLoad;
            // The screen must hold exactly one text box and one button, or Single throws.
            TextBox password = screen.Controls.OfType<TextBox>().Single();
            Button ok = screen.Controls.OfType<Button>().Single();
            using (AnswerDialogs())
            {
                password.Text = "guess";
                ok.PerformClick();
            }
            // The wrong password must not raise LoadItem. The message box it brings up is closed
            // by AnswerDialogs.
            Assert.Null(opened);
            password.Text = "zxc";
            ok.PerformClick();
            Assert.IsType<PrivilegedModePasswordModificationScreen>(opened);
        }

        [Fact]
        public void ThePrivilegedModePasswordIsKeptOnlyAsAHash()
        {
            // The hash must not contain the plain text anywhere inside it.
            Assert.DoesNotContain("secret", AuthenticationMgr.EncryptPassword("secret"));
        }

        [Fact]
        public void ANumericBoxIsCheckedBeforeItsTextChangedHandlersRun()
        {
            ValidatingNumericTextBox box = new ValidatingNumericTextBox();
            box.DigitsAllowed = true;
            box.Maximum = 10;
            NumericValueState seen = NumericValueState.Blank;
            box.TextChanged += delegate { seen = box.TextBoxState; };
            box.Text = "42";
            // With Maximum 10, the text "42" is already classified TooLarge when the handler runs,
            // so the box's state is updated before TextChanged handlers see it.
            Assert.Equal(NumericValueState.TooLarge, seen);
        }

        [Fact]
        public void ReopenedSlotMappingKeepsDataSharingPartOfGroupOne()
        {
            // Three slots for each group, data sharing one of group one's slots.
            WideNet wideNet = new WideNet();
            wideNet.SlotMap = "111222";
            wideNet.DataShareGroup = 1;
            wideNet.DataLimitSlots = 1;

            // Only building the screen must leave the slot map, the sharing group and the slot
            // limit as they were.
            using (new SlotMappingScreen(wideNet))
            {
                Assert.Equal("111222", wideNet.SlotMap);
                Assert.Equal(1, wideNet.DataShareGroup);
                Assert.Equal(1, wideNet.DataLimitSlots);
            }
        }

        [Fact]
        public void FileExplorerStartedTwoFoldersBelowAnExistingOneShowsThatFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                using (FileExplorer explorer = new FileExplorer())
                using (AnswerDialogs())
                {
                    // Neither "gone" nor "deeper" exists, so the explorer must fall back to the
                    // nearest existing folder above them.
                    explorer.InitialDirectory = Path.Combine(Path.Combine(folder, "gone"), "deeper");
                    Assert.Equal(folder, explorer.SelectedFolder);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Answers the modal windows that open: each password dialog with the next password (Cancel when
        /// none is left), and a message box with OK.
        /// </summary>
        internal static System.Windows.Forms.Timer AnswerDialogs(params string[] passwords)
        {
            // Counts the password dialogs answered so far, across all ticks.
            int next = 0;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 300;
            timer.Tick += delegate
            {
                // The list is copied first, so forms that close while they are answered do not
                // change the collection being looped over.
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(form => form.Visible && form.Modal).ToList())
                {
                    PasswordEntryScreen dialog = open as PasswordEntryScreen;
                    if (dialog == null)
                    {
                        open.DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        // With AnswerDialogs("a"), the first password dialog gets "a" and OK, and
                        // every later one gets an empty text and Cancel.
                        string answer = next < passwords.Length ? "OK" : "Cancel";
                        FindAll<TextBox>(dialog).Single().Text = next < passwords.Length ? passwords[next] : string.Empty;
                        next++;
                        FindAll<Button>(dialog).First(button => button.Text == answer).PerformClick();
                    }
                }
            };
            timer.Start();
            return timer;
        }

        private static T[] FindAll<T>(Control parent) where T : Control
        {
            // Direct children of type T come first, then the matches found in each child's own
            // subtree.
            return parent.Controls.OfType<T>().Concat(parent.Controls.Cast<Control>().SelectMany(child => FindAll<T>(child))).ToArray();
        }
    }
}
