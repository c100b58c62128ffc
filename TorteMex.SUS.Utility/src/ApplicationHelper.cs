using System;
using System.IO;
using System.Reflection;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Where the SUS programs find their files: the program folder, the user's data and document
	/// folders, the schemas and the sample plans; and the software and schema versions shown on
	/// the status screens.
	/// </summary>
	public static class ApplicationHelper
	{
		private const string TorteMexDir = "Jalvelin RF Communications";
		private const string SusDir = "SUS";
		private const string SchemaDir = "Schemas";
		private const string SamplePlanDir = "Sample Plans";

		/// <summary>
		/// Name of the data types schema, appended to SchemaPath.
		/// </summary>
		public static readonly string DataTypesSchemaName = Path.DirectorySeparatorChar + "SPRDatatypes.xsd";

		/// <summary>
		/// Folder of the sound prompts below the program folder.
		/// </summary>
		public const string PromptsDirectory = "Prompts";

		public static string SoftwareVersion { get; set; }

		public static string SchemaVersion { get; set; }

		private static string applicationPath = null;

		/// <summary>
		/// The folder of this assembly, computed once.
		/// </summary>
		public static string ApplicationPath
		{
			get
			{
				if (applicationPath == null)
				{
					string codeBase = Assembly.GetExecutingAssembly().GetName().CodeBase;
					applicationPath = Path.GetDirectoryName(new Uri(codeBase).LocalPath);
				}
				return applicationPath;
			}
		}

		/// <summary>
		/// ApplicationData\Jalvelin RF Communications\SUS; not created here.
		/// </summary>
		public static string UserDataPath
		{
			get
			{
				return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), TorteMexDir), SusDir);
			}
		}

		/// <summary>
		/// The same two folders below the user's documents folder.
		/// </summary>
		public static string UserDocumentsPath
		{
			get
			{
				return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), TorteMexDir), SusDir);
			}
		}

		public static string SamplePlansPath
		{
			get { return Path.Combine(ApplicationPath, SamplePlanDir); }
		}

		/// <summary>
		/// Sample files are opened from and saved to the user's documents folder.
		/// </summary>
		public static string DefaultSampleDirectory
		{
			get { return UserDocumentsPath; }
		}

		public static string ProgramFilesx86Directory
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86); }
		}

		/// <summary>
		/// Leader and team radios read the same schema folder.
		/// </summary>
		public static string LeaderRadioSchemaPath
		{
			get { return Path.Combine(ApplicationPath, SchemaDir); }
		}

		public static string TeamRadioSchemaPath
		{
			get { return Path.Combine(ApplicationPath, SchemaDir); }
		}

		private static string schemaPath = null;

		/// <summary>
		/// The schema folder in use; the team radio's until one is set.
		/// </summary>
		public static string SchemaPath
		{
			get
			{
				if (schemaPath == null)
					schemaPath = TeamRadioSchemaPath;
				return schemaPath;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("SchemaPath");
				schemaPath = value;
			}
		}
	}
}
