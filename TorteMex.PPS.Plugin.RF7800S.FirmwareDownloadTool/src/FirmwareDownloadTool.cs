using System;
using System.Collections.Generic;
using System.Drawing; // Isn't really used
using System.Drawing.Design;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.CPA.Contracts.Configuration;

namespace TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool
{
	/// <summary>
	/// Plug-in entry point. The host discovers it through ITool2 and calls PerformAction to show
	/// the download dialog.
	/// </summary>
	public class FirmwareDownloadTool : ITool2
    {
        #region Constants Defined

        protected const string RESOURCE_FILE_SUFFIX = "Resource";
        protected const string DOT_SEPARATOR = ".";

        #endregion

        #region Data
        private ResourceManager m_resMan;
        private IPlatformServiceResolver m_platformServices = null;
        private static string s_version = null;
        #endregion

        #region Constructor

        public FirmwareDownloadTool()
        {
            // Every property that reads resources depends on this manager. A wrong base name only
            // fails later, at GetString time, with MissingManifestResourceException.
            m_resMan = GetResourceManager(); // We're a base tool, so do this.
        }

        #endregion

        #region Methods

        ///<summary>
        ///Generate resource manager for plugins that follow the standard naming convention and
        ///are a directory deep from the root in the Plugins folder
        ///Resource String format is "Assemblyname.Resource"
        ///The Plugin main class name should match the Resource String
        ///For example, a plugin assembly named MyPlugin.dll and contained in the Plugins\Example
        ///directory should have a Resource string like MyPlugin.Resource with a main class
        ///named MyPlugin
        ///</summary>

        private ResourceManager GetResourceManager()
        {
            //Get assembly name for plugin resource prefix
            String prefix = GetType().Assembly.GetName().Name;

            //Since a RESX file is a class full of static strings, we cannot store
            // the family name for private radios, as it will always be the same. So instead
            // we match on the name (without the qualifier).
            string classname = prefix;
            // Takes the last segment of the assembly name. For example, "A.B.Tool" gives base name
            // "A.B.Tool.ToolResource". A name with no dot is used whole.
            int lastDot = classname.LastIndexOf(DOT_SEPARATOR);
            if (lastDot != -1)
            {
                classname = classname.Substring(lastDot + DOT_SEPARATOR.Length);
            }

            String resourceManagerString = prefix +
                DOT_SEPARATOR + classname + RESOURCE_FILE_SUFFIX;

            return new ResourceManager(resourceManagerString, GetType().Assembly);
        }

        /// <summary>
        /// Called by tool-specific code to perform
        /// any tool-specific activities. The tool will
        /// operate on its own thread from this point 
        /// forward, so the tool should be cautious of
        /// cross-thread calls.
        /// </summary>
        public void PerformAction()
        {
            FirmwareDownloadToolDlg mdiMainContainer = new FirmwareDownloadToolDlg(this);
            // The dialog is modal, so this call returns only when the dialog closes.
            mdiMainContainer.ShowDialog();
        }
        #endregion

        #region IPlugin Members


        /// <summary>
        /// A list of available plugins discovered by the platform at startup
        /// </summary>
        public IEnumerable<IPlugin> DiscoveredPlugins
        {
            get
            {
                // Returns Features, which is always a new empty list.
                return Features; // We don't have any sub-plugins
            }
        }

        public string FriendlyName
        {
            get
            {
                return m_resMan.GetString("FriendlyName");
            }
        }

        public bool IsExportControlled
        {
            get
            {
                return false;
            }
        }

        public string Version
        {
            get
            {
                // The version is cached in a static field shared by all instances. A race between
                // threads only computes the same string twice.
                if (s_version == null)
                {
                    s_version = GetType().Assembly.GetName().Version.ToString();
                }

                return s_version;
            }
        }

        public string TargetPlatformVersion
        {
            get
            {
                return this.m_resMan.GetString("TargetPlatformVersion");
            }
        }

        public IPlatformServiceResolver PlatformServices
        {
            get
            {
                return m_platformServices;
            }
            set
            {
                m_platformServices = value;
            }
        }

        /// <summary>
        /// Some plugins will be "features" of other plugins and will
        /// not exist in isolation or may have subordinate plugins
        /// This is a list of plugins which are not effectively stand-alone tools
        /// In general this will be the device-specific CPS subplugins
        /// </summary>
        public IEnumerable<IPlugin> Features
        {
            get
            {
                return new List<IPlugin>();  // We don't have any sub-plugins
            }
        }

        // We have none of the following.

        public void InitializePlugin()
        {
        }
        #endregion

        #region Cloning

        public void OnDeserializationComplete()
        {
        }

        public object Clone()
        {
            // A clone is a new default instance, so PlatformServices is not carried over.
            return new FirmwareDownloadTool();
        }

        #endregion

        #region IPlan Interface implementation

        public bool IsPlanDirtied
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Public Event Handlers

        public event EventHandler StateChanged;

        #endregion

        #region Event-raising Methods

        /// <summary>
        /// Checking and calling the field directly can race with an unsubscribe on another thread.
        /// </summary>
        private void OnStateChanged()
        {
            if (StateChanged != null)
            {
                StateChanged(this, new EventArgs());
            }
        }

        #endregion
    }
}
