/*
 * Tests the TGW2 waveform inside the example host that TGW2Host sets up. Each test builds a fresh
 * host and adds two stations, then changes the network preset directly, through the DataVoice
 * feature, or through the DataVoice form that the property grid's editor opens. It then checks the
 * feature values, the headset streams and the option sets that the waveform's rules produce, and
 * the plan XML. The last test saves a plan from one host and loads it into a second host.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TorteMex.PPS.Core;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.SPG;
using TorteMex.PPS.Plugin.TGW2.Core;
using Xunit;

namespace TorteMex.Tests.PPS.TGW2
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel with each other, so these tests never
    /// have two TorteMex.PPS forms and hosts open at the same time.
    /// </summary>
    [Collection("TorteMex.PPS controls")]
    public class TGW2Tests
    {
        /// <summary>
        /// Talk groups 1 to 3 plus priority voice: the headset streams expected once the frame's
        /// third slot uses talk group 3.
        /// </summary>
        private const HeadsetAudioStreamEnum Groups123 = HeadsetAudioStreamEnum.TALK_GROUP1 | HeadsetAudioStreamEnum.TALK_GROUP2
            | HeadsetAudioStreamEnum.TALK_GROUP3 | HeadsetAudioStreamEnum.PRIORITY_VOICE;

        /// <summary>
        /// Sets the third slot of the form's TDMA frame to talk group 3 and clicks OK.
        /// </summary>
        private static void ThirdSlotToTalkGroup3(Form form)
        {
            // The TDMA frame control holds one combo box per slot, so ElementAt(2) is the third
            // slot; choosing "3" turns frame "1122DD" into "1132DD".
            TGW2Host.Find<TDMAFrame>(form, "TDMAFrameControl").Controls.Cast<ComboBox>().ElementAt(2).SelectedItem = "3";
            // Clicking OK closes the form, so the editor's EditValue call in EditDataVoice returns
            // and the test can go on.
            TGW2Host.Find<Button>(form, "OKButton").PerformClick();
        }

        [Fact]
        public void NetworkOfTwoStationsHasItsFeaturesAndTheGeneratedKey()
        {
            using (TGW2Host host = new TGW2Host())
            {
                host.AddTwoStations();

                Assert.Equal(2, host.Network.MemberStations.Count());
                // The features are sorted by name, so the test does not depend on the order in
                // which the waveform creates them.
                Assert.Equal(new[] { "ComsecHelper", "DataVoice", "Headset" }, host.Preset.Features.Select(feature => feature.GetType().Name).OrderBy(name => name));
                // No key was added to the key manager, so the preset's key name is the one the
                // waveform makes up itself.
                Assert.Equal("KEY1", host.Preset.GetPropertyValue("KeyName"));
                // team radios only: five PTTs, their options from the frame's talk groups
                Assert.Equal("1122DD", host.Feature("DataVoice").GetPropertyValue("TDMAFrame"));
                Assert.Equal("Talk over Talk 2", host.Feature("DataVoice").GetPropertyValue("PTT5"));
            }
        }

        [Fact]
        public void DataVoiceFormFromTheGridChangesTheFrameAndTheHeadsetStreamsFollowIt()
        {
            using (TGW2Host host = new TGW2Host())
            {
                host.AddTwoStations();
                ITGW2Headset headset = (ITGW2Headset)host.Feature("Headset");
                // Before the edit, only talk groups 1 and 2 appear in frame "1122DD", so the right
                // ear hears those two groups plus priority voice.
                Assert.Equal(HeadsetAudioStreamEnum.TALK_GROUP1 | HeadsetAudioStreamEnum.TALK_GROUP2 | HeadsetAudioStreamEnum.PRIORITY_VOICE, headset.PrimaryRightStreams);

                host.EditDataVoice(ThirdSlotToTalkGroup3);

                Assert.Equal("1132DD", host.Feature("DataVoice").GetPropertyValue("TDMAFrame"));
                // After the edit, both ears carry the new talk group 3 as well.
                Assert.Equal(Groups123, headset.PrimaryRightStreams);
                Assert.Equal(Groups123, headset.PrimaryLeftStreams);
                // the waveform's situational awareness rule offers the frame's talk groups
                Assert.Contains("Talk 3", host.Preset.GetStringEnum("VoiceReportingGroup").OptionSet.ToArray());
            }
        }

        [Fact]
        public void RebroVoiceIsSavedAsRebroadcastEnabled()
        {
            using (TGW2Host host = new TGW2Host())
            {
                host.AddTwoStations();
                host.EditDataVoice(form =>
                {
                    // Index 1 of TransType is the rebroadcast voice choice; the test reads it back
                    // from the saved plan, not from the form.
                    TGW2Host.Find<ComboBox>(form, "TransType").SelectedIndex = 1;
                    TGW2Host.Find<Button>(form, "OKButton").PerformClick();
                });
                // The preset is read from the plan's XML, because the test checks what gets saved.
                Assert.Equal("GeneralParamEnabled", host.Services.Plan.ToXml().SelectSingleNode("/Plan/Networks/Network/Preset/Rebroadcast").InnerText);
            }
        }

        [Fact]
        public void ActiveRebroadcastMapIsExportedWithEverySlotItAssigns()
        {
            using (TGW2Host host = new TGW2Host())
            {
                host.AddTwoStations();
                IWaveformFeature dataVoice = host.Feature("DataVoice");
                ((IDataVoice2)dataVoice).SetSlotFrameType(TDMAFrame.TDMAFrameType.Rebroadcast);
                ((IDataVoice2)dataVoice).SetActiveRebroadcast(true);
                // The settings object and its RebroadcastMap are reached through reflection,
                // because the code shown has no typed access to them.
                object settings = dataVoice.GetType().GetProperty("Properties").GetValue(dataVoice);
                // slots 1, 2, 3 rebroadcast by 3, 2, 1: written per rebroadcaster, the slot each one takes
                settings.GetType().GetProperty("RebroadcastMap").SetValue(settings, "321XXX");

                // Each digit of "321XXX" is written one lower (3, 2, 1 become 2, 1, 0) and each X
                // becomes a lower-case x, giving "210xxx".
                Assert.Equal("210xxx", host.Services.Plan.ToXml().SelectSingleNode("/Plan/Networks/Network//retransmit/@map").Value);
            }
        }

        [Fact]
        public void RulesRunOnAChangeAndRefuseAFrequencyOutsideTheBand()
        {
            using (TGW2Host host = new TGW2Host())
            {
                // Two keys with different algorithms, so that choosing an algorithm can be seen to
                // filter the KeyName options.
                host.Services.KeyManager.AddKey("ALPHA", TEKType.AES256, "", "00", DateTime.Today, DateTime.MaxValue);
                host.Services.KeyManager.AddKey("BRAVO", TEKType.AES128, "", "01", DateTime.Today, DateTime.MaxValue);
                host.AddTwoStations();

                // The preset's enum is cloned and the copy is changed, then passed to SetProperty
                // with true so that the waveform's rules run.
                StringEnum algorithm = (StringEnum)((StringEnum)host.Preset.GetStringEnum("CryptoAlgorithm")).Clone();
                algorithm.Value = "AES128";
                host.Preset.SetProperty("CryptoAlgorithm", algorithm, true);
                Assert.Equal(new[] { "BRAVO" }, host.Preset.GetStringEnum("KeyName").OptionSet.ToArray());

                host.Preset.SetProperty("PrimaryFrequency", 1375.5, true);
                // A frequency of 2000 is outside the band: the rule throws ToolTipException, and
                // the value stays at the 1375.5 set before.
                Assert.Throws<ToolTipException>(() => host.Preset.SetProperty("PrimaryFrequency", 2000.0, true));
                Assert.Equal("1375.5", host.Preset.GetPropertyValue("PrimaryFrequency"));
            }
        }

        [Fact]
        public void PlanRoundTripsThroughItsXml()
        {
            XmlDocument plan;
            using (TGW2Host host = new TGW2Host())
            {
                host.AddTwoStations();
                host.Preset.SetProperty("PrimaryFrequency", 1362.25, true);
                host.EditDataVoice(ThirdSlotToTalkGroup3);
                plan = host.Services.Plan.ToXml();
            }
            // Four headset-audio elements are saved with the two-station network.
            Assert.Equal(4, plan.SelectNodes("/Plan/Networks/Network//headset-audio").Count);

            using (TGW2Host host = new TGW2Host())
            {
                // A fresh host loads the XML saved by the first one, so every value checked below
                // comes only from that XML.
                host.Services.Plan.FromXml(plan);

                INetwork network = host.Services.Plan.PlanNetworks.Single();
                Assert.Equal(2, network.MemberStations.Count());
                Assert.Equal("1362.25", network.Preset.GetPropertyValue("PrimaryFrequency"));
                Assert.Equal("1132DD", network.Preset.GetPropertyValue("TDMAFrame"));
            }
        }
    }
}
