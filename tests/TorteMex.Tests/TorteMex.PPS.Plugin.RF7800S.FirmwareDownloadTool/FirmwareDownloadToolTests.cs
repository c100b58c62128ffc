/*
 * Tests the firmware download tool in three ways. A Loader subclass reaches the protected response
 * parser, so raw XML replies can be scored directly. The main test starts the SprRadio process on
 * two serial ports and copies its standard output into a locked list on a background thread. It
 * puts a firmware image in a temporary Program Files folder, runs the tool's dialog on its own STA
 * thread, and drives it through Invoke and BeginInvoke, polling grid cells with RF7800SHost.Find.
 * The last two tests ask FirmwareVersionManager for upgrade plans over temporary folders of named
 * image files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool;
using TorteMex.PPS.Plugin.RF7800S.Programming;
using TorteMex.PPS.Plugin.RF7800S.Radio;
using TorteMex.Tests.PPS.Core;
using Xunit;
using TaskType = TorteMex.PPS.Plugin.RF7800S.Radio.FirmwareDownloadTask.TaskType;

namespace TorteMex.Tests.PPS.Plugin.RF7800S.FirmwareDownloadTool
{
    /// <summary>
    /// The shared collection turns off parallel runs, because the dialog lists every radio port
    /// registered on the machine and a radio started by another test would otherwise show up in
    /// this grid.
    /// </summary>
    [Collection("RF-7800S programming")]
    public class FirmwareDownloadToolTests
    {
        /// <summary>
        /// Exists only to reach ProcessResponse. The base gets null, a fixed port name and an empty
        /// task list, because these tests never open a port or run a task.
        /// </summary>
        private sealed class Loader : RadioFirmwareLoader
        {
            public Loader() : base(null, "/dev/ttyS0", new List<TorteMex.PPS.Plugin.RF7800S.Radio.FirmwareDownloadTask>()) { }

            /// <summary>
            /// Encodes the reply as UTF-8 bytes, the form ProcessResponse takes, and returns the
            /// code it derives from them.
            /// </summary>
            public int Response(string xml)
            {
                return ProcessResponse(System.Text.Encoding.UTF8.GetBytes(xml));
            }
        }

        [Fact]
        public void ResponseWithoutAResultCodeIsAFailure()
        {
            Loader loader = new Loader();
            // A result element with code 0 yields 0, while a response with no result element
            // yields -1, so a missing code counts as a failure rather than a success.
            Assert.Equal(0, loader.Response("<response><result code=\"0\" string=\"Succeeded\"/></response>"));
            Assert.Equal(-1, loader.Response("<response><status/></response>"));
        }

        [Fact]
        public void ToolListsTheRadioRefusesAWrongPasswordShowsItsBatteryAndDownloadsTheFirmware()
        {
            // radios that earlier tests registered and stopped are gone: the dialog lists every registered port
            using (Microsoft.Win32.RegistryKey radios = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\usbcdcacm", true))
            {
                // The key is null when no radio has ever registered, and the empty array then
                // makes the loop do nothing.
                foreach (string name in radios == null ? new string[0] : radios.GetSubKeyNames())
                {
                    radios.DeleteSubKeyTree(name);
                }
            }
            // The arguments here are what later assertions expect to see: serial 191919 in column
            // 4, battery 80 as "80%" in column 3, and firmware 07.04.00 as "7.04" in column 6. The
            // grid row is found by the first port, /dev/ttyS56.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SprRadio.exe") +
                "\" --password secret --serial 191919 --battery 80 --firmware 07.04.00 --ports /dev/ttyS56,/dev/ttyS57");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            List<string> output = new List<string>();
            using (Process device = Process.Start(startInfo))
            {
                try
                {
                    // The first line is read synchronously before the reader thread starts, so the
                    // process has announced itself with its serial before the dialog enumerates
                    // ports.
                    Assert.StartsWith("SprRadio 191919", device.StandardOutput.ReadLine());
                    // The background flag keeps this reader from holding the test process open
                    // once the radio is killed. Every later reader of output takes the same lock,
                    // because this thread appends while the test thread counts.
                    new Thread(() => { for (string line; (line = device.StandardOutput.ReadLine()) != null; ) { lock (output) { output.Add(line); } } }) { IsBackground = true }.Start();
                    // the firmware folder the dialog looks in, with an image of version 7.05.01
                    string programFiles = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    string folder = Path.Combine(programFiles, "Jalvelin RF Communications", "SPR Utility Software", "firmware");
                    Directory.CreateDirectory(folder);
                    // The version in the name and at the start of the content is the one the
                    // radio's log must later report as installed. The 9000 padding characters only
                    // give the file some size.
                    File.WriteAllText(Path.Combine(folder, "spr-7_05_01_20261201.bin"), "SPR control software 07.05.01 " + new string('*', 9000));
                    // Both variables are process-wide and stay changed for the rest of the test
                    // run. ProgramFiles is pointed at the temporary root, which holds the firmware
                    // folder created above.
                    Environment.SetEnvironmentVariable("ProgramFiles(x86)", null);
                    Environment.SetEnvironmentVariable("ProgramFiles", programFiles);
                    TestHost host = new TestHost { UserApplicationDataFolderPath = Path.GetTempPath() };
                    var tool = new TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool.FirmwareDownloadTool { PlatformServices = host };
                    // The tool shows its dialog modally, so it runs on a separate STA thread and
                    // this thread stays free to find and drive it.
                    Thread ui = new Thread(tool.PerformAction);
                    ui.SetApartmentState(ApartmentState.STA);
                    ui.Start();
                    // Waits for a created handle, because Invoke and BeginInvoke on the dialog
                    // need one.
                    FirmwareDownloadToolDlg dialog = RF7800SHost.Find(() => Application.OpenForms.OfType<FirmwareDownloadToolDlg>().FirstOrDefault(form => form.IsHandleCreated), 30);
                    DataGridView grid = RF7800SHost.All(dialog).OfType<DataGridView>().Single();
                    // Finds a control by Name anywhere in the dialog's tree, using the recursive
                    // All walk.
                    Func<string, Control> named = name => RF7800SHost.All(dialog).Single(control => control.Name == name);
                    // the radio is listed; the sign-in without a password is refused
                    Func<int, string, string> waitForCell = (column, text) => RF7800SHost.Find(() => (string)dialog.Invoke((Func<string>)(() =>
                    {
                        // The grid is read on the dialog's thread through Invoke, and the row is
                        // picked by the port name in column 1.
                        DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (string)r.Cells[1].Value == "/dev/ttyS56");
                        // Returns null both while the row is missing and while the cell lacks the
                        // text, so Find keeps polling every 100 ms for up to 60 seconds.
                        return row != null && Convert.ToString(row.Cells[column].Value).Contains(text) ? Convert.ToString(row.Cells[column].Value) : null;
                    })), 60);
                    // Before any password is entered, the radio's status column reads "Not
                    // authenticated".
                    waitForCell(7, "Not authenticated");
                    Action<string> enterPassword = password =>
                    {
                        // BeginInvoke rather than Invoke, because the click opens a modal password
                        // dialog and Invoke would block this thread until that dialog closed.
                        dialog.BeginInvoke((MethodInvoker)(() => ((Button)named("buttonEnterPassword")).PerformClick()));
                        SPRPasswordDlg passwordDlg = RF7800SHost.Find(() => Application.OpenForms.OfType<SPRPasswordDlg>().FirstOrDefault(form => form.Visible), 30);
                        // The password and the click are applied on the password dialog's own
                        // thread, and its only button submits it.
                        passwordDlg.Invoke((MethodInvoker)delegate
                        {
                            passwordDlg.Password = password;
                            RF7800SHost.All(passwordDlg).OfType<Button>().Single().PerformClick();
                        });
                    };
                    enterPassword("wrong");
                    // Waits for two refusals in the radio's log: the dialog's sign-in without a
                    // password and this wrong one.
                    RF7800SHost.Find(() => { lock (output) { return output.Count(line => line.EndsWith("wrong user name or password")) >= 2 ? "refused" : null; } }, 30);
                    Thread.Sleep(2000);
                    waitForCell(7, "Not authenticated");
                    // While the radio is not authenticated, its serial column stays empty.
                    Assert.Equal("", (string)dialog.Invoke((Func<string>)(() => Convert.ToString(grid.Rows[0].Cells[4].Value))));
                    enterPassword("secret");
                    // After the right password, the serial and then the firmware version from the
                    // process arguments appear.
                    waitForCell(4, "191919");
                    waitForCell(6, "7.04");
                    // the sign-in without a password and the wrong one were refused before
                    lock (output)
                    {
                        // Exactly two refusals means the correct password caused no further
                        // refused sign-in.
                        Assert.Equal(2, output.Count(line => line.EndsWith("wrong user name or password")));
                    }
                    // the battery monitor signs in with the password and shows the radio's level
                    Func<int> signIns = () => { lock (output) { return output.Count(line => line.EndsWith("result 0, signed in")); } };
                    // Takes the count of successful sign-ins before monitoring starts. The count
                    // must rise once the battery level appears, which shows that the monitor signs
                    // in on its own.
                    int signedIn = signIns();
                    dialog.Invoke((MethodInvoker)(() => ((CheckBox)named("checkBoxMonitorBatteryLevel")).Checked = true));
                    RF7800SHost.Find(() => (string)dialog.Invoke((Func<string>)(() => Convert.ToString(grid.Rows[0].Cells[3].Value) == "80%" ? "monitored" : null)), 30);
                    Assert.True(signIns() > signedIn);
                    // the firmware of the folder is downloaded; the radio restarts with it
                    dialog.Invoke((MethodInvoker)(() => ((ListBox)named("listBoxVersions")).SelectedIndex = 0));
                    // BeginInvoke again, because Download opens a modal confirmation box.
                    dialog.BeginInvoke((MethodInvoker)(() => ((Button)named("buttonDownload")).PerformClick()));
                    // The confirmation box is found by a type name containing "MessageBox". The
                    // Yes button is matched after stripping the "&" mnemonic marker from its text.
                    Form question = RF7800SHost.Find(() => Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name.Contains("MessageBox") && form.Visible), 30);
                    question.Invoke((MethodInvoker)(() => RF7800SHost.All(question).OfType<Button>().Single(button => button.Text.Replace("&", "") == "Yes").PerformClick()));
                    // The firmware column shows the new version once the radio restarts with the
                    // downloaded image.
                    waitForCell(6, "7.05.01");
                    lock (output)
                    {
                        Assert.Contains(output, line => line.EndsWith("type 23: result 0, firmware 07.05.01 installed"));
                    }
                    // Closing the dialog ends PerformAction, and the join checks that its thread
                    // exits within 20 seconds.
                    dialog.Invoke((MethodInvoker)dialog.Close);
                    Assert.True(ui.Join(20000));
                }
                finally
                {
                    // Kill runs even when an assertion fails, so the radio process never outlives
                    // the test.
                    device.Kill();
                }
            }
        }

        [Fact]
        public void AVersion4_41RadioGetsNoUpgradePathWithoutAnUncompressedIplFileOfTheNewVersion()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                // Only one image is older, 4.42. Both images of 7.05.01 carry a "-C" suffix in
                // their names, and the test expects that to leave a 4.41 radio with no upgrade
                // path.
                File.WriteAllText(Path.Combine(folder, "spr-4_42_20100101.bin"), "04.42.00");
                File.WriteAllText(Path.Combine(folder, "spr-7_05_01_20261201-C.bin"), "07.05.01");
                File.WriteAllText(Path.Combine(folder, "spr-7_05_01_20261201-4-C.bin"), "07.05.01");
                FirmwareVersionManager versions = new FirmwareVersionManager(folder);

                // asked again, as the dialog does for the status pane and the Download button
                Assert.Null(versions.GetUpgradeTasks(FirmwareVersion.Version4_41, new FirmwareVersion(7, 5, 1)));
                // A second identical call must also give null, so the first call leaves no state
                // in the manager that changes the answer.
                Assert.Null(versions.GetUpgradeTasks(FirmwareVersion.Version4_41, new FirmwareVersion(7, 5, 1)));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AnUpgradeOfARadioOtherThan4_41OpensSignsInSendsTheFileAndResets()
        {
            // CreateDirectory returns the DirectoryInfo, whose FullName is kept for building and
            // deleting the folder.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            List<FirmwareDownloadTask> tasks;
            try
            {
                File.WriteAllText(Path.Combine(folder, "spr-7_05_01_20261201.bin"), "07.05.01");
                // The plan is only inspected, never run, so the folder can be deleted before the
                // assertion.
                tasks = new FirmwareVersionManager(folder).GetUpgradeTasks(string.Empty, "secret", new FirmwareVersion(7, 4, 0), new FirmwareVersion(7, 5, 1));
            }
            finally
            {
                Directory.Delete(folder, true);
            }

            // From 7.4.0, the plan is four steps in this order: open the port, sign in, transfer
            // the file, then reset.
            Assert.Equal(new[] { TaskType.OpenSerialPort, TaskType.Authenticate, TaskType.TransferFirmware, TaskType.Reset }, tasks.Select(task => task.Type).ToArray());
        }
    }
}
