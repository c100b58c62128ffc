using System;
using TorteMex.SUS.Interfaces.SA;
using System.Windows.Forms;
using System.Drawing;

namespace TorteMex.SUS.Interfaces
{
    /// <summary>
    /// A code standard which defines the user-defined PlugIn 
    /// module in the S.U.S. Architecture.  This functions as 
    /// a stand alone application which runs inside of the 
    /// S.U.S. main application.
    /// </summary>
    public interface ISusSAPlugIn
    {
        /// <summary>
        /// Fires when the preferences data is changed
        /// </summary>
        event EventHandler PreferencesModified;
        /// <summary>
        /// The name of this plug in, used to create a tab.
        /// This will be filled after the internal initialization 
        /// has completed.  Only use this after Initialize is called
        /// Maps to: APP_NAME
        /// </summary>
        string Name { get; set;}
        /// <summary>
        /// An icon for this application. This is optional, if no Icon is needed return NULL
        /// It will be added to the tabs name, and also in the desktop, possibly.
        /// Minimum height/width: 32 x 32
        /// Maximum height/width: 64 x 64
        /// Maps to: APP_ICON
        /// </summary>
        Image Icon { get; }
        /// <summary>
        /// This is the "main" display
        /// The main SUS display
        /// will create a new tab, and put this display
        /// on it.
        /// </summary>
        UserControl Display { get; }        
        /// <summary>
        /// The preferences page will be embedded into the preferences tab of 
        /// the SUS main GUI
        /// </summary>
        UserControl Preferences { get; }
        /// <summary>
        /// Preferences data.  This is an XML string which contains 
        /// all the preference information and can be sent between
        /// different applications.  If there is no preferences user control
        /// this will always be empty.
        /// </summary>
        string PreferenceData { get; set;}
        /// <summary>
        /// A main menu.  Add elements under this menu
        /// </summary>
        MainMenu Menu{ get;}
        /// <summary>
        /// Version number of the plug in
        /// </summary>
        string Version { get; }
        /// <summary>
        /// Called by the main SUSGUI.  Tells the plug in to
        /// connect to the radio, and do any initalizing needed
        /// THIS MUST CALL radio.initialize.
        /// If the main application crashes, other applications 
        /// may become unresponsive unless they clean up and release
        /// any communicaiton resources.
        /// </summary>
        /// <param name="radio">A preconfigured Radio</param>
        void Initialize(ISPRSARadio radio);
        /// <summary>
        /// Disconnect the radio, but keep the program open. This function
        /// is optional 
        /// </summary>
        /// <remarks>
        /// If the radio is to be shared between different plugins,
        /// this function should be the method to release communication
        /// resources but not dispose allocated memory
        /// </remarks>
        void Disconnect();
        /// <summary>
        /// Shut down the sub application and all communication connections.
        /// Dispose allocated resources
        /// </summary>
        void Dispose();

    }
}
