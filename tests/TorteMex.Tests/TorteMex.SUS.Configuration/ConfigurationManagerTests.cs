/*
 * Checks that the settings layer reads the SUS.config that SusUserData writes into a fresh user
 * data folder before any test runs. The manager test reads preferences, a credential and modules
 * through the singleton; the configuration test starts an empty folder and writes to it.
 */
using System.IO;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Utility;
using Xunit;

namespace TorteMex.Tests.SUS.Configuration
{
    public class ConfigurationManagerTests
    {
        [Fact]
        public void ReadsPreferencesCredentialsAndModulesFromSusConfig()
        {
            ConfigurationManager manager = ConfigurationManager.GetInstance();

            Assert.False(manager.GetPreferenceBool(UserPreferences.AutoFillOption));
            Assert.True(manager.GetPreferenceBool(UserPreferences.UPDATESTATIONTYPE));
            // EnableFirmwareStoredOnFlash is not in the written file, so the false expected below
            // is the value used when the setting is missing.
            Assert.True(manager.GetPreferenceBool(UserPreferences.DisableFirmwareUpgradePathCheck));
            Assert.False(manager.GetPreferenceBool(UserPreferences.EnableFirmwareStoredOnFlash));
            Assert.Equal("set 7", manager.GetPreferenceString(UserPreferences.KeySetId, string.Empty));
            Assert.Equal("operator", manager.GetCredential(SusUserData.CredentialKey).Username);
            Assert.Equal(ModuleType.STANDALONE, manager.GetActiveModule(ApplicationType.KEYTOOLS).ModType);
            // The file names "Missing" as a module and as the active REMOTEACCESS module, yet
            // GetModuleInfo returns null for it and the active name comes back as the none string.
            Assert.Null(manager.GetModuleInfo("Missing"));
            Assert.Equal(ConfigurationManager.ConfigNoneString, manager.GetActiveModuleName(ApplicationType.REMOTEACCESS));
        }
    }

    public class ConfigurationTests
    {
        [Fact]
        public void ANewUserFolderStartsFromTheDefaultSusConfig()
        {
            // A random folder holds no SUS.config, so the configuration falls back to its default
            // file.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            TorteMex.SUS.Configuration.Configuration configuration = new TorteMex.SUS.Configuration.Configuration(folder);

            Assert.False(configuration.GetConfigItemBool("Preferences/Parameter:name:AutoFill", true));
            Assert.Equal("GarleNexDT.dll", configuration.GetConfigItemString("Modules/Module:name:GarleNex/ApplicationPath", string.Empty));
            configuration.SetConfigItemString("Preferences/Parameter:name:ROLE", "Leader");
            // A second instance over the same folder reads back the value written by the first, so
            // SetConfigItemString saves to disk.
            Assert.Equal("Leader", new TorteMex.SUS.Configuration.Configuration(folder).GetConfigItemString("Preferences/Parameter:name:ROLE", string.Empty));
            Directory.Delete(folder, true);
        }
    }
}
