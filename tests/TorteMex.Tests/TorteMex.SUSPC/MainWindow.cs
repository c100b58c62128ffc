using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Display;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Utility.Encryption;
using TorteMex.SUSPC;
using Xunit;

namespace TorteMex.Tests.SUSPC
{
    [CollectionDefinition("SUSPC main window", DisableParallelization = true)]
    public class MainWindowCollection : ICollectionFixture<MainWindow>
    {
    }

    /// <summary>
    /// One session of the desktop program for the screen tests: its main window on a thread of its own
    /// (with its message loop, as Program runs it) against a radio stand-in on /dev/ttyS20-29, signed in
    /// with the kept password "secret". The singletons that hold the radio manager are made anew for it
    /// (earlier tests end theirs) and its radio manager is ended with it. Every modal window that opens is
    /// answered: a password or file dialog with the next of Answer's answers (Cancel when none is left), a
    /// message box with OK (its text kept in Messages).
    /// </summary>
    public sealed class MainWindow : IDisposable
    {
        public const string Password = "secret";
        private readonly List<string> radioLog = new List<string>();
        private readonly Queue<string> answers = new Queue<string>();
        private readonly List<string> messages = new List<string>();
        private readonly Thread ui;
        private MainForm form;
        private Process radio;
        private string hostPort;

