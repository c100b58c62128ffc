/*
 * Runs the fixed-frequency waveform inside FixedFrequencyHost to check its joining rule, plan
 * validation, crypto-mode limits, transforms for each radio and the XML round trip of a plan. Each
 * test builds a new host, in some cases with an installed product passed to the constructor.
 * Stations join through host.Join, so the waveform's CanAddStationToNetwork decides whether they
 * are admitted. Properties are set either directly with SetProperty or by option name with Select.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.SPG;
using Xunit;

namespace TorteMex.Tests.PPS.FixedFrequency
{
    [Collection("TorteMex.PPS controls")]
    public class FixedFrequencyTests
    {
        [Fact]
        public void NetworkTakesTwoStationsAndRefusesOneThatTheAes256RuleForbids()
        {
            // Installing this product at version 1.0.4 turns on the AES-256 rule. The next test
            // shows that with version 2.0.1 the rule does not apply.
            using (FixedFrequencyHost host = new FixedFrequencyHost(new FixedFrequencyHost.Product("RF-7800M-MP", "1.0.4")))
            {
                string reason;
                Assert.True(host.Join(host.AddStation<FixedFrequencyHost.RF7800MMP>(), out reason));
                Assert.True(host.Join(host.AddStation<FixedFrequencyHost.RF7800MMP>(), out reason));
                Assert.Equal(2, host.Network.MemberStations.Count());

                // With the first RF-7800M-MP product, an RF-7800S joins RF-7800M-MP stations only when the plan holds an AES-256 key.
                IStation rf7800s = host.AddStation<FixedFrequencyHost.RF7800STR>();
                // A refusal returns false with the AES256KeyRequired resource text as the reason,
                // and the network keeps its two members.
                Assert.False(host.Join(rf7800s, out reason));
                Assert.Equal(host.Preset.ResourceManager.GetString("AES256KeyRequired"), reason);
                Assert.Equal(2, host.Network.MemberStations.Count());

                // Generating an AES256 key in the host's key manager satisfies the rule, so the
                // same station now joins.
                host.Services.KeyManager.GenerateKey(TEKType.AES256, false, DateTime.MaxValue, "network key");
                Assert.True(host.Join(rf7800s, out reason));
            }
        }

        [Fact]
        public void Aes256RuleAppliesOnlyWhenTheFirstRF7800MProductIsInstalled()
        {
            using (FixedFrequencyHost host = new FixedFrequencyHost(new FixedFrequencyHost.Product("RF-7800M-MP", "2.0.1")))
            {
                string reason;
                Assert.True(host.Join(host.AddStation<FixedFrequencyHost.RF7800MMP>(), out reason));
                Assert.True(host.Join(host.AddStation<FixedFrequencyHost.RF7800STR>(), out reason));
            }
        }

        [Fact]
        public void ValidationWarnsOfASovereignModeTheRadiosSoftwareDoesNotSupport()
        {
            using (FixedFrequencyHost host = new FixedFrequencyHost())
            {
                string reason;
                Assert.True(host.Join(host.AddStation<FixedFrequencyHost.PRC152>(), out reason));
                // The Sovereign AES-256 mode is accepted but leaves a warning for a radio whose
                // software does not support it.
                host.Select("CryptoMode", "AESSOV256");

                IValidationResults results = host.Services.ValidationManager.ValidatePlan(null, null);

                // The warning total is 2, while the results tree holds one top-level result with
                // one child that carries the radio's message.
                Assert.Equal(2, results.TotalWarnings);
                IValidationResult radio = ((CpaHost.ValidatorStatus)results).Results.Single().ChildResults.Single();
                Assert.Equal("The software of the AN/PRC-152 does not support the crypto mode Sovereign AES-256.", radio.Description);
            }
        }

        [Fact]
        public void CryptoModeRefusesTheSovereignDesMode()
        {
            using (FixedFrequencyHost host = new FixedFrequencyHost())
            {
                string reason;
                Assert.True(host.Join(host.AddStation<FixedFrequencyHost.PRC152>(), out reason));

                // Select throws a ToolTipException for SOV, and the mode stays at PT.
                ToolTipException refused = Assert.Throws<ToolTipException>(() => host.Select("CryptoMode", "SOV"));
                Assert.Equal("PT", host.Preset.GetPropertyValue("CryptoMode"));
            }
        }

        [Fact]
        public void TransformForARadioWritesTheNetworksOfThePlan()
        {
            using (FixedFrequencyHost host = new FixedFrequencyHost())
            {
                string reason;
                Assert.True(host.Join(host.AddStation<FixedFrequencyHost.RF7800STR>(), out reason));
                host.Preset.SetProperty("TxFrequency", 45.125, true);

                IFixedFrequencyLOSWaveform waveform = host.Preset;
                // GetTransform maps its integer argument to an XSLT path: 1 gives an empty string,
                // and 3 and 9 give different transform files.
                Assert.Equal(string.Empty, waveform.GetTransform(1));
                Assert.EndsWith("FIII_FFLOS.xslt", waveform.GetTransform(3));
                string transform = waveform.GetTransform(9);
                Assert.EndsWith("HCDR_FFLOS.xslt", transform);

                XslCompiledTransform xslt = new XslCompiledTransform();
                // The transform is applied to the plan's XML and written into an empty XmlDocument
                // through its navigator, so the output can be queried with XPath.
                xslt.Load(transform);
                XmlDocument radio = new XmlDocument();
                using (XmlWriter writer = radio.CreateNavigator().AppendChild())
                {
                    xslt.Transform(host.Services.Plan.ToXml(), writer);
                }
                Assert.Equal("NET1", radio.SelectSingleNode("/FixedFrequencyNets/Net/Name").InnerText);
                Assert.Equal("45.125", radio.SelectSingleNode("/FixedFrequencyNets/Net/TxFrequency").InnerText);
            }
        }

        [Fact]
        public void PlanRoundTripsThroughItsXml()
        {
            // The plan XML is taken from a first host and loaded into a second.
            XmlDocument plan;
            using (FixedFrequencyHost host = new FixedFrequencyHost())
            {
                host.Services.KeyManager.AddKey("ALPHA", TEKType.AES256, "", "00", DateTime.Today, DateTime.MaxValue);
                host.Services.KeyManager.AddKey("BRAVO", TEKType.AES256, "", "01", DateTime.Today, DateTime.MaxValue);
                string reason;
                Assert.True(host.Join(host.AddStation<FixedFrequencyHost.RF7800STR>(), out reason));
                Assert.True(host.Join(host.AddStation<FixedFrequencyHost.RF7800STR>(), out reason));
                host.Preset.SetProperty("RxFrequency", 52.5, true);
                host.Select("CryptoAlgorithm", "AES256");
                host.Select("KeyName", "BRAVO");
                plan = host.Services.Plan.ToXml();
            }

            using (FixedFrequencyHost host = new FixedFrequencyHost())
            {
                // Both hosts add the same keys before the plan is read, so the selected key BRAVO
                // can be restored.
                host.Services.KeyManager.AddKey("ALPHA", TEKType.AES256, "", "00", DateTime.Today, DateTime.MaxValue);
                host.Services.KeyManager.AddKey("BRAVO", TEKType.AES256, "", "01", DateTime.Today, DateTime.MaxValue);
                // FromXml rebuilds the single network with both stations and its property values.
                // RxFrequency comes back as the string 52.5.
                host.Services.Plan.FromXml(plan);

                INetwork network = host.Services.Plan.PlanNetworks.Single();
                Assert.Equal(2, network.MemberStations.Count());
                Assert.Equal("52.5", network.Preset.GetPropertyValue("RxFrequency"));
                Assert.Equal("AES256", network.Preset.GetPropertyValue("CryptoAlgorithm"));
                Assert.Equal("BRAVO", network.Preset.GetPropertyValue("KeyName"));
            }
        }
    }
}
