/*
 * Programs the TR station together with the VR station on an STA thread, waits for the programming
 * dialog, checks that its caption names the TR station and closes it. It then checks that
 * programming a station added to no network is canceled with a notification. Status keeps the last
 * result passed to ProgrammingCompleted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Programming;
using Xunit;

namespace TorteMex.Tests.PPS.Plugin.RF7800S
{
    [Collection("RF-7800S programming")]
    public class RF7800STRTests
    {
        private class Status : IProgrammingStatus
        {
            /// <summary>
            /// Null until a programming result is reported.
            /// </summary>
            public ProgrammingResult? Result;
            public void ProgrammingCompleted(ProgrammingResult result, IEnumerable<IProgrammable> assets) { Result = result; }
        }

        [Fact]
        public void ProgrammingATRStationOpensTheProgrammerForItAndOneInNoNetworkIsRefused()
        {
            using (RF7800SHost host = new RF7800SHost())
            {
                IProgrammable tr = (IProgrammable)host.TR;
                Status status = new Status();
                // Programming shows a modal dialog, so it runs on its own STA thread.
                Thread job = RF7800SHost.Start(() => tr.Program(new[] { tr, (IProgrammable)host.VR }, host.Services.Plan.ToXml(), status));
                // The wait also requires IsHandleCreated because Invoke needs the window handle.
                ProgrammingDialog dialog = RF7800SHost.Find(() => Application.OpenForms.OfType<ProgrammingDialog>().FirstOrDefault(form => form.IsHandleCreated));
                Assert.Contains(host.TR.Name, (string)dialog.Invoke((System.Func<string>)(() => dialog.Text)));
                // Invoke runs Close on the dialog's own thread, and closing the dialog lets the
                // Program call end so the job can be joined.
                dialog.Invoke((MethodInvoker)dialog.Close);
                Assert.True(job.Join(20000));

                // a station in no network is not programmed
                IProgrammable alone = (IProgrammable)host.Services.Plan.AddStation(host.Services.StationPlugins.First());
                // Called on the test thread; no dialog is waited for here, because the call
                // returns with its result.
                alone.Program(new[] { alone }, host.Services.Plan.ToXml(), status);
                Assert.Equal(ProgrammingResult.Canceled, status.Result);
                Assert.Contains(host.Notifications, text => text.Contains("must be assigned to a network before downloading"));
            }
        }
    }
}
