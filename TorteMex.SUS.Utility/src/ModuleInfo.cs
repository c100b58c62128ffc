using System;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Describes one tool module, with its launch path, arguments, icon, names, preferences and
	/// type.
	/// </summary>
	public class ModuleInfo : ICloneable
	{
		#region Public Properties
		/// <summary>
		/// Gets/Sets the Application Full Path.
		/// </summary>
		public string ApplicationPath
		{
			get { return applicationPath; }
			set { applicationPath = value; }
		}
		
		/// <summary>
		/// Gets/Sets the Command Line.
		/// </summary>
		public string CommandLine
		{
			get { return commandLine; }
			set { commandLine = value; }
		}
		
		/// <summary>
		/// Gets/Sets the Icon Path.
		/// </summary>
		public string IconPath
		{
			get { return iconPath; }
			set { iconPath = value; }
		}
		
		/// <summary>
		/// Gets/Sets the Name.
		/// </summary>
		public string ModuleName
		{
			get { return moduleName; }
			set { moduleName = value; }
		}
		
		/// <summary>
		/// Gets/Sets the Displayed Name.
		/// </summary>
		public string DisplayedName
		{
			get { return displayedName; }
			set { displayedName = value; }
		}
		
		/// <summary>
		/// Gets/Sets the Preference.
		/// </summary>
		public string Preferences
		{
			get { return preferences; }
			set { preferences = value; }
		}
		
		/// <summary>
		/// Gets/Sets the Module Type.
		/// </summary>
		public ModuleType ModType
		{
			get { return modType; }
			set { modType = value; }
		}
		
		/// <summary>
		/// Gets/Sets the Application Type.
		/// </summary>
		public ApplicationType AppType
		{
			get { return appType; }
			set { appType = value; }
		}
		#endregion
		#region Constructors/Destructors
		/// <summary>
		/// Default Constructor
		/// </summary>
		public ModuleInfo()
		{
			moduleName = string.Empty;
			applicationPath = string.Empty;
			iconPath = string.Empty;
			commandLine = string.Empty;
			displayedName = string.Empty;
			preferences = string.Empty;
			modType = ModuleType.MT_UNKNOWN;
			appType = ApplicationType.AT_UNKNOWN;
		}
		
		/// <summary>
		/// Standard constructor that includes all properties.
		/// </summary>
		public ModuleInfo(string moduleName, 
		                  string applicationPath, 
		                  string iconPath,
		                  string commandLine, 
		                  string displayedName, 
		                  string preferences, 
		                  ModuleType modType, 
		                  ApplicationType appType)
		{
			this.moduleName = moduleName;
			this.applicationPath = applicationPath;
			this.iconPath = iconPath;
			this.commandLine = commandLine;
			this.displayedName = displayedName;
			this.preferences = preferences;
			this.modType = modType;
			this.appType = appType;
		}
		#endregion
		#region ICloneable
		/// <summary>
		/// Strings are immutable and both types are value types, so copying the fields produces a
		/// fully independent copy.
		/// </summary>
		public object Clone()
		{
			return new ModuleInfo(moduleName, applicationPath, iconPath, commandLine, displayedName, preferences, modType, appType);
		}
		
		#endregion
		#region Member Variables
		private string applicationPath;
		private string commandLine;
		private string iconPath;
		private string moduleName;
		private string displayedName;
		private string preferences;
		private ModuleType modType;
		private ApplicationType appType;
		#endregion
	}
}
