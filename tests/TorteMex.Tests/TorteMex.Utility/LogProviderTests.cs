/*
 * Writes two lines through LogProvider to a randomly named file in the temp folder and closes it.
 * It then checks that the file holds those lines and not one appended after CloseTheLog, and that
 * the file spec is the folder combined with the name.
 */
using System.IO;
using TorteMex.Utility.Log;
using Xunit;

namespace TorteMex.Tests.Utility
{
    public class LogProviderTests
    {
        [Fact]
        public void WritesLinesToItsFileUntilClosed()
        {
            string folder = Path.GetTempPath();
            string name = Path.GetRandomFileName();
            LogProvider log = new LogProvider(folder, name, false);

            log.AppendLineToLog("FillScript.Dispose()");
            log.AppendTSLineToLog("stamped");
            log.CloseTheLog();
            log.AppendLineToLog("after close");

            string text = File.ReadAllText(Path.Combine(folder, name));
            Assert.Equal(Path.Combine(folder, name), log.GetLogFileSpec());
            // Only the plain line is checked as the start of the file; the stamped line is checked
            // with Contains, since the test does not pin down its exact position.
            Assert.StartsWith("FillScript.Dispose()", text);
            Assert.Contains("stamped", text);
            Assert.DoesNotContain("after close", text);
            // Removes the temporary file so repeated runs leave nothing behind.
            File.Delete(log.GetLogFileSpec());
        }
    }
}
