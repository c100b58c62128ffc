/*
 * Checks how firmware image names are parsed into a version, a date and flags, how versions of
 * host images and radio control software compare, and which upgrades FirmwareUpdater allows. The
 * upgrade test reaches the updater's check without a radio by writing a RadioFirmwareInfo into its
 * private field. It also changes the shared path-check preference and the firmware folder, and
 * puts both back in its finally block, which is why the class runs in the non-parallel singleton
 * collection.
 */
using System;
using System.IO;
using System.Reflection;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Firmware;
using Xunit;

namespace TorteMex.Tests.SUS.Firmware
{
    /// <summary>
    /// Tests that change a SUS preference or use the radio stand-in through RadioManager run alone,
    /// after the tests that run in parallel.
    /// </summary>
    [CollectionDefinition("SUS singletons", DisableParallelization = true)]
    public class SusSingletonsCollection
    {
    }

    [Collection("SUS singletons")]
    public class FirmwareTests
    {
        [Fact]
        public void FirmwareFileNamesGiveVersionDateAndUpgradeFlags()
        {
            // The dash-separated part after the date holds the upgrade number and the flags: the
            // -4 is appended to the version, and this name turns on three flags while key 1 stays
            // off.
            FirmwareInfo info = new FirmwareInfo(Path.Combine("firmware", "SPR_APP_7.1.5_20150730-4-C-T2.bin"));
            Assert.Equal("7.1.5", info.Version);
            Assert.Equal("7.1.5-4", info.VersionWithUpgradeInfo);
            Assert.True(info.ContainsIPLAndRecoveryImage && info.CompressedFirmwareFile && info.SignedWithKey2);
            Assert.False(info.SignedWithKey1);
            // The eight-digit date part is read as year, month and day, so 20150730 gives 30 July
            // 2015.
            Assert.Equal(new DateTime(2015, 7, 30), info.TimeStamp);

            // Minor parts compare as numbers, not as text: 5 is less than 42, so 4.5 sorts before
            // 4.42.
            Assert.True(new FirmwareInfo("SPR_APP_4.5_20100101.bin").CompareTo(new FirmwareInfo("SPR_APP_4.42_20100101.bin")) < 0);
            Assert.Throws<ArgumentException>(() => new FirmwareInfo("SPR_7.1.5.bin"));
            // xUnit's Throws matches the exact type, so a date part that cannot be parsed must
            // raise a plain Exception, unlike the ArgumentException for a name without the
            // expected parts.
            Assert.Throws<Exception>(() => new FirmwareInfo("SPR_APP_7.1.5_2015-07.bin"));

            // The radio reports its version inside the control software name.
            Assert.Equal("07.01.05", new RadioFirmwareInfo("SPR_CTRL_SW_07_01_05").Version);
        }

        [Fact]
        public void MinorVersionsCompareAsWholeNumbers()
        {
            Assert.True(new FirmwareInfo("SPR_APP_7.10.0_20160101.bin").CompareTo(new FirmwareInfo("SPR_APP_7.9.0_20160101.bin")) > 0);
            // A host image and a radio version compare across the two types, and the radio's
            // zero-padded 07_05_00 equals 7.5.0.
            Assert.Equal(0, new FirmwareInfo("SPR_APP_7.5.0_20160101.bin").CompareTo(new RadioFirmwareInfo("SPR_CTRL_SW_07_05_00")));
        }

        /// <summary>
        /// Sets the updater's private radioFirmwareInfo by reflection so IsFirmwareUpgradeAllowed
        /// can be tried against any radio version without a connected radio; the field name must
        /// match the one in FirmwareUpdater.
        /// </summary>
        private static bool Allowed(FirmwareUpdater updater, string radioSoftware, string fileName)
        {
            typeof(FirmwareUpdater).GetField("radioFirmwareInfo", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(updater, new RadioFirmwareInfo(radioSoftware));
            return updater.IsFirmwareUpgradeAllowed(new FirmwareInfo(fileName));
        }

        [Fact]
        public void UpgradePathRulesFollowTheRadiosVersionAndTheImagesFlags()
        {
            FirmwareManager firmwareManager = FirmwareManager.GetInstance();
            string dependentFile = Path.Combine(firmwareManager.FirmwarePath, "SPR_APP_4.42_20100101-4.bin");
            FirmwareUpdater updater = new FirmwareUpdater(null, null);
            ConfigurationManager preferences = ConfigurationManager.GetInstance();
            // The current setting is kept so the finally block can restore it for later tests.
            bool pathCheckDisabled = preferences.GetPreferenceBool(UserPreferences.DisableFirmwareUpgradePathCheck);
            try
            {
                // With the path check disabled in the preferences every image is allowed.
                preferences.SetPreferenceBool(UserPreferences.DisableFirmwareUpgradePathCheck, true);
                Assert.True(Allowed(updater, "SPR_CTRL_SW_08_00_00", "SPR_APP_4.0_20100101.bin"));
                preferences.SetPreferenceBool(UserPreferences.DisableFirmwareUpgradePathCheck, false);

                // 7.1.5 goes forward in 7 with key-2 images only, and never to 8.
                Assert.True(Allowed(updater, "SPR_CTRL_SW_07_01_05", "SPR_APP_7.2.0_20160101-T2.bin"));
                Assert.False(Allowed(updater, "SPR_CTRL_SW_07_01_05", "SPR_APP_7.2.0_20160101-T1.bin"));
                Assert.False(Allowed(updater, "SPR_CTRL_SW_07_01_05", "SPR_APP_8.0.0_20160101-T2.bin"));
                // A radio on 8 or later is never updated here.
                Assert.False(Allowed(updater, "SPR_CTRL_SW_08_00_00", "SPR_APP_8.1.0_20160101-T2.bin"));

                // From 4.41 to 5 only through a 4.42 image held in the firmware folder.
                Assert.False(Allowed(updater, "SPR_CTRL_SW_04_41_00", "SPR_APP_5.0_20120101-4.bin"));
                // Writing a 4.42 image into the firmware folder and reloading lets FirmwareManager
                // list it, which turns the same 4.41-to-5.0 request from refused to allowed.
                File.WriteAllText(dependentFile, "image");
                firmwareManager.LoadHostFirmware();
                Assert.True(Allowed(updater, "SPR_CTRL_SW_04_41_00", "SPR_APP_5.0_20120101-4.bin"));
                // Even with the 4.42 image present, the 5.0 image whose name adds the C flag is
                // still refused.
                Assert.False(Allowed(updater, "SPR_CTRL_SW_04_41_00", "SPR_APP_5.0_20120101-4-C.bin"));
            }
            finally
            {
                preferences.SetPreferenceBool(UserPreferences.DisableFirmwareUpgradePathCheck, pathCheckDisabled);
                updater.Dispose();
                // The image is deleted and the folder reloaded so later tests do not see the 4.42
                // image.
                File.Delete(dependentFile);
                firmwareManager.LoadHostFirmware();
            }
        }
    }
}
