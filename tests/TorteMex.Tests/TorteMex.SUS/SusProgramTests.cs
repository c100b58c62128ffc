/*
 * Drives the PDA build of the program in two ways. Its MainForm is shown in-process and must go to
 * the tools menu and back. Its executable runs under mono against a SprRadio process, where it
 * must program firmware and refuse a wrong password. The extern alias SusPda names that assembly's
 * MainForm and ExitCode. The main-window test shares singletons, hence the "SUS singletons"
 * collection.
 */
extern alias SusPda;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TorteMex.SUS.Display;
using Xunit;
using ExitCode = SusPda::TorteMex.SUS.CommandLine.ExitCode;
using MainForm = SusPda::TorteMex.SUS.MainForm;

namespace TorteMex.Tests.SUS.Pda
{
    [Collection("SUS singletons")]
    public class SusProgramTests
    {
        [Fact]
        public void MainWindowFillsTheScreenWithTheMainMenuAndGoesBackFromATool()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                Application.DoEvents();

                // Contents take 85 % of the working area (no input panel shown), the status bar the rest.
                Control content = form.Controls["panelContentWindow"];
                // The cast truncates, so a working area 1000 pixels high gives 850.
                Assert.Equal((int)(Screen.PrimaryScreen.WorkingArea.Height * 0.85), content.Height);
                SusMainMenu mainMenu = Assert.IsType<SusMainMenu>(content.Controls[0]);
                SusStatusBar statusBar = Assert.IsType<SusStatusBar>(form.Controls["panelStatusBar"].Controls[0]);

                // The first menu button that is not a module button leads to the tools menu.
                mainMenu.Controls.OfType<MenuButton>().First(button => !(button is ModuleButton)).PerformNavigation();
                Assert.IsType<ToolsMenu>(content.Controls[0]);

                // A click on the status bar asks for one level up, which this form calls Back.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(statusBar, new object[] { EventArgs.Empty });
                // Going back is not immediate: the loop pumps messages every 50 ms for up to 2 s
                // until the main menu returns.
                for (int i = 0; i < 40 && !(content.Controls[0] is SusMainMenu); i++)
                {
                    Thread.Sleep(50);
                    Application.DoEvents();
                }
                Assert.Same(mainMenu, content.Controls[0]);
            }
            // Shuts down and drops the RadioManager this form started, so later tests get a fresh
            // one.
            TorteMex.Tests.SUSPC.MainFormTests.EndRadioManager();
        }

        private static int RunProgram(params string[] args)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TorteMex.SUS.exe") + "\" " + string.Join(" ", args));
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            using (Process program = Process.Start(startInfo))
            {
                // Draining stdout keeps the child from blocking on a full pipe; the output itself
                // is not used.
                program.StandardOutput.ReadToEndAsync();
                bool exited = program.WaitForExit(60000);
                if (!exited)
                {
                    // A program that runs past 60 s is killed before the assert fails, so it does
                    // not outlive the test.
                    program.Kill();
                }
                Assert.True(exited);
                return program.ExitCode;
            }
        }

        [Fact]
        public void CommandLineProgramsTheRadiosFirmwareAndRefusesAWrongPassword()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sus-firmware-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string firmwareFile = Path.Combine(folder, "SPR_APP_7.5.0_20160101-T2.bin");
            // The image names version 07.05.00 while SprRadio starts on 07.04.00, so a successful
            // install shows as a change in its log.
            File.WriteAllText(firmwareFile, "SPR image 07.05.00");
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SprRadio.exe") +
                "\" --password secret --serial 282828 --firmware 07.04.00 --ports /dev/ttyS88,/dev/ttyS89");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            List<string> radioLog = new List<string>();
            using (Process device = Process.Start(startInfo))
            {
                try
                {
                    Assert.StartsWith("SprRadio 282828", device.StandardOutput.ReadLine());
                    // A background thread keeps reading SprRadio's output into radioLog under the
                    // lock. Because it is a background thread, it cannot keep the test process
                    // alive.
                    new Thread(() => { string line; while ((line = device.StandardOutput.ReadLine()) != null) { lock (radioLog) { radioLog.Add(line); } } }) { IsBackground = true }.Start();

                    Assert.Equal((int)ExitCode.Success, RunProgram("-p", "\"" + firmwareFile + "\"", "-c", ":secret"));
                    // The install line can reach the log after the program has exited, and half a
                    // second gives it time to arrive.
                    Thread.Sleep(500);
                    lock (radioLog)
                    {
                        Assert.Contains(radioLog, line => line.EndsWith("firmware 07.05.00 installed"));
                    }

                    Assert.Equal((int)ExitCode.UnableToAuthenticate, RunProgram("-c", ":wrong"));
                }
                finally
                {
                    device.Kill();
                    device.WaitForExit();
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
