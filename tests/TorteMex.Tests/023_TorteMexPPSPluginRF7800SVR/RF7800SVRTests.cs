using System.Linq;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using Xunit;

namespace TorteMex.Tests.PPS.Plugin.RF7800S
{
    [Collection("RF-7800S programming")]
    public class RF7800SVRTests
    {
        [Fact]
        public void AVRStationWritesItsPartOfThePlanAndIsReadBackFromIt()
        {
            using (RF7800SHost host = new RF7800SHost())
            {
                XmlDocument plan = host.Services.Plan.ToXml();
                XmlElement vr = (XmlElement)plan.SelectSingleNode("/Plan/Stations/Station[RadioType='RF-7800S - VR']");
                Assert.Equal(host.VR.Name, vr.SelectSingleNode("Name").InnerText);
                Assert.Equal("NETA", vr.SelectSingleNode("config/net-switches/net-switch/@net").Value);
                // the stations of the plan read back are named anew (the host's names stay taken)
                plan.InnerXml = plan.InnerXml.Replace(host.TR.Name + "<", "ALPHA<").Replace(host.VR.Name + "<", "BRAVO<");

                host.Services.Plan.FromXml(plan);
                IStation read = host.Services.Plan.PlanStations.Single(station => station.FriendlyName == "RF-7800S - VR");
                Assert.Equal("BRAVO", read.Name);
                Assert.Equal(new[] { "NETA" }, read.ContainingNetworks.Select(network => network.Name));
            }
        }
    }
}
