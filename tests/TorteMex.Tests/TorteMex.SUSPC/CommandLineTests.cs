using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using TorteMex.SUS.CommandLine;
using Xunit;

namespace TorteMex.Tests.SUSPC
{
    /// <summary>
    /// TorteMex.SUSPC.exe with arguments runs CommandLineProcessor and exits with its ExitCode. The program
    /// and the radio stand-in share a registry and a user data folder of their own (a fresh SUS.config, so the
    /// upgrade path check is on), so radio stand-ins of other runs on this machine are never found.
    /// </summary>
    public class CommandLineTests : IDisposable
    {
        private const string HostPort = "/dev/ttyS74", AsyncPort = "/dev/ttyS75";
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder and
        /// registry.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "suspc-cli-" + Guid.NewGuid().ToString("N"));
        private readonly string sampleFirmware = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "firmware", "SPR_APP_07.05.00_20160101-T2.bin");
        private readonly List<string> radioLog = new List<string>();
        private Process radio;

        public CommandLineTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "registry"));
        }

        private ProcessStartInfo StartInfo(string program, string arguments)
        {
            // The program path is quoted so that a folder with spaces stays one argument.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program) + "\" " + arguments);
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            // Both processes get the same isolated registry and config folder.
            startInfo.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(folder, "registry");
            startInfo.EnvironmentVariables["XDG_CONFIG_HOME"] = folder;
            return startInfo;
        }

        private void StartRadio(string firmware)
        {
            ProcessStartInfo startInfo = StartInfo("SprRadio.exe", "--password secret --serial 740074 --firmware " + firmware + " --ports " + HostPort + "," + AsyncPort);
            startInfo.RedirectStandardError = true;
            radio = Process.Start(startInfo);
            // The handler is attached before BeginOutputReadLine so that no early line is missed.
            radio.OutputDataReceived += (sender, e) => { lock (radioLog) { radioLog.Add(e.Data); } };
            radio.BeginOutputReadLine();
            if (!RadioLog("^SprRadio").StartsWith("SprRadio 740074"))
            {
                Assert.Fail("the radio stand-in did not start: " + radio.StandardError.ReadToEnd());
            }
        }

        private ExitCode RunProgram(string arguments)
        {
            using (Process program = Process.Start(StartInfo("TorteMex.SUSPC.exe", arguments)))
            {
                // Standard output is drained first so the program cannot block on a full pipe
                // before WaitForExit.
                program.StandardOutput.ReadToEnd();
                // The program must end within 60 s.
                Assert.True(program.WaitForExit(60000));
                // The process exit code is a byte: ForcedFail (-1) comes back as 255.
                return (ExitCode)(sbyte)program.ExitCode;
            }
        }

        /// <summary>The radio's log once it matches the pattern, or after 5 s (its lines can come after the program's exit).</summary>
        private string RadioLog(string pattern)
        {
            // Waits at most 5 s; the shared helper checks every 100 ms.
            return MainWindow.RadioLog(radioLog, pattern, 5);
        }

        public void Dispose()
        {
            if (radio != null)
            {
                radio.Kill();
                radio.WaitForExit();
                // socat takes the radio's ports away once the stand-in is gone; the next test makes them again.
                for (int i = 0; i < 100 && (File.Exists(HostPort) || File.Exists(AsyncPort)); i++)
                {
                    // 100 waits of 100 ms give the ports at most 10 s to go.
                    Thread.Sleep(100);
                }
                radio.Dispose();
            }
            // The recursive delete removes the registry folder and any files a test wrote.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ForcedFailStopsBeforeTheRadio()
        {
            Assert.Equal(ExitCode.ForcedFail, RunProgram("-ff -p \"" + sampleFirmware + "\""));
        }

        [Fact]
        public void AFirmwareFileThatIsNotThereIsInvalid()
        {
            // The name is well formed, but no file exists in the test's folder.
            Assert.Equal(ExitCode.InvalidFirmwareFileSpecified, RunProgram("-p \"" + Path.Combine(folder, "SPR_APP_07.05.00_20160101-T2.bin") + "\""));
        }

        [Fact]
        public void FirmwareOptionWithoutAFile()
        {
            Assert.Equal(ExitCode.NoFirmwareFileSpecified, RunProgram("-c :secret -p"));
        }

        [Fact]
        public void ASyntaxErrorIsAFailure()
        {
            // A -c value without the leading colon ends with UnableToAuthenticate, and the unknown
            // -x option ends with ForcedFail.
            Assert.Equal(ExitCode.UnableToAuthenticate, RunProgram("-c secret"));
            Assert.Equal(ExitCode.ForcedFail, RunProgram("-x"));
        }

        [Fact]
        public void HelpStillLooksForTheRadio()
        {
            Assert.Equal(ExitCode.NoRadioConnected, RunProgram("-? -c :secret"));
        }

        [Fact]
        public void WrongPasswordIsNotSignedIn()
        {
            StartRadio("07.04.00");
            Assert.Equal(ExitCode.UnableToAuthenticate, RunProgram("-c :wrong -p \"" + sampleFirmware + "\""));
            // The 5 s wait for "installed" runs out, and the log must not contain the word.
            Assert.DoesNotContain("installed", RadioLog("installed"));
        }

        [Fact]
        public void FirmwareIsProgrammedAndTheRadioSignedInAgainAfterItsReset()
        {
            StartRadio("07.04.00");
            Assert.Equal(ExitCode.Success, RunProgram("-p \"" + sampleFirmware + "\" -c :secret -r"));
            // The pattern needs the installation, then the reset, then a new sign-in, in that
            // order; [\s\S]* lets each gap span lines.
            Assert.Matches(@"firmware 07\.05\.00 installed[\s\S]*RST:[\s\S]*signed in", RadioLog(@"RST:[\s\S]*signed in"));
        }

        [Fact]
        public void FirmwareTheRadioHoldsIsNotSentAgain()
        {
            StartRadio("07.05.00");
            // The radio already runs 07.05.00, the same version as the image.
            Assert.Equal(ExitCode.RadioAlreadyUpToDate, RunProgram("-p \"" + sampleFirmware + "\" -c :secret"));
        }

        [Fact]
        public void UpgradePathRefusesAKey2ImageOnARadioOf50()
        {
            StartRadio("05.00.00");
            // The upgrade path check refuses this key-2 image for a 05.00.00 radio, so nothing is
            // installed.
            Assert.Equal(ExitCode.UnableToUpgradeToSelected, RunProgram("-p \"" + sampleFirmware + "\" -c :secret"));
            Assert.DoesNotContain("installed", RadioLog("installed"));
        }

        [Fact]
        public void AnImageTheRadioRefusesIsAnErrorDuringRadioComms()
        {
            string image = Path.Combine(folder, "SPR_APP_07.05.00_20160101-T2.bin");
            File.WriteAllText(image, "corrupt");
            StartRadio("07.04.00");
            Assert.Equal(ExitCode.ErrorDuringRadioComms, RunProgram("-p \"" + image + "\" -c :secret"));
            Assert.Contains("firmware image names no version", RadioLog("firmware image"));
        }
    }
}
