using System;
using System.Reflection;
using System.IO;
 


namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public static class ApplicationHelper
    {
        /// <summary>
        /// The leader and team schema paths hold the same relative value, so switching between them
        /// changes nothing as things stand.
        /// </summary>
        public const string SCHEMAPATH_LEADER = "Assembly Cache\\Transforms";
        public const string SCHEMAPATH_TEAM   = "Assembly Cache\\Transforms";

        private static string TORTEMEXDIR = "Jalvelin RF Communications";
        private static string CAPDIR = "Communications Planning Application";

        private static string SAMPLEPLANDIR = "Sample Plans";

        private static string schemaVersion = null;

        public static string SchemaVersion
        {
            get { return schemaVersion; }
            set { schemaVersion = value; }
        }

        private static string applicationPath = null;

        //returns full path of assemblies ex: c:\Program Files (x86)\TorteMex Communications\Communications Planning Application V3.4\Plugins\RF-7800-S RFCE
        public static string ApplicationPath
        {
            get
            {
                // The value is computed once and cached for the life of the process, so later
                // changes to the assembly location are not seen.
                if (applicationPath == null)
                {
                    Assembly localAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    // CodeBase is a URI string, so this directory name still holds the URI form
                    // until it is turned into a local path below.
                    applicationPath = System.IO.Path.GetDirectoryName(localAssembly.GetName().CodeBase);

                    // WinCE adds the 'File:\\' prefix while the desktop doesn't.  Since the PPS is using the url instead 
                    // of the path, let's parse the url so that we get the actual path.
                    if (Environment.OSVersion.Platform != PlatformID.WinCE)
                        applicationPath = (new Uri(applicationPath)).LocalPath;
                }

                return applicationPath;
            }
        }

        private static string userDataPath = null;

        //returns full path of the planning application folder below the user's application data folder
        public static string UserDataPath
        {
            get
            {
                if (userDataPath == null)
                {
                    // The result has the form ApplicationData\Jalvelin RF
                    // Communications\Communications Planning Application. The folder is not
                    // created here.
                    userDataPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar
                        + TORTEMEXDIR;
                    userDataPath = userDataPath + Path.DirectorySeparatorChar + CAPDIR;
                }

                return userDataPath;
            }
        }

        private static string userDocumentsPath = null;

        public static string UserDocumentsPath
        {
            get
            {
                if (userDocumentsPath == null)
                {
                    // This is the same two-level folder as UserDataPath, but under the user's
                    // Personal (documents) folder.
                    userDocumentsPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar
                        + TORTEMEXDIR;
                    userDocumentsPath = userDocumentsPath + Path.DirectorySeparatorChar + CAPDIR;
                }
                return userDocumentsPath;
            }
        }

        private static string samplePlansPath = null;

        public static string SamplePlansPath
        {
            get
            {
                if (samplePlansPath == null)
                {
                // AppPath is gives you tool path for the plugin.  You need the actual executeable folder path.  The sample plans folder will be in tools folder.
                    string[] splitArray = ApplicationPath.Split(Path.DirectorySeparatorChar);
                    // Only the last path segment, the plugin's own folder, is swapped for the
                    // sample plans folder, so the result is a sibling of it. For example
                    // "C:\App\Plugins\X" becomes "C:\App\Plugins\Sample Plans".
                    splitArray[splitArray.Length - 1] = SAMPLEPLANDIR;
                    // Joining with the same separator used for the split keeps every other segment
                    // and any drive prefix unchanged.
                    samplePlansPath = String.Join(Path.DirectorySeparatorChar.ToString(), splitArray);

                }

                return samplePlansPath;
            }
        }

        public static string LeaderRadioSchemaPath
        {
            get { return SCHEMAPATH_LEADER; }
        }

        public static string TeamRadioSchemaPath
        {
            get { return SCHEMAPATH_TEAM; }
        }

        private static string schemaPath = null;

        //returns relative Disk path to database Schema in the xsl format- Not the full disk path.
        public static string SchemaPath
        {
            get
            {
                // Falls back to the team path until a value is set, so the getter never returns
                // null.
                if (schemaPath == null)
                    schemaPath = TeamRadioSchemaPath;
                return schemaPath;
            }
            set
            {
                // Null is rejected because the getter uses null to mean "not set yet" and would
                // silently revert to the team path.
                if (value == null)
                    throw new ArgumentNullException("SchemaPath");
                schemaPath = value;
            }
        }

        public static string DefaultSampleDirectory
        {
            get
            {
                // Sample files default to the user documents folder, not to SamplePlansPath.
                return UserDocumentsPath;
            }
        }
    }

}
