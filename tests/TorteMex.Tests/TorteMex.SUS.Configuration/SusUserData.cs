using System;
using System.IO;
using TorteMex.SUS.Utility;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace TorteMex.Tests.SUS.Configuration
{
    /// <summary>
    /// Before any test runs, points the user's data folder (XDG_CONFIG_HOME under Mono) at a fresh
    /// folder holding the SUS.config below, so the ConfigurationManager singleton and the logs of
    /// every test read and write there and never the machine's own settings.
    /// </summary>
    internal static class SusUserData
    {
        public const string CredentialKey = "999999";

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Initialize()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "sus-tests-" + Guid.NewGuid().ToString("N")));
            // Mono's machine-wide registry (/etc/mono/registry) may name radio stand-ins of other runs on this
            // machine: the tests and the stand-ins they start use a registry of their own.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "registry"));
            Directory.CreateDirectory(ApplicationHelper.UserDataPath);
            File.WriteAllText(Path.Combine(ApplicationHelper.UserDataPath, "SUS.config"),
                "<SUSConfig><Preferences><Parameter name=\"AutoFill\">False</Parameter><Parameter name=\"UpdateCallSign\">true</Parameter>"
                + "<Parameter name=\"KeySetId\">set 7</Parameter><Parameter name=\"DisableFirmwareUpgradePathCheck\">True</Parameter></Preferences>"
                + "<Credentials><Credential key=\"" + CredentialKey + "\"><Username>operator</Username><Password>secret</Password><HashType>md5</HashType></Credential></Credentials>"
                + "<Modules><Module name=\"Keys\"><ApplicationPath>KeyTool.exe</ApplicationPath><Type>STANDALONE</Type><AppType>KEYTOOLS</AppType></Module>"
                + "<Module name=\"Missing\"><ApplicationPath>NoSuchPlugin.dll</ApplicationPath><Type>PLUGIN</Type><AppType>REMOTEACCESS</AppType></Module>"
                + "<Active AppType=\"KEYTOOLS\">Keys</Active><Active AppType=\"REMOTEACCESS\">Missing</Active></Modules></SUSConfig>");
        }
    }
}
