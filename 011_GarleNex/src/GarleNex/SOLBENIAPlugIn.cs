using System;
using System.IO;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using TorteMex.Utility.Log;

using Jalvelin.Utility.Config;

using TorteMex.SUS.Interfaces.SA;
using TorteMex.SUS.Interfaces;

namespace GarleNex
{
	/// <summary>
	/// Summary description for PlugIn_GarleNex.
	/// </summary>
	[ComVisible(false)]
	public class SOLBENIAPlugIn : ISusSAPlugIn
	{ 
		//Members
		public const string SOLBENIA_APP_IDENTIFIER = "Ground Force Tracker";

		protected const string SA_APP_NAME_CONFIG_ITEM_NAME = "DefaultSAAppName";
		protected const string SA_APP_PATH_CONFIG_ITEM = "Selected_SA_App_Path";

		/// <summary>
		/// Name passed to InstanceHelper; the constructor throws unless CheckInstance succeeds for
		/// this name, so only one plug-in object can be built at a time.
		/// </summary>
		protected const string STR_UNIQUE_NAME = "GFTT_7D01D34B-1852-7d4d-2F6F-567AC03320DC";
  		protected const string FILE_PREFIX = "file:///";
		protected const string CONFIG_FILE_SUFFIX = ".config";
		protected const string RESOURCE_SUFFIX = ".Resources.SOLBENIAResources";

		private Image m_Icon;

		private SAView TheView;

		private Situation TheSituation;

		private SARouter TheRoutingOffice = null;
		private string m_CurrentRadioRoleId = null;


		/// <summary>
		/// Static, so the init state is shared by every instance; Initialize, ReInitialize,
		/// Disconnect and Dispose all flip this one flag.
		/// </summary>
		private static bool m_bInit = false;

		protected ISPRSARadio m_Radio = null;

		// UI squirrlyness
		protected bool m_bUsingSOLBENIA = false;

		// Delegates
		protected event EventHandler PreferencesChanged;

		private string m_Name = "Positions";

		//Methods
		public SOLBENIAPlugIn()
		{
			// Since we are disabling the use of multiple instances of 
			// SOLBENIA, be sure to make that restriction loud and clear
			InstanceHelper helper = new InstanceHelper(STR_UNIQUE_NAME);

			// On failure no resources, router or preferences handler are set up; the constructor
			// throws instead.
			if (helper.CheckInstance())
			{
				//This will get our exe location
				string path = Assembly.GetExecutingAssembly().GetName().CodeBase;

				//Strip off file:///
				if (path.IndexOf(FILE_PREFIX) == 0)
					path = path.Remove(0, FILE_PREFIX.Length);
				// fullPath keeps the assembly file name so the ".config" check looks for "<dll
				// path>.config" beside the assembly.
				string fullPath = path;

				//Get the base path
				path = Path.GetDirectoryName(path);

				//Get the File name
				string fileName = Path.GetFileName(fullPath);

				//Check for config file
				if (File.Exists(fullPath + CONFIG_FILE_SUFFIX))
					AppConfig.Initialize();

				//Init the resource manager for this dll
				InitResourceMgr();

				//Load Resources from dll
				//Name
				m_Name = "Positions";

				//Icon
				m_Icon = (System.Drawing.Image) RM.GetObject("position_btn");

				// get a router instance
				TheRoutingOffice = new SARouter();

				// register to get notified of and apply any preferences changes we may receive
				PreferencesChanged += new EventHandler(PreferencesChangedCallback);
			}
			else
			{
				throw new Exception("Only one instance of the Ground Force Tracker plugin can exist at a time.");
			}
		}

		///<summary>
		///Adds the specified view to the list of views for the module.
		///</summary>
		///<param name="View">View to add.</param>
		public void AddView(ISAView View)
		{
		}

		public event EventHandler PreferencesModified;
		public static string GetUniqueRadioId(ISPRSARadio radio)
		{
			// Plain concatenation with no separator, so echelon "12" with role "3" and echelon "1"
			// with role "23" give the same ID.
			return radio.EchelonID + radio.RoleID;
		}

		public void PreferencesChangedCallback(object sender, EventArgs args)
		{
			if (PreferencesModified != null)
			{
				PreferencesModified(sender, args);
			}
		}

		public string Name
		{
			get{return m_Name;}
			set{m_Name = value;}
		}

		public Image Icon
		{
			get{return m_Icon;}
		}

		public UserControl Display
		{
			get
			{
				UserControl display = null;

				// Runs the full router scan and may start external apps on every read of Display;
				// it also sets m_bUsingSOLBENIA, which the branch below depends on.
				LaunchCurrentSAApp();

				//If SOLBENIA was selected return the SOLBENIA display
				if (m_bUsingSOLBENIA)
				{
					// TheView is only non-null here because LaunchCurrentSAApp has just run
					// LaunchSOLBENIA when SOLBENIA was routed and not yet running.
					TheView.RefreshSettings();
					display = TheView.MainDisplay;
				}
				else
				//if not, return a control that just displays tips.

					//Construct a ForwardingDisplayControl
					display = new ForwardingDisplayControl();

				return display;
			}
		}

