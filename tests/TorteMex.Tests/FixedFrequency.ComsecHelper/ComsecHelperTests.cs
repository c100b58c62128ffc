/*
 * Drives a fixed-frequency network through FixedFrequencyHost to check how the waveform's crypto
 * lists follow the host's key manager. It checks which algorithms and key names are offered, which
 * is selected, how the key file size changes, and what happens when keys are added or removed
 * later. Each test adds keys first, then joins an RF7800STR station and picks options with Select,
 * as the property grid does.
 */
using System;
using System.Linq;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Core;
using TorteMex.Tests.PPS.FixedFrequency;
using Xunit;

namespace TorteMex.Tests.PPS.ComsecHelper
{
    [Collection("TorteMex.PPS controls")]
    public class ComsecHelperTests
    {
        [Fact]
        public void KeyListsFillFromTheHostsKeysAndTheNetworkUsesTheSelectedKey()
        {
            using (FixedFrequencyHost host = new FixedFrequencyHost())
            {
                IKeyManager keys = host.Services.KeyManager;
                // Four keys of three types. The CITADEL128 key's type is the one missing from the
                // algorithm list checked below.
                keys.AddKey("ALPHA", TEKType.AES256, "", "00", DateTime.Today, DateTime.MaxValue);
                keys.AddKey("BRAVO", TEKType.AES256, "", "01", DateTime.Today, DateTime.MaxValue);
                keys.AddKey("CHARLIE", TEKType.AES128, "", "02", DateTime.Today, DateTime.MaxValue);
                keys.AddKey("DELTA", TEKType.CITADEL128, "", "03", DateTime.Today, DateTime.MaxValue);
                string reason;
                Assert.True(host.Join(host.AddStation<FixedFrequencyHost.RF7800STR>(), out reason));

                // The waveform's rules let its ComsecHelper offer the algorithms of the keys it holds that the waveform takes.
                Assert.Equal(new[] { "CryptoNone", "AES128", "AES256" }, host.Preset.GetStringEnum("CryptoAlgorithm").OptionSet);
                Assert.Equal("CryptoNone", host.Preset.GetPropertyValue("CryptoAlgorithm"));
                // PlanSizeData is read through its type, so the test compares the size change
                // rather than absolute sizes.
                int keyFileSize = PlanSizeData.CurrentKeyFileSize;

                host.Select("CryptoAlgorithm", "AES256");
                // Once AES256 is chosen only the AES256 keys are listed, and the first, ALPHA,
                // becomes the selection.
                Assert.Equal(new[] { "ALPHA", "BRAVO" }, host.Preset.GetStringEnum("KeyName").OptionSet);
                Assert.Equal("ALPHA", host.Preset.GetPropertyValue("KeyName"));
                // The key in use goes into the radio's key file, and a key chosen in its place takes its room there.
                Assert.Equal(keyFileSize + PlanSizeData.KEY_256_BIT, PlanSizeData.CurrentKeyFileSize);
                host.Select("KeyName", "BRAVO");
                Assert.Equal(keyFileSize + PlanSizeData.KEY_256_BIT, PlanSizeData.CurrentKeyFileSize);

                // A key the host adds later is offered at once.
                keys.AddKey("ECHO", TEKType.AES256, "", "04", DateTime.Today, DateTime.MaxValue);
                Assert.Equal(new[] { "ALPHA", "BRAVO", "ECHO" }, host.Preset.GetStringEnum("KeyName").OptionSet);
            }
        }

        [Fact]
        public void RemovingTheKeyInUseLeavesTheNetworkOnAnotherKey()
        {
            using (FixedFrequencyHost host = new FixedFrequencyHost())
            {
                IKeyManager keys = host.Services.KeyManager;
                keys.AddKey("ALPHA", TEKType.AES256, "", "00", DateTime.Today, DateTime.MaxValue);
                // BRAVO's ITEK is kept so that the key can be removed later.
                ITEK bravo = keys.AddKey("BRAVO", TEKType.AES256, "", "01", DateTime.Today, DateTime.MaxValue);
                string reason;
                Assert.True(host.Join(host.AddStation<FixedFrequencyHost.RF7800STR>(), out reason));
                host.Select("CryptoAlgorithm", "AES256");
                host.Select("KeyName", "BRAVO");

                ((CpaHost.KeyManager)keys).RemoveKey(bravo);
                // Once the selected key BRAVO is removed, the list holds only ALPHA and the
                // selection falls back to it.
                Assert.Equal(new[] { "ALPHA" }, host.Preset.GetStringEnum("KeyName").OptionSet);
                Assert.Equal("ALPHA", host.Preset.GetPropertyValue("KeyName"));
            }
        }
    }
}
