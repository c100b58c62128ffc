/*
 * Starts a SprRadio process and lets RadioDetector list the port sets of the radios it finds. An
 * SPRRadio is then connected to that radio's pair of ports. A wrong password must leave it signed
 * out, while the right one on the same connection signs it in. Finally a battery status is
 * requested and parsed from the reply.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TorteMex.SUS.Interfaces.Status;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;
using Xunit;

namespace TorteMex.Tests.SUS.Radio
{
    public class RadioSignInTests
    {
        [Fact]
        public void DetectedRadioRefusesAWrongPasswordSignsInAndReportsItsBattery()
        {
            // The radio stand-in (stubs/SprRadio) makes its serial ports and registry entries, then prints a line.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono",
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SprRadio.exe") + "\" --password secret --serial 424242 --ports /dev/ttyS96,/dev/ttyS97");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            using (Process device = Process.Start(startInfo))
            {
                try
                {
                    Assert.StartsWith("SprRadio 424242", device.StandardOutput.ReadLine());

                    List<List<string>> radios = new List<List<string>>();
                    RadioDetector detector = new RadioDetector(RadioDetector.SUS_CLIENT);
                    // The handler collects every radio's port list. The lines below read that list
                    // right after DetectSPRs returns.
                    detector.PortStateUpdate += (sender, e) => radios.AddRange(e.PortNames);
                    detector.DetectSPRs(DeviceState.Unknown);
                    // Single fails when no radio, or more than one, lists /dev/ttyS96 at index 4;
                    // another SprRadio left running on those ports would do that.
                    List<string> ports = radios.Single(radio => radio[4] == "/dev/ttyS96");
                    Assert.Equal("/dev/ttyS97", ports[2]);

                    SPRRadio sprRadio = new SPRRadio();
                    // Index 4 holds the first --ports entry and index 2 the second, the same pair
                    // SprRadio was started with.
                    Assert.True(sprRadio.Connect(ports[4], ports[2]));
                    sprRadio.Authenticate(string.Empty, "wrong");
                    Assert.False(sprRadio.Authenticated);
                    sprRadio.Authenticate(string.Empty, "secret");
                    Assert.True(sprRadio.Authenticated);

                    BatteryStatusResponse battery = new BatteryStatusResponse(sprRadio.Status(StatusRequestType.Battery));
                    Assert.True(battery.IsValid());
                    Assert.Equal(90, battery.GetBatteryLevel());
                    sprRadio.Disconnect();
                }
                finally
                {
                    device.Kill();
                }
            }
        }
    }
}