		public UserControl Preferences
		{
			// A new control on each read, wired to the private PreferencesChanged event so edits
			// are passed on through PreferencesModified.
			get { return new PreferencesControl(PreferencesChanged); }
		}

		public MainMenu Menu
		{
			get
			{
				return new MainMenu();
			}
		}

		public string Version
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		public void Initialize(TorteMex.SUS.Interfaces.SA.ISPRSARadio radio)
		{
			//Dont just re-init from scratch
			if (!m_bInit)
			{
				// leave space for custom initialization code
				m_Radio = radio;

				// create a new Router instance if we don't already have one
				// VERY IMPORTANT TO DO THIS BEFORE setting up the situation, or any other SA components
				if (TheRoutingOffice == null)
				{
					TheRoutingOffice = new SARouter();
				}

				//Refresh the routing
				if (!TheRoutingOffice.Refresh(radio))
					MessageBox.Show(RM.GetString("PluginGatewayInitFailure") + "\r\n" + TheRoutingOffice.LastError);

				// Track the last Role ID we knew about. If the radio has changed and a Situation
				// already exists, the Situation is reset with the new ID. The unique ID for the
				// SOLBENIA instance is built from the radio's echelon and role IDs

				if (radio != null)
				{
					string UniqueRadioId = GetUniqueRadioId(radio);

					// If this isn't the same Radio as before, switch IDs and reset the Situation
					if (m_CurrentRadioRoleId != UniqueRadioId)
					{
						m_CurrentRadioRoleId = UniqueRadioId;
						// A Situation made later takes m_CurrentRadioRoleId in its constructor, so
						// only an existing one needs resetting here.
						if (TheSituation != null)
						{
							TheSituation.ResetSituation(UniqueRadioId);
						}
					}
				}
				else
				{
					// With no radio, fall back to the last saved self address, or "11111" when
					// none is stored.
					m_CurrentRadioRoleId = AppConfig.GetStringVal("LastSelfAddr", "11111");
				}

				// Set even when the refresh failed, so later Initialize calls skip all of this
				// until ReInitialize, Disconnect or Dispose clears it.
				m_bInit = true;
			}
		}

		public void ReInitialize()
		{
			//Dont just re-init from scratch
			if (m_bInit)
			{
				// Clearing the flag is what lets Initialize run again; it reuses the stored radio,
				// which may be null.
				m_bInit = false;
				Initialize(m_Radio);
				//Only reinit the view if we are using it
				if (m_bUsingSOLBENIA)
				{
					TheView.RefreshSettings();
				}
			}
		}

		public void Disconnect()
		{
			m_bInit = false;
			//This method is called when the radio disconnects (i.e. either shuts down or loses
			//power, at which point it cannot be reset without user intervention.  We want
			//to quit the server so we visibly indicate we have disconnected.
			Log.AppendLineToLog("SOLBENIA PlugIn notified of Disconnect");
			// Only the self address is deactivated; the router, Situation and view stay alive for
			// a later reconnect.
			if (TheSituation != null)
				TheSituation.DeActivateSelfAddr();
		}

		public void Dispose()
		{
			m_bInit = false;
			//Get rid of this object

			// Uninitialize the plug in. This call should disconnect from the meta-radio, and simulators
			if (TheRoutingOffice != null)
			{
				// The router is torn down first, before the Situation and view that depend on it.
				TheRoutingOffice.Uninitialize();
				TheRoutingOffice = null;
			}

			if (TheSituation != null)
			{
				TheSituation.Shutdown();
				TheSituation = null;
			}

			if (TheView != null)
			{
				TheView.Shutdown();
				TheView = null;
			}

			m_Radio = null;

			MapHandler.DisposeMaps();
		}

		public string PreferenceData
		{
			//These methods will Get and set the preference settings of the plugin, encoded in XML
			get
			{
				//Apply the preferences control first, so that it has
				//a chance to commit its settings to the AppConfig object
				PreferencesControl.Apply(this, new System.EventArgs());

				//Now it's safe to return the XML strings of data
				if (Jalvelin.Utility.Config.AppConfig.GetBoolVal("GenerateLog", false))
				{
					LogProvider.LogProviderSingleton.AppendTSLineToLog("Our Preference String " + AppConfig.XmlDoc.OuterXml);
				}

				// The getter reinitializes as a side effect, so each read of the preferences
				// re-runs routing setup when already initialized.
				ReInitialize();
				return AppConfig.XmlDoc.OuterXml;
			}


			set
			{
				// Replaces the whole configuration with the given XML; the log and debug settings
				// below are read from the new values.
				Jalvelin.Utility.Config.AppConfig.Initialize(value);

				if (Jalvelin.Utility.Config.AppConfig.GetBoolVal("GenerateLog", false))
				{
					LogProvider.LogProviderSingleton = new LogProvider(AppConfig.GetStringVal("SOLBENIALogPath", "SOLBENIA.log"), true);
				}

				bool debugMode = AppConfig.GetBoolVal("UseInternalComms", false);
				if (debugMode)
				{
					// With internal comms on, initialize without a radio so the saved self address
					// is used as the ID.
					Initialize(null);
				}
			}
		}

