using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Resources;
using System.Text;
using FillLoaderEngine;

namespace TorteMex.FillLoaderEngine
{
    /// <summary>
    /// Controls the external signing utility (sfspr.exe by default) used to sign files.
    /// </summary>
    public class DssController
    {
        
        /// <summary>
        /// Private so the class is used only through its static members.
        /// </summary>
        private DssController()
        {
        }

        #region Constants and member variables

        private const string SIGNED_EXTENSION = ".sgn";

        private const string SUB_DIRECTORY = "Assembly Cache";

        private static int s_timeout = 30 * 1000;

        private static string s_assemblyFileName = "sfspr.exe";

        /// <summary>
        /// ResourceManager instance for accessing application resources.
        /// </summary>
        private static ResourceManager s_resourceManager = global::FillLoaderEngine.Properties.Resources.ResourceManager;

        /// <summary>
        /// ResourceManager instance for instance members to use to access static application resources.
        /// </summary>
        protected ResourceManager resources;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the ResourceManager instance for accessing application resources.
        /// </summary>
        protected static ResourceManager ResourceManager
        {
            get { return s_resourceManager; }
        }

        /// <summary>
        /// Gets or sets the time in milliseconds to wait for signing to complete.
        /// </summary>
        public static int Timeout
        {
            get { return s_timeout; }
            set { s_timeout = value; }
        }

        /// <summary>
        /// Gets or sets the name of the assembly tool file to use. Default is sfspr.exe.
        /// </summary>
        public static string AssemblyFileName
        {
            get { return s_assemblyFileName; }
            set { s_assemblyFileName = value; }
        }

        #endregion

        #region Public methods
        
        /// <summary>
        /// Signs the specified source file to the specified destination file using the private and public keys specified.
        /// </summary>
        /// <remarks>
        /// The signing utility is <see cref="DssController.AssemblyFileName"/>, which is executed with the arguments: 
        /// <code>sfspr "sourceFile" "privateKeyFile" "publicKeyFile" -byteswap=no</code>
        /// </remarks>
        /// <exception cref="System.ArgumentNullException">
        /// One of the parameters passed in is null.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException">
        /// The file specified in sourceFile was not found or
        /// the signing utility, which should be in the Assembly Cache directory, was not found or
        /// the private key file specified in privateKeyFile was not found or
        /// the public key file specified in publicKeyFile was not found.
        /// </exception>
        /// <exception cref="System.TimeoutException">
        /// The operation could not be completed within the amount of time
        /// specified in <see cref="DssController.Timeout"/> msecs.
        /// </exception>
        public static void SignFile(string sourceFile, string destinationFile, string privateKeyFile, string publicKeyFile)
        {
            #region Check parameters
                        
            if ( null == sourceFile )
            {
                throw new ArgumentNullException("sourceFile");
            }

            if ( null == destinationFile )
            {
                throw new ArgumentNullException("destinationFile");
            }

            if ( null == privateKeyFile )
            {
                throw new ArgumentNullException("privateKeyFile");
            }

            if ( null == publicKeyFile )
            {
                throw new ArgumentNullException("publicKeyFile");
            }

            // does the source file exist?
            if ( false == File.Exists(sourceFile) )
            {
                throw new FileNotFoundException(ResourceManager.GetString("DssController_SignFileNotFound"), sourceFile);
            }
            sourceFile = Path.GetFullPath(sourceFile);

            // where is this assembly?

            Assembly a = Assembly.GetExecutingAssembly();
            // The signing utility is looked up in the "Assembly Cache" folder beside the parent of
            // this assembly's folder, so for an assembly in C:\App\bin the tool is expected in
            // C:\App\Assembly Cache.
            string programDirectory = new FileInfo(a.Location).Directory.Parent.FullName;

            programDirectory = Path.Combine(programDirectory, SUB_DIRECTORY);

            // This changes the working directory for the whole process, so relative key file paths
            // checked below, and relative paths passed to the tool, resolve against the tool
            // folder rather than the caller's directory.
            Environment.CurrentDirectory = programDirectory;

            // does the private key file exist?
            if ( !File.Exists(privateKeyFile) )
            {
                throw new FileNotFoundException(ResourceManager.GetString("DssController_PrivateKeyFileNotFound"), privateKeyFile);
            }

            // does the public key file exist?
            if ( !File.Exists(publicKeyFile) )
            {
                throw new FileNotFoundException(ResourceManager.GetString("DssController_PublicKeyFileNotFound"), publicKeyFile);
            }

            // does the signing utility exist?
            string signingUtility = Path.Combine(programDirectory, s_assemblyFileName);
            if ( !File.Exists(signingUtility) )
            {
                throw new FileNotFoundException(string.Format(ResourceManager.GetString("DssController_SigningUtilityNotFound"), s_assemblyFileName));
            }

            // clean up anything that may already be in the signed file name
            if ( File.Exists(sourceFile + SIGNED_EXTENSION) )
            {
                File.Delete(sourceFile + SIGNED_EXTENSION);
            }

            #endregion

            // Each path is wrapped in double quotes so paths containing spaces reach the tool as
            // single arguments.
            string procArgs = String.Format("\"{0}\" \"{1}\" \"{2}\" -byteswap=no", sourceFile, privateKeyFile, publicKeyFile);

                Process proc = new Process();
                proc.StartInfo.FileName = signingUtility;
                proc.StartInfo.Arguments = procArgs;
                proc.StartInfo.CreateNoWindow = true;
                // UseShellExecute must be false for CreateNoWindow to take effect and for FileName
                // to be run directly as an executable.
                proc.StartInfo.UseShellExecute = false;
                proc.Start();

                // Timeout is in milliseconds; the default 30 * 1000 waits 30 seconds before the
                // tool is treated as hung.
                if ( proc.WaitForExit(s_timeout) )
                {
                    // make sure the file exists

                    string signedFileName = sourceFile + SIGNED_EXTENSION;
                    // A clean exit is not taken as success: only the presence of the .sgn file
                    // counts, and the tool's exit code is never read.
                    if ( false == File.Exists(signedFileName) )
                    {
                        throw new Exception(ResourceManager.GetString("DssController_UnknownError"));
                    }
                    // yes, so move it to destinationFile
                    File.Move(signedFileName, destinationFile);
                }
                else
                {
                    // kill hung process
                    proc.Kill();
                    // let the caller know we timed out
                    throw new TimeoutException(ResourceManager.GetString("DssController_Timeout"));
                }            
            
        }

        #endregion
    }
}
