using System;
using System.IO;
using System.Resources;
using System.Diagnostics;
using System.Reflection;
using TorteMex.SUS.Communication.Properties;

namespace TorteMex.SUS.Communication
{
	/// <summary>
	/// Signs files by running an external signing utility.
	/// </summary>
	public class DssController
	{
		/// <summary>
		/// Milliseconds to wait for the signing process before it is killed.
		/// </summary>
		private static int s_timeout = 30000;
		private static string s_assemblyFileName = "sfspr.exe";
		private const string SIGNED_EXTENSION = ".sgn";
		private static ResourceManager s_resourceManager = Resources.ResourceManager;
		private const string SUB_DIRECTORY = "Assembly Cache";
		protected ResourceManager resources;

		private DssController() { }

		protected static ResourceManager ResourceManager
		{
			get { return s_resourceManager; }
		}

		/// <summary>
		/// Gets or sets the timeout for signing operation.
		/// </summary>
		public static int Timeout
		{
			get { return s_timeout; }
			set { s_timeout = value; }
		}

		/// <summary>
		/// Gets or sets the name of the file (including extension) to be used for signing.
		/// </summary>
		public static string AssemblyFileName
		{
			get { return s_assemblyFileName; }
			set { s_assemblyFileName = value; }
		}

		/// <summary>
		/// Signs the specified source file by using the specified private and public keys.
		/// </summary>
		/// <param name="sourceFile">The name of the file to sign.</param>
		/// <param name="destinationFile">The name of the file to create after signing.</param>
		/// <param name="privateKeyFile">The name of the private key file to use for signing.</param>
		/// <param name="publicKeyFile">The name of the public key file to use for signing.</param>
		public static void SignFile(String sourceFile, string destinationFile, String privateKeyFile,
		                            String publicKeyFile)
		{
			if (sourceFile == null)
			{
				throw new ArgumentNullException("sourceFile");
			}

			if (destinationFile == null)
			{
				throw new ArgumentNullException("destinationFile");
			}

			if (privateKeyFile == null)
			{
				throw new ArgumentNullException("privateKeyFile");
			}

			if (publicKeyFile == null)
			{
				throw new ArgumentNullException("publicKeyFile");
			}

			if (!File.Exists(sourceFile))
			{
				throw new FileNotFoundException(ResourceManager.GetString("DssController_SignFileNotFound"));
			}
			sourceFile = Path.GetFullPath(sourceFile);

			// CodeBase is a URI. After Path.GetDirectoryName it starts with "file:\" (or "file:"
			// before a '/' path) and that prefix has to come off before it can be used as a path.
			var currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);

			if(currentDirectory.StartsWith("file:\\"))
			{
				currentDirectory = currentDirectory.Substring("file:\\".Length);				
			}
			else if (currentDirectory.StartsWith("file:"))
			{
				// Where paths start with '/', the prefix is "file:" alone.
				currentDirectory = currentDirectory.Substring("file:".Length);
			}
			
			try
			{
				// Changes the process-wide working directory, so relative key file names below
				// resolve against the assembly folder. A failure is only logged, and the checks
				// continue against whatever directory is current.
				Directory.SetCurrentDirectory(currentDirectory);	
			}
			catch(Exception e)
			{
				Debug.WriteLine(e.Message);
			}

			if (!File.Exists(privateKeyFile))
			{
				throw new FileNotFoundException(ResourceManager.GetString("DssController_PrivateKeyFileNotFound"));
			}

			if (!File.Exists(publicKeyFile))
			{
				throw new FileNotFoundException(ResourceManager.GetString("DssController_PublicKeyFileNotFound"));
			}

			string signingUtilityFile = Path.Combine(currentDirectory, AssemblyFileName);
				
			if (!File.Exists(signingUtilityFile))
			{
				throw new FileNotFoundException(string.Format(ResourceManager.GetString("DssController_SigningUtilityNotFound"), s_assemblyFileName));
			}

			// The tool writes its result next to the source as source + ".sgn". A stale file there
			// would make a failed run look successful.
			if (File.Exists(sourceFile + SIGNED_EXTENSION))
			{
				File.Delete(sourceFile + SIGNED_EXTENSION);
			}

			// Source, private key and public key are passed quoted so paths with spaces survive.
			string argumentsString = String.Format("\"{0}\" \"{1}\" \"{2}\" -byteswap=no", sourceFile, privateKeyFile, publicKeyFile);
			Process process = new Process();
			process.StartInfo.FileName = signingUtilityFile;
			process.StartInfo.Arguments = argumentsString;
			process.StartInfo.UseShellExecute = false;
			process.Start();

			if (process.WaitForExit(s_timeout))
			{
				string signedFile = sourceFile + SIGNED_EXTENSION;
				// A clean exit with no .sgn file is reported as a signing failure. The exit code
				// is not checked.
				if (!File.Exists(signedFile))
				{
					throw new Exception(ResourceManager.GetString("DssController_UnknownError"));
				}
				// File.Move throws if destinationFile already exists.
				File.Move(signedFile, destinationFile);
			}
			else
			{
				// On timeout the tool is killed and any partial .sgn output is left in place.
				process.Kill();
				throw new TimeoutException(ResourceManager.GetString("DssController_Timeout"));
			}
		}

    }
}
