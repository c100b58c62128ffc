/*
 * Writes, saves, loads and rewrites plans of a host with a TR and a VR station and checks what
 * comes back. It checks the VR station's name and network in the plan XML, its net switches and
 * GPS/audio report setting after a save and load, and the station names and keys after one plan is
 * loaded over another. Plans move between hosts through MemoryStreams that Save writes and that
 * are rewound before Load. Keys turns the plan's keys into "name value" strings, so two plans' key
 * sets can be compared directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Core;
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
                // The VR station's element is found by its radio type text.
                XmlElement vr = (XmlElement)plan.SelectSingleNode("/Plan/Stations/Station[RadioType='RF-7800S - VR']");
                Assert.Equal(host.VR.Name, vr.SelectSingleNode("Name").InnerText);
                // The VR station's net switch names the network it is in.
                Assert.Equal("NETA", vr.SelectSingleNode("config/net-switches/net-switch/@net").Value);
                // the stations of the plan read back take the names it gives them
                plan.InnerXml = plan.InnerXml.Replace(host.TR.Name + "<", "ALPHA<").Replace(host.VR.Name + "<", "BRAVO<");

                // Reading the XML back replaces the plan's stations with the renamed ones, so
                // exactly one VR station is found.
                host.Services.Plan.FromXml(plan);
                IStation read = host.Services.Plan.PlanStations.Single(station => station.FriendlyName == "RF-7800S - VR");
                Assert.Equal("BRAVO", read.Name);
                // The station read back belongs to NETA and to no other network.
                Assert.Equal(new[] { "NETA" }, read.ContainingNetworks.Select(network => network.Name));
            }
        }

        [Fact]
        public void AVRStationKeptByTheHostComesBackWithItsNetSwitchesAndItsGpsAudioReportsPlanData()
        {
            // Holds the saved plan while it passes from the first host to the second.
            MemoryStream kept = new MemoryStream();
            using (RF7800SHost host = new RF7800SHost())
            {
                AbstractRF7800SStation vr = (AbstractRF7800SStation)host.VR;
                // Net switch 2, marked covert, on the VR station's only network.
                vr.NetworkSwitches.AddNetSwitch(new NetSwitchSetting(2, vr.ContainingNetworks.Single()) { Covert = true });
                IPlugin report = vr.Features.Single(feature => feature.GetType().Name == "GpsAudioReport");
                // The same reflective enum set as in the GPS/audio report test, applied here to
                // the VR station's feature.
                report.GetType().GetProperty("ManDownAlertPTT").SetValue(report, Enum.Parse(report.GetType().GetProperty("ManDownAlertPTT").PropertyType, "OK_PTT2"));
                host.Services.Plan.Save(kept);
            }
            using (RF7800SHost host = new RF7800SHost())
            {
                // Rewound, because Save leaves the stream positioned at its end.
                kept.Position = 0;
                host.Services.Plan.Load(kept);

                AbstractRF7800SStation vr = host.Services.Plan.PlanStations.OfType<AbstractRF7800SStation>().Single(station => station.FriendlyName == "RF-7800S - VR");
                Assert.True(vr.NetworkSwitches.GetNetSwitch(2).Covert);
                // After the load, the net switch refers to the loaded plan's network object
                // itself.
                Assert.Same(host.Services.Plan.PlanNetworks.Single(), vr.NetworkSwitches.GetNetSwitch(2).Network);
                XmlNode config = host.Services.Plan.ToXml().SelectSingleNode("/Plan/Stations/Station[Name='" + vr.Name + "']/config");
                // The edited PTT value survives the save and load as the beacon-mode combination.
                Assert.Equal("ok-ptt2", config.SelectSingleNode("btn-combo[@action='beacon-mode']/@buttons").Value);
            }
        }

        [Fact]
        public void APlanLoadedOrImportedInPlaceOfAnotherHoldsItsOwnStationNamesOnly()
        {
            // kept holds the two-station plan, and empty holds a plan that has only a name.
            MemoryStream kept = new MemoryStream();
            MemoryStream empty = new MemoryStream();
            using (RF7800SHost host = new RF7800SHost())
            {
                host.Services.Plan.Save(kept);
                // The plan is emptied through FromXml before the second save.
                host.Services.Plan.FromXml(new XmlDocument { InnerXml = "<Plan><Name>EMPTY</Name></Plan>" });
                host.Services.Plan.Save(empty);
            }
            using (RF7800SHost host = new RF7800SHost())
            {
                // The second host's own plan XML, taken before the empty plan is loaded over it.
                XmlDocument plan = host.Services.Plan.ToXml();
                empty.Position = 0;
                host.Services.Plan.Load(empty);
                // what an import of the plan's own stations hands back
                host.Services.Plan.FromXml(plan);
                // After the empty plan and then this XML, the two original names remain in order,
                // with none renamed because of names used earlier.
                Assert.Equal(new[] { host.TR.Name, host.VR.Name }, host.Services.Plan.PlanStations.Select(station => station.Name));

                kept.Position = 0;
                // Loads the kept plan over the current one.
                host.Services.Plan.Load(kept);
                AbstractRF7800SStation[] stations = host.Services.Plan.PlanStations.Cast<AbstractRF7800SStation>().ToArray();
                // The loaded stations still keep their names unique, so renaming one to the
                // other's name throws.
                Assert.Throws<TorteMex.PPS.Plugin.SPG.ToolTipException>(() => stations[1].Name = stations[0].Name);
            }
        }

        [Fact]
        public void APlanLoadedInPlaceOfAnotherHoldsItsOwnKeysOnly()
        {
            MemoryStream first = new MemoryStream();
            MemoryStream second = new MemoryStream();
            string[] secondKeys;
            using (RF7800SHost host = new RF7800SHost())
            {
                // The first plan holds two keys, ALPHA and BRAVO, and its network uses ALPHA.
                host.Services.KeyManager.AddKey("ALPHA", TEKType.AES256, "", "AA", DateTime.Today, DateTime.MaxValue);
                host.Services.KeyManager.AddKey("BRAVO", TEKType.AES256, "", "BB", DateTime.Today, DateTime.MaxValue);
                // the first plan's network uses one of its keys
                host.Select("CryptoAlgorithm", "AES256");
                host.Select("KeyName", "ALPHA");
                host.Services.Plan.Save(first);
            }
            using (RF7800SHost host = new RF7800SHost())
            {
                // The second plan has a different value for ALPHA, CC, and has no BRAVO.
                host.Services.KeyManager.AddKey("ALPHA", TEKType.AES256, "", "CC", DateTime.Today, DateTime.MaxValue);
                host.Services.Plan.Save(second);
                // The second plan's keys as saved, kept to compare against after the loads.
                secondKeys = Keys(host);
            }
            using (RF7800SHost host = new RF7800SHost())
            {
                first.Position = 0;
                host.Services.Plan.Load(first);
                second.Position = 0;
                // After loading the second plan over the first, the key set must be exactly the
                // one the second host saved, with no key carried over from the first plan.
                host.Services.Plan.Load(second);

                Assert.Contains("ALPHA CC", secondKeys);
                Assert.Equal(secondKeys, Keys(host));
            }
        }

        private static string[] Keys(RF7800SHost host)
        {
            // One string per Key element: its name attribute, a space, then its text.
            return host.Services.Plan.ToXml().SelectNodes("/Plan/Keys/Key").Cast<XmlElement>().Select(key => key.GetAttribute("name") + " " + key.InnerText).ToArray();
        }
    }
}
