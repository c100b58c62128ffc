/*
 * Edits the TR station's GPS/audio report feature through reflection by property name and checks
 * that giving the man-down alert PTT the value held by the other action moves that action to a
 * different combination. The test also checks that the edit produces one notification for the
 * station, and that the plan XML shows both button combinations and the chosen prompt precision.
 */
using System;
using System.Linq;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using Xunit;

namespace TorteMex.Tests.PPS.Plugin.RF7800S
{
    /// <summary>
    /// The GPS/audio report feature is found by the station in its folder (as the host has it, not referenced here).
    /// </summary>
    [Collection("RF-7800S programming")]
    public class GpsAudioReportTests
    {
        /// <summary>
        /// Sets an enum property by its name and the text of its value, since the feature's type is
        /// not referenced here; an unknown property or value throws.
        /// </summary>
        private static void Set(IPlugin feature, string property, string value)
        {
            System.Reflection.PropertyInfo info = feature.GetType().GetProperty(property);
            info.SetValue(feature, Enum.Parse(info.PropertyType, value));
        }

        [Fact]
        public void APttEditedToTheOtherActionsValueSwapsThatOneAndTheStationWritesBoth()
        {
            using (RF7800SHost host = new RF7800SHost())
            {
                // The feature is picked out by its type name.
                IPlugin report = host.TR.Features.Single(feature => feature.GetType().Name == "GpsAudioReport");

                Set(report, "ManDownAlertPTT", "OK_PTT2");
                Set(report, "GpsAudioReportPrecision", "_1");

                // The on-demand report has moved off the value that the man-down alert took.
                Assert.Equal("PTT1_PTT2", report.GetType().GetProperty("OnDemandGpsAudioReportPTT").GetValue(report).ToString());
                // Exactly one notification for the TR station follows the two edits.
                Assert.Single(host.Notifications, text => text.StartsWith("[Notification] " + host.TR.Name));
                XmlDocument plan = host.Services.Plan.ToXml();
                // The station's config element is found through its name in the plan XML.
                XmlNode config = plan.SelectSingleNode("/Plan/Stations/Station[Name='" + host.TR.Name + "']/config");
                Assert.Equal("ptt1-ptt2", config.SelectSingleNode("btn-combo[@action='on-demand-sa']/@buttons").Value);
                Assert.Equal("ok-ptt2", config.SelectSingleNode("btn-combo[@action='beacon-mode']/@buttons").Value);
                Assert.Equal("precisionTenth_of_Second", config.SelectSingleNode("on-demand-sa/@prompt-precision").Value);
            }
        }
    }
}
