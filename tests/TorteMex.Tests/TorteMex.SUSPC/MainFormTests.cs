using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Display;
using TorteMex.SUS.Radio;
using TorteMex.SUSPC;
using Xunit;

namespace TorteMex.Tests.SUSPC
{
    // MainForm starts the RadioManager singleton, so it runs apart from the other radio tests.
    [Collection("SUS singletons")]
    public class MainFormTests
    {
        [Fact]
        public void StartsToTheMainMenuWhoseToolsTheStatusBarLeavesWithAClick()
        {
            using (MainForm form = new MainForm())
            using (System.Windows.Forms.Timer dialogCloser = new System.Windows.Forms.Timer())
            {
                // A radio left running on the machine would make the program ask for its password
                // (a modal dialog on Shown); any such window is cancelled so the test goes on.
                dialogCloser.Interval = 500;
                dialogCloser.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(open => open != form && open.Modal).ToList())
                    {
                        open.DialogResult = DialogResult.Cancel;
                    }
                };
                dialogCloser.Start();
                form.Show();
                Application.DoEvents();

                Control content = form.Controls["panelContentWindow"];
                SusMainMenu mainMenu = Assert.IsType<SusMainMenu>(content.Controls[0]);
                SusStatusBar statusBar = Assert.IsType<SusStatusBar>(form.Controls["panelStatusBar"].Controls[0]);

                // The first button after the module buttons opens the tools menu.
                mainMenu.Controls.OfType<MenuButton>().First(button => !(button is ModuleButton)).PerformNavigation();
                Assert.IsType<ToolsMenu>(content.Controls[0]);

                // A single click on the status bar goes up one level once the double-click time has passed.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(statusBar, new object[] { EventArgs.Empty });
                for (int i = 0; i < 40 && !(content.Controls[0] is SusMainMenu); i++)
                {
                    Thread.Sleep(50);
                    Application.DoEvents();
                }
                Assert.Same(mainMenu, content.Controls[0]);
                Assert.Equal(1, content.Controls.Count);
            }
            EndRadioManager();
        }

        /// <summary>
        /// The program's RadioManager lives as long as its process: a test that started it through a
        /// main window shuts it down and drops the instance, so no handler of that window answers the
        /// radios of later tests. Its disposed main menu no longer hears the preferences either (the
        /// configuration singleton outlives it too).
        /// </summary>
        internal static void EndRadioManager()
        {
            RadioManager.GetInstance().Shutdown();
            typeof(RadioManager).GetField("theManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ConfigurationManager preferences = ConfigurationManager.GetInstance();
            Delegate handlers = (Delegate)typeof(ConfigurationManager).GetField("PreferencesModified", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(preferences);
            foreach (Delegate handler in handlers == null ? new Delegate[0] : handlers.GetInvocationList())
            {
                Control screen = handler.Target as Control;
                if (screen != null && screen.IsDisposed)
                {
                    preferences.PreferencesModified -= (EventHandler<PreferencesModifiedEventArgs>)handler;
                }
            }
        }
    }
}
