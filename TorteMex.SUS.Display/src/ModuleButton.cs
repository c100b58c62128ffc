using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Interfaces.SA;
using TorteMex.SUS.Radio;
using TorteMex.SUS.UserHelp;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// This class represents a menu button that can be used to launch modules.
    /// </summary>
    public class ModuleButton : MenuButton, IControlLoader
    {
        #region Member Variables

        /// <summary>
        /// The kind of data that this module works with (message, position, etc).
        /// </summary>
        private readonly ApplicationType appType;

        /// <summary>
        /// The main data associated with this module button.
        /// </summary>
        private ModuleInfo modInfo = null;

        #endregion

        #region Properties

        /// <summary>
        /// Property that represents the type of data that this module button can be associated with.
        /// </summary>
        public ApplicationType AppType
        {
            get
            {
                return this.appType;
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Constructor - sets a couple public properties as well as a subscription to the navigate event.
        /// </summary>
        public ModuleButton( ApplicationType at )
        {
            this.appType = at;
            // The button handles its own Navigate, so PerformNavigation launches the module. The
            // appType fixed here picks the plug-in, while modInfo.AppType picks images and help
            // pages. The two are not checked against each other.
            this.Navigate += this.ModuleButtonNavigate;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Refreshed the module button with data from a module info
        /// passed as an argument.
        /// </summary>
        public bool RefreshModule( ModuleInfo mi )
        {
            // Returns false only for null or undefined input, and leaves the previous module in
            // place. Otherwise it returns true, even when the button ends up disabled.
            Boolean isValidModule = true;

            /* Don't refresh with a null object */
            if ((mi == null) || (mi.AppType == ApplicationType.Undefined)
                || (mi.ModType == ModuleType.Undefined))
            {
                return false;
            }

            // The button keeps the result of Clone, not the caller's object.
            this.modInfo = (ModuleInfo)mi.Clone();

            /* Internal module */
            if ( this.modInfo.ModType == ModuleType.PLUGIN )
            {
                 // The plug-in is looked up again on each refresh. Only Connected and Disconnected
                 // act on it; any other list state leaves it as it is. When connected,
                 // CurrentRadio must implement ISPRSARadio or the cast throws.
                 ISusSAPlugIn plugin = ConfigurationManager.GetInstance().GetPlugin( this.appType );
                 if (plugin != null)
                 {
                     RadioManager radioManager = RadioManager.GetInstance();
                     if (radioManager.ListValidity == RadioListValidity.Connected)
                     {
                         plugin.Initialize((ISPRSARadio)radioManager.CurrentRadio);     
                     }
                     else if (radioManager.ListValidity == RadioListValidity.Disconnected)
                     {
                         plugin.Disconnect();
                     }

                     this.DisplayText = plugin.Name;
                     this.Image = plugin.Icon;
                 }
                 else    // Module was removed since list was created
                 {
                     this.RefreshDefault(this.appType);
                 }
            }
            /* External module */
            else if (this.modInfo.ModType == ModuleType.MockPanelModule)
            {
                /* Set the image */
                try
                {
                    // Any failure loading the icon falls back to the built-in image for the
                    // module's type.
                    Bitmap appImage = new Bitmap( this.modInfo.IconPath );
                    this.Image = appImage;
                }
                catch (Exception)
                {
                    if (this.modInfo.AppType == ApplicationType.Messaging)
                        this.Image = Properties.Resources.MessagingImage;
                    else if (this.modInfo.AppType == ApplicationType.Position)
                        this.Image = Properties.Resources.PositionsImage;
                    else
                        this.Image = Properties.Resources.StatusImage;
                }

                /* Set the display text */
                this.DisplayText = this.modInfo.DisplayedName;

                /* Mark the module invalid if the target does not exist */
                if (this.modInfo.AppType == ApplicationType.Messaging)
                {
                    // Only Messaging modules are checked for their program file. Other external
                    // modules stay enabled.
                    isValidModule = File.Exists(this.modInfo.ApplicationPath);
                }
            }

            this.Enabled = isValidModule;

            return true;
        }

        /// <summary>
        /// Refresh the button with default image and display text based upon the application type.
        /// </summary>
        /// <param name="appType">The application type represented by the module.</param>
        public void RefreshDefault( ApplicationType appType )
        {
            switch ( appType )
            {
                case ApplicationType.Position:
                    this.DisplayText = Properties.Resources.PositionsButtonDisplayText;
                    this.Image = Properties.Resources.PositionsImage;
                    break;
                case ApplicationType.Messaging:
                    this.DisplayText = Properties.Resources.MessagingButtonDisplayText;
                    this.Image = Properties.Resources.MessagingImage;
                    break;
                default:
                    this.DisplayText = Properties.Resources.UnknownButtonDisplayText;
                    this.Image = null;
                    break;
            }

            // Default content always leaves the button disabled. The unknown type has no image, so
            // only text is drawn.
            this.Enabled = false;
        }

        #endregion

        #region IControlLoader member

        /// <summary>
        /// Event that is signaled to communicate with the enclosing display window that
        /// the application program for this control should be displayed
        /// </summary>
        public event EventHandler<LoadControlEventArgs> LoadControl;

        #endregion

        #region Event Handlers

        /// <summary>
        /// This method responds to knowing that the navigate event has been
        /// triggered on this module button.
        /// </summary>
        /// <param name="sender">The user control that raised the event.</param>
        /// <param name="e">The context for the signal.</param>
        private void ModuleButtonNavigate( object sender, EventArgs e )
        {
            // Saved so it can be restored if nothing starts. modInfo must have been set by a
            // successful RefreshModule before any navigation.
            HelpManager.HelpPages hp = HelpManager.HelpPage;

            if ( this.modInfo.AppType == ApplicationType.Position )
            {
                HelpManager.HelpPage = HelpManager.HelpPages.Positions;
            }
            else if ( this.modInfo.AppType == ApplicationType.Messaging )
            {
                HelpManager.HelpPage = HelpManager.HelpPages.Messaging;
            }

            Boolean moduleRun = false;

            /* Internal module */
            if ( this.modInfo.ModType == ModuleType.PLUGIN )
            {
                ISusSAPlugIn plugin = ConfigurationManager.GetInstance().GetPlugin( this.appType );
                if (plugin != null)
                {
                    UserControl displayPanel = plugin.Display;
                    // With no LoadControl subscriber, the plug-in is not shown and the launch
                    // counts as failed.
                    if (this.LoadControl != null)
                    {
                        this.LoadControl( this, new LoadControlEventArgs( displayPanel ) );
                        moduleRun = true;
                    }
                }
            }
            /* External module */
            else if ( this.modInfo.ModType == ModuleType.MockPanelModule )
            {
                try
                {
                    // A missing program file raises no exception here. It falls through to the
                    // not-started message below.
                    if (File.Exists(this.modInfo.ApplicationPath))
                    {
                        Utility.Process.StartProcess(Path.GetFileName(this.modInfo.ApplicationPath),
                            this.modInfo.ApplicationPath, this.modInfo.CommandLine, 0);
                        moduleRun = true;
                    }
                }
                catch (Exception exc)
                {
                    String message = Properties.Resources.ModuleButtonNoStartMessage + this.modInfo.DisplayedName + Properties.Resources.ModuleButtonAtString + this.modInfo.ApplicationPath;
                    MessageBox.Show( message, Properties.Resources.ModuleButtonStartFailureCaption+ ". "+exc.Message);
                }
                
            }

            if ( !moduleRun )
            {
                String message = Properties.Resources.ModuleButtonNoStartMessage + this.modInfo.DisplayedName + Properties.Resources.ModuleButtonAtString + this.modInfo.ApplicationPath;
                MessageBox.Show( message, Properties.Resources.ModuleButtonStartFailureCaption );
                // Puts help back to the page that was in use before the attempt.
                HelpManager.HelpPage = hp;
            }
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ModuleButton
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "ModuleButton";
            this.ResumeLayout( false );
        }

        #endregion 
    }
}
