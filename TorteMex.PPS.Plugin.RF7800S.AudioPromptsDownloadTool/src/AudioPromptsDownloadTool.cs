using System;
using System.Collections.Generic;
using System.Text;
using TorteMex.PPS.Plugin.RF7800S.Core;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.CPA.Contracts;
using System.Windows.Forms;
using TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>Tool that downloads audio prompts to a radio.
    /// </summary>
    public class AudioPromptsDownloadTool : AbstractPlugin, ITool2
    {
        // String suffix for the associating user control with this plugin.  This
        // UserControl must be in this class' assembly and in the form
        // namespace.class.SUFFIXStringValue
        // For example, DefaultStationUserControl
        protected const string USER_CONTROL_SUFFIX = "UserControl";

        #region Member Variables
        private ResourceManager m_resMan;
        private List<UserControl> m_userControls = new List<UserControl>();
        #endregion

        #region Constructors
        public AudioPromptsDownloadTool() : base()
        {
            m_resMan = GetResourceManager();
            m_configurationObjectType = typeof(AudioPromptsConfigOption);
        }
        #endregion

        #region Private Methods

        private ResourceManager GetResourceManager()
        {
            string assemblyName = this.GetType().Assembly.GetName().Name;
            string resManName = assemblyName;
            int indexOfDotFileRoot = resManName.LastIndexOf(".");
            if (indexOfDotFileRoot != -1)
            {
                resManName = resManName.Substring(indexOfDotFileRoot + 1);
            }
            // For an assembly named "A.B.Tool" this gives "A.B.Tool.ToolResource", the manifest
            // name of the embedded resource.
            resManName = assemblyName + "." + resManName + "Resource";
            return new ResourceManager(resManName, this.GetType().Assembly);
        }

        // Create a UserControl that is the user interface for this
        // plugin.  Objects must always create a new UserControl using
        // this method.  If the tool doesn't have a user interface, this
        // method will load a default UserControl.
        private UserControl CreateUserControl()
        {
            // Check for disposed object, API user is using a disposed object!
            CheckForDisposedObject();

            // The UI type is looked up by name as this class's full name plus "UserControl", so
            // renaming either type silently falls back to the default control.
            Type t = this.GetType().Assembly.GetType(this.GetType().FullName + USER_CONTROL_SUFFIX);
            UserControl uc;

            if (t == null)
            {
                t = typeof(DefaultStationUserControl);
            }

            // The control type must have a public constructor that takes this tool as its single
            // argument, or CreateInstance throws.
            uc = (UserControl)Activator.CreateInstance(t, new object[] { this });
            // Every control is tracked until it is disposed. The handler removes it again so
            // disposed controls are not kept alive.
            uc.Disposed += new EventHandler(userControl_Disposed);
            m_userControls.Add(uc);

            return uc;
        }

        private void userControl_Disposed(object sender, EventArgs e)
        {
            UserControl uc = sender as UserControl;
            if (uc != null)
            {
                uc.Disposed -= userControl_Disposed;
                if (m_userControls.Contains(uc))
                {
                    m_userControls.Remove(uc);
                }
            }
        }
        #endregion

        #region ITool2 Members

        public void PerformAction()
        {
            Logger.Log(LogLevel.Info_Critical, "***** Audio Prompts Download Tool Startup *****");
            AudioPromptsDownloadToolDlg dlg = new AudioPromptsDownloadToolDlg(this);
            // This runs modally, so the shutdown log entry is written only after the dialog
            // closes.
            dlg.ShowDialog();
            Logger.Log(LogLevel.Info_Critical, "***** Audio Prompts Download Tool Shutdown *****");
        }

        #endregion

        #region IPlugin Members

        public override string FriendlyName
        {
            get { return m_resMan.GetString("FriendlyName"); }
        }

        public override void InitializePlugin()
        {
            base.InitializePlugin();

            // Assumes the base class created the configuration object from the type set in the
            // constructor; the cast fails if that type changes.
            AudioPromptsConfigOption configOpt = (AudioPromptsConfigOption)GetConfigurationObject();

            // The warning is enabled whenever the plugin is initialised, so saved settings
            // restored later must be applied after this.
            configOpt.WarningDialogOption = AudioPromptsConfigOption.WarningDialogOptions.YES;
        }

        public override object Clone()
        {
            // The clone is a new instance with default state. It copies no configuration from this
            // one.
            return new AudioPromptsDownloadTool();
        }

        public override void RestoreFactoryDefaults()
        {
            base.RestoreFactoryDefaults();
            AudioPromptsConfigOption configOpt = (AudioPromptsConfigOption)GetConfigurationObject();
            configOpt.WarningDialogOption = AudioPromptsConfigOption.WarningDialogOptions.YES;
        }


        #endregion

        #region IDisplayable Members
        [Browsable(false)]
        public Image FullSizePicture
        {
            get { return (Resources.FullSizePicture); }
        }
        [Browsable(false)]
        public Image Icon
        {
            get { return (Resources.Icon); }
        }
        [Browsable(false)]
        public UserControl DesignViewObject
        {
            // Each read builds a new control, so callers own the instance they get and should
            // dispose it.
            get { CheckForDisposedObject(); return CreateUserControl(); }
        }


        #endregion

        #region IConfigOption Members

        // Return reference to the configuration option
        public AudioPromptsConfigOption ConfigurationOptions
        {
            get
            {
                AudioPromptsConfigOption opt = (AudioPromptsConfigOption)GetConfigurationObject();
                return opt;
            }
        }

        #endregion

        #region IPlanChange
        //The CPA is asking this radio plug-in to indicate whether a plan has been "dirtied."
        // A plan is "dirtied" if the CPA user has made a modification that does not require
        // or result in dialog that would allow the user to accept or reject the change.  The
        // radio uses the IsPlanDirtied method to indicate to the CPA whether there are
        // outstanding modifications that need to be saved.
        // NOTE: To simplify the interface, this function returns a 'false' value.
        public bool IsPlanDirtied
        {
            get
            {
                // The plan is never reported as changed, so nothing this tool does prompts the
                // application to save.
                return false;
            }
        }
        #endregion IPlanChange
    }
}