		protected void LaunchSOLBENIA()
		{
			//If we don't yet have a role ID (or it was not configured), 
			//then simply use the last known radio address
			if (!m_bInit)
			{
				// Before any Initialize call the role ID is unset, so the saved address (default
				// "11111") is used instead.
				m_CurrentRadioRoleId = Jalvelin.Utility.Config.AppConfig.GetStringVal("LastSelfAddr", "11111");
			}

			// create the Situation object that displays this Agency's view of the world
			TheSituation = new Situation(m_CurrentRadioRoleId);

			// Initialize all of the Application icons and the Main UI Display
			TheView = new SAView(TheSituation);

			// let the situation have a reference to the view
			TheSituation.View = TheView;
		}

		protected void KillSOLBENIA()
		{
		}

		protected bool SOLBENIAIsRunning()
		{
			return ((TheSituation != null) && (TheView != null));
		}

		protected void LaunchCurrentSAApp()
		{
			//Monitor what SA App we're using, and go from there

			// Scan the router config
			RouterManager rMgr = new RouterManager();
			ThirdPartyPrefsManager tppMgr = new ThirdPartyPrefsManager();
			// Reset on each scan, so SOLBENIA counts as in use only if some source or destination is
			// currently identified as "SOLBENIA".
			m_bUsingSOLBENIA = false;
			ThirdPartyConfigItem myConfig = null;

			foreach (RouterConfigItem ritm in rMgr.GetSources())
			{
				switch(ritm.Ident)
				{
					case "COT":
						myConfig = tppMgr.GetConfigItem(ritm.Name);
						// GetConfigItem's result is used without a null check; a COT or FII name
						// missing from the third-party preferences would throw here.
						if (myConfig.LocallyInstalled)
							LaunchExternalApp(myConfig.Path);
						break;
					case "FII":
						myConfig = tppMgr.GetConfigItem(ritm.Name);
						if (myConfig.LocallyInstalled)
							LaunchExternalApp(myConfig.Path);
						break;
					default:
						break;
				}

				if (ritm.Ident == "SOLBENIA")
				{
					m_bUsingSOLBENIA = true;
				}

				// scan dests for each source
				foreach (RouterConfigItem ditm in rMgr.GetDestinations(ritm.Name))
				{
					switch(ditm.Ident)
					{
						case "COT":
							myConfig = tppMgr.GetConfigItem(ditm.Name);
							if (myConfig.LocallyInstalled)
								LaunchExternalApp(myConfig.Path);
							break;
						case "FII":
							myConfig = tppMgr.GetConfigItem(ditm.Name);
							if (myConfig.LocallyInstalled)
								LaunchExternalApp(myConfig.Path);
							break;
						default:
							break;
					}
					
					if (ditm.Ident == "SOLBENIA")
					{
						m_bUsingSOLBENIA = true;
					}
				}
			}

			//If the selected app is SOLBENIA, start it.
			if (m_bUsingSOLBENIA)
			{
				// A running SOLBENIA is kept, not rebuilt, so its Situation keeps its state across
				// Display reads.
				if (!SOLBENIAIsRunning())
				{
					LaunchSOLBENIA();
				}
			}
			else
				KillSOLBENIA();
		}

		protected void LaunchExternalApp(string appPath)
		{
			// The process is started under its file name, e.g. "C:\\Apps\\sa.exe" gives "sa.exe".
			string appName = Path.GetFileName(appPath);

			Process.StartProcess(appName, appPath, 0u);
		}

		public static ILogProvider Log
		{
			get {return LogProvider.LogProviderSingleton;}
		}

		public static void LiveLogAppend(string s)
		{
		}

		// Resource manager
		public static ResourceManager RM
		{
			get
			{
				if (!RMInitialized)
				{
					// Derives the resource base name from the assembly name, whereas
					// InitResourceMgr uses a fixed name; whichever runs first decides which is
					// used.
					string resourcePath = typeof(SOLBENIAPlugIn).Assembly.GetName().Name + RESOURCE_SUFFIX;
					DllRM = new ResourceManager(resourcePath, typeof(SOLBENIAPlugIn).Assembly);

					RMInitialized = true;
				}
				return DllRM;
			}
		}

		// Signalling initialization
		public static void InitResourceMgr()
		{
			string resourcePath = "GarleNex.Resources.SOLBENIAResources";
			DllRM = new ResourceManager(resourcePath, typeof(SOLBENIAPlugIn).Assembly);

			RMInitialized = true;
		}
		
		private static bool RMInitialized = false;
		private static ResourceManager DllRM;

		// Fatal error handling
		public static void ReportFatality(string msg, string stack)
		{
			string caption = "Ground Force Tracker Plugin";
			string message = "A fatal internal error has occurred. The Plugin will now close.\r\n\r\n{0}\r\n\r\nDetails:\r\n{1}";
			
			string body = String.Format(message, msg, stack);

			MessageBox.Show(body, caption, MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);

			// Throws after the message box is closed, so callers never return normally from this
			// method.
			throw new Exception(stack);
		}
	}
}