        public MainWindow()
        {
            // The radios earlier tests registered are stopped: their ports may belong to another run's stand-ins now.
            Unregister(port => true);
            Credential credential = new Credential();
            credential.Password = new CRijndaelEngine().Encrypt(Password);
            ConfigurationManager.GetInstance().SaveCredential("default", credential);
            radio = StartRadio("202020", "07.05.00", out hostPort);

            ManualResetEvent shown = new ManualResetEvent(false);
            ui = new Thread(() =>
            {
                Type[] singletons = { typeof(AuthenticationManager), typeof(FillUpdater), typeof(FirmwareDisplay) };
                // The first instances (made on first use) listen to the radio manager that is ended here, not to the new one.
                Array.ForEach(singletons, singleton => RuntimeHelpers.RunClassConstructor(singleton.TypeHandle));
                MainFormTests.EndRadioManager();
                foreach (Type singleton in singletons)
                {
                    singleton.GetFields(BindingFlags.NonPublic | BindingFlags.Static).Single(field => field.FieldType == singleton)
                        .SetValue(null, Activator.CreateInstance(singleton, true));
                }
                form = new MainForm();
                form.Shown += delegate { shown.Set(); };
                System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer();
                answerer.Interval = 200;
                answerer.Tick += delegate { AnswerDialogs(); };
                answerer.Start();
                Application.Run(form);
                answerer.Dispose();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            if (!shown.WaitOne(60000) || !WaitFor(() => SignedIn))
            {
                StopRadio(radio, hostPort);
                Assert.Fail("the main window did not sign the radio in: " + RadioLog("$"));
            }
        }

        public bool SignedIn
        {
            get
            {
                SPRRadio current = RadioManager.GetInstance().CurrentRadio;
                return current != null && current.Authenticated && RadioManager.GetInstance().RadiosValid;
            }
        }

        /// <summary>The screen in front (the content window's first control).</summary>
        public Control Screen
        {
            get { return Run(() => form.Controls["panelContentWindow"].Controls[0]); }
        }

        public SusStatusBar StatusBar
        {
            get { return Run(() => (SusStatusBar)form.Controls["panelStatusBar"].Controls[0]); }
        }

        public string[] Messages
        {
            get { lock (messages) { return messages.ToArray(); } }
        }

        /// <summary>What a failed test saw: the screen, the radio, the windows, the messages and the radio's log.</summary>
        public string Describe()
        {
            return "screen " + Screen.GetType().Name + ", signed in " + SignedIn + ", radio " + (RadioManager.GetInstance().CurrentRadio == null ? "none" : RadioManager.GetInstance().CurrentRadio.FirmwareVersion) + ", forms "
                + string.Join(",", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + (f.Visible ? "+" : "-") + (f.Modal ? "m" : "")))
                + ", messages " + string.Join("|", Messages) + "\nradio:\n" + RadioLog("$");
        }

        public T Run<T>(Func<T> function)
        {
            return (T)form.Invoke(function);
        }

        public void Run(Action action)
        {
            form.Invoke(action);
        }

        public void Answer(params string[] next)
        {
            lock (answers)
            {
                answers.Clear();
                Array.ForEach(next, answers.Enqueue);
            }
        }

        public bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                if (Run(condition))
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>
        /// Home with a double click on the status bar, then the menu buttons named, each as a user taps it.
        /// </summary>
        public Control Navigate(params string[] buttons)
        {
            Run(() =>
            {
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(StatusBar, new object[] { EventArgs.Empty });
                foreach (string button in buttons)
                {
                    Screen.Controls.OfType<MenuButton>().Single(menuButton => menuButton.DisplayText == button).PerformNavigation();
                }
            });
            return Screen;
        }

        /// <summary>
        /// Waits for the transfer screen in front to end (its OK button shows), notes its status and error
        /// text, and leaves it with OK.
        /// </summary>
        public string EndTransfer()
        {
            Control transfer = Screen;
            Button ok = (Button)transfer.Controls.Find("transferStepOKButton", true).Single();
            Assert.True(WaitFor(() => ok.Visible, 60), Describe());
            return Run(() =>
            {
                string result = transfer.Controls.Find("statusLabel", true).Single().Text + " " + transfer.Controls.Find("errorDescriptionTextBox", true).Single().Text;
                ok.PerformClick();
                return result;
            });
        }

        /// <summary>The stand-in's log once a line matches the pattern, or after 30 s.</summary>
        public string RadioLog(string pattern)
        {
            return RadioLog(radioLog, pattern, 30);
        }

        /// <summary>The log of the stand-in's lines once it matches the pattern, or after the seconds given.</summary>
        public static string RadioLog(List<string> radioLog, string pattern, int seconds)
        {
            for (int i = 0; ; i++)
            {
                lock (radioLog)
                {
                    string log = string.Join("\n", radioLog);
                    if (Regex.IsMatch(log, pattern) || i == seconds * 10)
                    {
                        return log;
                    }
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Unplugs the radio and plugs in a new one (no plan, the firmware given) once the program has
        /// seen it go.
        /// </summary>
        public void ReplaceRadio(string firmware)
        {
            StopRadio(radio, hostPort);
            Assert.True(WaitFor(() => RadioManager.GetInstance().CurrentRadio == null), Describe());
            // The program looks at the ports every 2 s: it sees them gone before they come again.
            Thread.Sleep(2500);
            lock (radioLog)
            {
                radioLog.Clear();
            }
            radio = StartRadio("202020", firmware, out hostPort);
        }

        /// <summary>
        /// Starts a radio stand-in on the first free pair of ports of /dev/ttyS20-29 (a run of these tests
        /// elsewhere on the machine may hold some); its host control port comes back.
        /// </summary>
        public Process StartRadio(string serial, string firmware, out string hostPort)
        {
            for (int port = 20; port < 30; port += 2)
            {
                hostPort = "/dev/ttyS" + port;
                if (File.Exists(hostPort) || File.Exists(AsyncPort(hostPort)))
                {
                    continue;
                }
                ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SprRadio.exe") +
                    "\" --password " + Password + " --serial " + serial + " --firmware " + firmware + " --ports " + hostPort + "," + AsyncPort(hostPort));
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                Process device = Process.Start(startInfo);
                device.OutputDataReceived += (sender, e) => { lock (radioLog) { radioLog.Add(e.Data); } };
                device.BeginOutputReadLine();
                string started = "SprRadio " + serial + ": host control " + hostPort;
                for (int i = 0; i < 300 && !device.HasExited && !RadioLog("$").Contains(started); i++)
                {
                    Thread.Sleep(100);
                }
                if (RadioLog("$").Contains(started))
                {
                    return device;
                }
                if (!device.HasExited)
                {
                    device.Kill();
                }
                device.Dispose();
            }
            throw new InvalidOperationException("no radio stand-in could start on /dev/ttyS20-29");
        }

        private static string AsyncPort(string hostPort)
        {
            return "/dev/ttyS" + (int.Parse(hostPort.Substring("/dev/ttyS".Length)) + 1);
        }

        /// <summary>
        /// Its ports go with it (socat ends with the stand-in); its registry entries are taken away too, so
        /// the program never takes a stand-in that comes on those ports later (another run's) for it.
        /// </summary>
        public static void StopRadio(Process device, string hostPort)
        {
            device.Kill();
            device.WaitForExit();
            for (int i = 0; i < 100 && (File.Exists(hostPort) || File.Exists(AsyncPort(hostPort))); i++)
            {
                Thread.Sleep(100);
            }
            device.Dispose();
            Unregister(port => port == hostPort || port == AsyncPort(hostPort));
        }

        private static void Unregister(Predicate<string> ports)
        {
            foreach (string mi in new[] { "2", "6" })
            {
                using (RegistryKey interfaces = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\usbcdcacm\Vid_19a5&Pid_0012&MI_0" + mi, true))
                {
                    foreach (string radio in interfaces == null ? new string[0] : interfaces.GetSubKeyNames())
                    {
                        string port;
                        using (RegistryKey parameters = interfaces.OpenSubKey(radio + @"\Device Parameters"))
                        {
                            port = parameters == null ? null : parameters.GetValue("PortName") as string;
                        }
                        if (ports(port))
                        {
                            interfaces.DeleteSubKeyTree(radio);
                        }
                    }
                }
            }
        }

        private void AnswerDialogs()
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().Where(open => open.Visible && open.Modal).ToList())
            {
                // A message box of the program's other threads too (a radio unplugged during a request); it
                // is closed on its own thread.
                FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    lock (messages)
                    {
                        messages.Add((string)text.GetValue(open));
                    }
                    open.BeginInvoke((MethodInvoker)(() => open.DialogResult = DialogResult.OK));
                    continue;
                }
                if (open.InvokeRequired)
                {
                    continue;
                }
                string answer;
                lock (answers)
                {
                    answer = answers.Count > 0 ? answers.Dequeue() : null;
                }
                Control[] controls = FindAll(open);
                // A password dialog's box, or the file name of a file dialog.
                Control box = open is PasswordEntryScreen ? controls.OfType<TextBox>().FirstOrDefault()
                    : controls.OfType<ComboBox>().FirstOrDefault(combo => combo.GetType() == typeof(ComboBox) && combo.DropDownStyle == ComboBoxStyle.DropDown);
                string[] accept = answer == null ? new[] { "Cancel" } : new[] { "OK", "&Open", "Open" };
                Button button = controls.OfType<Button>().FirstOrDefault(candidate => accept.Contains(candidate.Text));
                if (box != null && button != null)
                {
                    box.Text = answer ?? string.Empty;
                    button.PerformClick();
                }
            }
        }

        private static Control[] FindAll(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(FindAll(child))).ToArray();
        }

        public void Dispose()
        {
            try
            {
                Run(() =>
                {
                    form.Dispose();
                    MainFormTests.EndRadioManager();
                    Application.ExitThread();
                });
                ui.Join(10000);
            }
            finally
            {
                StopRadio(radio, hostPort);
            }
        }
    }
}
