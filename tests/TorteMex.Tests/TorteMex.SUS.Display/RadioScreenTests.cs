/*
 * Integration tests that drive the desktop program's main window through the shared MainWindow
 * fixture, which every test in the collection reuses. Each test queues dialog answers with Answer,
 * swaps or adds radios with ReplaceRadio and StartRadio, moves through the menus with Navigate,
 * and reads controls through Run. Conditions are polled with WaitFor; a second argument of 60 is
 * passed where a transfer and a radio restart come first. The fixture and the ConfigurationManager
 * singleton outlive each test, so any test that changes preferences or the current radio puts them
 * back in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using TorteMex.SUS.Communication;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Display;
using TorteMex.SUS.Radio;
using TorteMex.SUS.UserHelp;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Utility.Encryption;
using TorteMex.Tests.SUSPC;
using Xunit;

namespace TorteMex.Tests.SUS.Display
{
    /// <summary>
    /// The SUS screens' jobs in the desktop program's main window against the radio stand-in, each
    /// reached from the main menu as a user reaches it.
    /// </summary>
    [Collection("SUSPC main window")]
    public class RadioScreenTests
    {
        /// <summary>
        /// Message text comes from the Display assembly's own resources (found through ToolsMenu's
        /// assembly), so the assertions follow the program's wording instead of holding copies of
        /// it.
        /// </summary>
        private static readonly ResourceManager Texts = new ResourceManager("TorteMex.SUS.Display.Properties.Resources", typeof(ToolsMenu).Assembly);
        /// <summary>
        /// Shared across the collection, so the screen, the sign-in and the radio left by one test
        /// are what the next test starts from.
        /// </summary>
        private readonly MainWindow window;

        public RadioScreenTests(MainWindow window)
        {
            this.window = window;
        }

        /// <summary>
        /// Searches the whole control tree; Single throws when no control or several controls carry
        /// the name, so a renamed or duplicated control fails the test at once.
        /// </summary>
        private static T Find<T>(Control screen, string name) where T : Control
        {
            return (T)screen.Controls.Find(name, true).Single();
        }

        [Fact]
        public void SignInLocksTheRadioOutAfterThreeWrongPasswordsAndKeepsAGoodOneEncrypted()
        {
            // With no kept credential the sign-in relies on the queued answers; three wrong ones
            // must end in the lock-out message with no current radio.
            ConfigurationManager.GetInstance().ClearCredential("default");
            window.Answer("wrong", "wrong", "wrong");
            window.ReplaceRadio("07.05.00");
            Assert.True(window.WaitFor(() => window.Messages.Contains(Texts.GetString("LockOutMessage"))), window.Describe());
            Assert.Null(RadioManager.GetInstance().CurrentRadio);

            // The second round succeeds, and the kept password must differ from the plain text yet
            // decrypt back to it with CRijndaelEngine.
            window.Answer("", MainWindow.Password);
            window.ReplaceRadio("07.05.00");
            Assert.True(window.WaitFor(() => window.SignedIn));
            Credential kept = ConfigurationManager.GetInstance().GetCredential("default");
            Assert.NotEqual(MainWindow.Password, kept.Password);
            Assert.Equal(MainWindow.Password, new CRijndaelEngine().Decrypt(kept.Password));
        }

        [Fact]
        public void StatusShowsVersionsAndBatteryRefreshesAndF1AsksForItsHelpPageAndADoubleClickGoesHome()
        {
            // The labels are read only after Refresh is enabled, because before that the reports
            // have not been read into the panel.
            Control status = window.Navigate("Status");
            Button refresh = Find<Button>(status, "refreshButton");
            Assert.True(window.WaitFor(() => refresh.Enabled), window.Describe());
            Assert.Contains("v07.05.00", window.Run(() => Find<Label>(status, "titleLabel").Text));
            // This label object is kept so that, after Refresh, a different instance shows a new
            // panel was built.
            Label battery = window.Run(() => Find<Label>(status, "batteryIdLabel"));
            Assert.Equal("LI202020", window.Run(() => battery.Text));

            // Refresh reads the reports again into a new panel (the button answers once its panel is painted).
            Assert.True(window.WaitFor(() => { refresh.PerformClick(); return Find<Label>(status, "batteryIdLabel") != battery; }));
            // The rebuilt panel must show the same battery id as the first one.
            Assert.Equal("LI202020", window.Run(() => Find<Label>(status, "batteryIdLabel").Text));

            // F1 in a screen reaches the main window (its controls hand the request up to it).
            window.Run(() => typeof(Control).GetMethod("OnHelpRequested", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(status.FindForm(), new object[] { new HelpEventArgs(Cursor.Position) }));
            // OnHelpRequested is protected, so it is called through reflection on the screen's
            // form; HelpManager.HelpPage then records which page was asked for.
            Assert.Equal(HelpManager.HelpPages.status_menu, HelpManager.HelpPage);

            // With no names, Navigate leads back to the main menu. A parent holding a single
            // control shows the status screen was removed and not left behind the menu.
            window.Navigate();
            Assert.IsType<SusMainMenu>(window.Screen);
            Assert.Equal(1, window.Run(() => window.Screen.Parent.Controls.Count));
        }

        [Fact]
        public void BelowFirmware74FillIsOffTestRadioShowsTheFailedChecksAndUpdateSoftwareInstallsTheNewFirmware()
        {
            // 07.03.00 is below 7.4, so Radio Fill must be disabled while Test Radio stays
            // enabled.
            window.ReplaceRadio("07.03.00");
            Assert.True(window.WaitFor(() => window.SignedIn));
            MenuButton[] tools = window.Navigate("Tools").Controls.OfType<MenuButton>().ToArray();
            Assert.False(tools.Single(button => button.DisplayText == "Radio Fill").Enabled);
            Assert.True(tools.Single(button => button.DisplayText == "Test Radio").Enabled);

            // A radio with no plan and no keys fails those two checks of its self-test (its battery is full).
            TreeView results = Find<TreeView>(Assert.IsType<BitResultsScreen>(window.Navigate("Tools", "Test Radio")), "testResultsTree");
            // Nodes flattens every level of the tree. A node counts as failed when the BitResult
            // in its Tag is not successful.
            string[] failed = window.Run(() => Nodes(results.Nodes).Where(node => !((BitResult)node.Tag).IsSuccessful()).Select(node => node.Text).ToArray());
            Assert.Contains("fill 1", failed);
            Assert.Contains("keys 1", failed);
            Assert.DoesNotContain("battery 1", failed);

            // The firmware shipped beside the program (07.05.00) is chosen and sent; the radio comes back with it.
            Control update = Assert.IsType<UpdateFirmwareScreen>(window.Navigate("Tools", "Update Software"));
            Button send = Find<Button>(update, "updateButton");
            // The send button is pressed only once it is enabled. The transfer screen and the
            // radio's install log line confirm the firmware was sent.
            Assert.True(window.WaitFor(() => send.Enabled), window.Describe());
            window.Run(() => send.PerformClick());
            Assert.IsType<DataDownloadScreen>(window.Screen);
            Assert.Contains("firmware 07.05.00 installed", window.RadioLog("installed"));
            // After the transfer the radio restarts. The test waits up to 60 for it to sign in
            // with 07.05.00, after which Radio Fill is enabled because the version is now at or
            // above 7.4.
            window.EndTransfer();
            Assert.True(window.WaitFor(() => window.SignedIn && RadioManager.GetInstance().CurrentRadio.FirmwareVersion == "07.05.00", 60), window.Describe());
            tools = window.Navigate("Tools").Controls.OfType<MenuButton>().ToArray();
            Assert.True(tools.Single(button => button.DisplayText == "Radio Fill").Enabled);
        }

        [Fact]
        public void APtrRadioAt74OrLaterKeepsUpdateSoftwareWhenThePreferenceAllowsIt()
        {
            Assert.True(window.WaitFor(() => window.SignedIn), window.Describe());
            // The current radio's type and the flash preference are both changed for this check,
            // and both are restored in finally, because later tests use the same radio and
            // configuration.
            SPRRadio radio = RadioManager.GetInstance().CurrentRadio;
            RadioType type = radio.RadioType;
            radio.RadioType = RadioType.PTR;
            ConfigurationManager.GetInstance().SetPreferenceBool(UserPreferences.EnableFirmwareStoredOnFlash, true);
            try
            {
                Assert.True(window.Navigate("Tools").Controls.OfType<MenuButton>().Single(button => button.DisplayText == "Update Software").Enabled);
            }
            finally
            {
                ConfigurationManager.GetInstance().SetPreferenceBool(UserPreferences.EnableFirmwareStoredOnFlash, false);
                radio.RadioType = type;
            }
        }

        [Fact]
        public void FillOpensKeysUnderTheirPassPhraseSendsThePlanAndReadTakesItBackFromTheRadio()
        {
            // The shipped key file saved again under a pass phrase.
            string keysFile = Path.Combine(Path.GetTempPath(), "sus-kek-" + Guid.NewGuid().ToString("N") + ".skf");
            // The shipped key file is opened with an empty pass phrase and saved to a temporary
            // file under a new one, so opening it below needs that phrase.
            EditableKeyList keys = new EditableKeyList(Path.Combine(ApplicationHelper.SamplePlansPath, "keys.skf"), string.Empty);
            keys.PassPhrase = "kek phrase";
            keys.SaveKeysToDisk(keysFile);

            Control fill = Assert.IsType<RadioFillScreen>(window.Navigate("Tools", "Radio Fill"));
            Button openKeys = Find<Button>(fill, "openKeysFileButton");
            Assert.True(window.WaitFor(() => openKeys.Enabled), window.Describe());
            // Each click consumes one queued pair: the file path, then the pass phrase. The wrong
            // phrase must raise the resource's open-error message.
            window.Answer(keysFile, "wrong phrase");
            window.Run(() => openKeys.PerformClick());
            Assert.Contains(Texts.GetString("RadioFillScreenKeysOpenErrorMessage"), window.Messages);
            window.Answer(keysFile, "kek phrase");
            window.Run(() => openKeys.PerformClick());
            // The pass phrase that opened them is kept encrypted.
            Assert.Equal(keysFile, ConfigurationManager.GetInstance().GetPreferenceString(UserPreferences.FillKeysPath, string.Empty));
            Assert.Equal("kek phrase", new CRijndaelEngine().Decrypt(ConfigurationManager.GetInstance().GetPreferenceString(UserPreferences.KeyKEKPassword, string.Empty)));
            // The fill below still sends keys after the file is deleted, so the keys are already
            // held by the screen once they have been opened.
            File.Delete(keysFile);
            window.Answer(Path.Combine(ApplicationHelper.SamplePlansPath, "sample.fil"));
            window.Run(() => Find<Button>(fill, "openFillFileButton").PerformClick());

            window.Run(() => Find<Button>(fill, "fillRadioButton").PerformClick());
            Assert.IsType<DataDownloadScreen>(window.Screen);
            window.EndTransfer();
            // [1-9] requires a non-zero first digit in the count, so a fill that reports result 0
            // but sends nothing, such as "radio-fill: 0", does not match.
            Assert.Matches("result 0, radio-fill: [1-9]", window.RadioLog("radio-fill: "));
            Assert.Matches("result 0, keys: [1-9]", window.RadioLog("keys: "));
            // The fill restarts the radio, so sign-in is awaited before the fill screen is used
            // again.
            Assert.True(window.WaitFor(() => window.SignedIn, 60), window.Describe());

            // Read: the radio's plan comes back into the fill screen.
            Assert.Same(fill, window.Screen);
            window.Run(() => Find<Button>(fill, "readRadioButton").PerformClick());
            Assert.IsType<DataUploadScreen>(window.Screen);
            window.EndTransfer();
            // A plan read back from the radio shows the resource's RadioFillFileText in place of a
            // file name.
            Assert.True(window.WaitFor(() => Find<TextBox>(fill, "planFileTextbox").Text == Texts.GetString("RadioFillFileText")), window.Describe());
        }

        [Fact]
        public void UpdateSoundsSendsThePromptsShippedBesideTheProgram()
        {
            Control sounds = Assert.IsType<UpdateSoundsScreen>(window.Navigate("Tools", "Update Sounds"));
            Button update = Find<Button>(sounds, "updateButton");
            // The button answers once its panel is painted.
            Assert.True(window.WaitFor(() => { update.PerformClick(); return window.Screen is DataDownloadScreen; }), window.Describe());
            window.EndTransfer();
            // Both prompts are checked in the log read up to the second prompt's line.
            Assert.Contains("sound 1 stored", window.RadioLog("sound 2 stored"));
            Assert.Contains("sound 2 stored", window.RadioLog("sound 2 stored"));
        }

        [Fact]
        public void ASecondRadioBringsUpTheMultipleRadioScreenUntilItIsUnplugged()
        {
            // The menu is remembered so the test can check the program returns to this same screen
            // instance.
            Control menu = window.Navigate();
            string secondPort;
            // The second radio runs as its own process on its own port. StopRadio sits in finally
            // so the process ends even when an assertion fails.
            Process second = window.StartRadio("222222", "07.05.00", out secondPort);
            try
            {
                Assert.True(window.WaitFor(() => window.Screen is MultipleRadioErrorScreen), window.Describe());
                // Its OK does not take it away while both radios are there.
                window.Run(() => Find<Button>(window.Screen, "okButton").PerformClick());
                Assert.IsType<MultipleRadioErrorScreen>(window.Screen);
            }
            finally
            {
                MainWindow.StopRadio(second, secondPort);
            }
            // Once the second radio is gone the menu must come back, and the first radio must
            // still be signed in.
            Assert.True(window.WaitFor(() => window.Screen == menu), window.Describe());
            Assert.True(window.SignedIn);
        }

        [Fact]
        public void WithAutoUpdateOnAnOlderRadioOpensUpdateSoftwareByItselfAndTheShippedVersionDoesNot()
        {
            ConfigurationManager preferences = ConfigurationManager.GetInstance();
            window.Navigate();
            preferences.SetPreferenceBool(UserPreferences.AutoFirmwareUpdates, true);
            try
            {
                // 07.04.00 is older than the shipped 07.05.00, so with AutoFirmwareUpdates on, the
                // update screen must open without any navigation.
                window.ReplaceRadio("07.04.00");
                Assert.True(window.WaitFor(() => window.Screen is UpdateFirmwareScreen), window.Describe());
                // Up (a single click on the status bar) ends the screen, so the program may open it again.
                window.Run(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window.StatusBar, new object[] { EventArgs.Empty }));
                Assert.True(window.WaitFor(() => window.Screen is SusMainMenu), window.Describe());

                // A radio already at the shipped version must not open the screen. The
                // three-second sleep gives the program time to open it if it wrongly were going
                // to.
                window.ReplaceRadio("07.05.00");
                Assert.True(window.WaitFor(() => window.SignedIn), window.Describe());
                Thread.Sleep(3000);
                Assert.IsType<SusMainMenu>(window.Screen);
            }
            finally
            {
                preferences.SetPreferenceBool(UserPreferences.AutoFirmwareUpdates, false);
            }
        }

        [Fact]
        public void WithAutoFillOnAPluggedInRadioGetsThePlanAndKeysOnceByItself()
        {
            ConfigurationManager preferences = ConfigurationManager.GetInstance();
            UserPreferences[] switches = { UserPreferences.AutoFillOption, UserPreferences.FillPlanDownloadPreference, UserPreferences.FillKeyDownloadPreference };
            UserPreferences[] texts = { UserPreferences.FillFilePath, UserPreferences.KeyFilePath, UserPreferences.SetModifier };
            bool[] oldSwitches = switches.Select(preferences.GetPreferenceBool).ToArray();
            // The key file's pass phrase is kept encrypted; an empty one is also what the program takes when none is kept.
            string noPassPhrase = new CRijndaelEngine().Encrypt(string.Empty);
            // For SetModifier the default is the encrypted empty phrase, so restoring it later
            // writes what the program would take anyway.
            string[] oldTexts = texts.Select(preference => preferences.GetPreferenceString(preference, preference == UserPreferences.SetModifier ? noPassPhrase : string.Empty)).ToArray();
            window.Navigate();
            try
            {
                preferences.SetPreferenceString(UserPreferences.FillFilePath, Path.Combine(ApplicationHelper.SamplePlansPath, "sample.fil"));
                preferences.SetPreferenceString(UserPreferences.KeyFilePath, Path.Combine(ApplicationHelper.SamplePlansPath, "keys.skf"));
                preferences.SetPreferenceString(UserPreferences.SetModifier, noPassPhrase);
                // The switches are turned on only after the paths are set, so the radio plugged in
                // next finds a complete auto-fill setup.
                Array.ForEach(switches, preference => preferences.SetPreferenceBool(preference, true));
                window.ReplaceRadio("07.05.00");
                Assert.True(window.WaitFor(() => window.Screen is DataDownloadScreen), window.Describe());
                window.EndTransfer();
                Assert.Contains("RST: restarted", window.RadioLog("RST: restarted"));
                Assert.True(window.WaitFor(() => window.SignedIn, 60), window.Describe());
                // Back from its reset the radio is not filled again.
                Thread.Sleep(5000);
                string log = window.RadioLog("$");
                // Assert.Single over the whole log proves the plan (type 16) and the keys (type
                // 17) were each sent exactly once, even after the radio came back from its reset.
                Assert.Single(Regex.Matches(log, "type 16: result 0, radio-fill: [1-9]"));
                Assert.Single(Regex.Matches(log, "type 17: result 0, keys: [1-9]"));
                Assert.True(window.Navigate() is SusMainMenu, window.Describe());
            }
            finally
            {
                // One index serves both arrays because switches and texts each hold three
                // preferences.
                for (int i = 0; i < switches.Length; i++)
                {
                    preferences.SetPreferenceBool(switches[i], oldSwitches[i]);
                    preferences.SetPreferenceString(texts[i], oldTexts[i]);
                }
            }
        }

        [Fact]
        public void WithAutoFillOnARadioWithNothingToLoadLeavesAutoFillToTheNextRadio()
        {
            ConfigurationManager preferences = ConfigurationManager.GetInstance();
            // Only plan download is switched on here; key download keeps its current value.
            UserPreferences[] switches = { UserPreferences.AutoFillOption, UserPreferences.FillPlanDownloadPreference };
            bool[] oldSwitches = switches.Select(preferences.GetPreferenceBool).ToArray();
            string oldFillFile = preferences.GetPreferenceString(UserPreferences.FillFilePath, string.Empty);
            window.Navigate();
            try
            {
                // No plan chosen: the first radio gets nothing.
                preferences.SetPreferenceString(UserPreferences.FillFilePath, string.Empty);
                Array.ForEach(switches, preference => preferences.SetPreferenceBool(preference, true));
                window.ReplaceRadio("07.05.00");
                // With an empty plan path the first radio signs in without any transfer screen.
                Assert.True(window.WaitFor(() => window.SignedIn), window.Describe());

                preferences.SetPreferenceString(UserPreferences.FillFilePath, Path.Combine(ApplicationHelper.SamplePlansPath, "sample.fil"));
                // The next radio does get a download, which shows auto-fill was still armed after
                // the radio with nothing to load.
                window.ReplaceRadio("07.05.00");
                Assert.True(window.WaitFor(() => window.Screen is DataDownloadScreen), window.Describe());
                window.EndTransfer();
                Assert.True(window.WaitFor(() => window.SignedIn, 60), window.Describe());
            }
            finally
            {
                for (int i = 0; i < switches.Length; i++)
                {
                    preferences.SetPreferenceBool(switches[i], oldSwitches[i]);
                }
                // The plan path is restored separately because it is the only text preference this
                // test changes.
                preferences.SetPreferenceString(UserPreferences.FillFilePath, oldFillFile);
            }
        }

        private static TreeNode[] Nodes(TreeNodeCollection nodes)
        {
            // A depth-first, parent-first flattening: a root with children A and B gives root, A,
            // A's descendants, then B.
            return nodes.Cast<TreeNode>().SelectMany(node => new[] { node }.Concat(Nodes(node.Nodes))).ToArray();
        }
    }
}
