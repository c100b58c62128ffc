#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

#endregion Using directives

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// <para>
    /// Enables actions to be performed on sound files.
    /// </para>
    /// </summary>
    public class SoundManager
    {
        #region Fields

        /// <summary>
        /// Both working directories live under the user data path, not beside the source wave
        /// files.
        /// </summary>
        private const string OUTPUT_DIR_NAME = "converted";
        private const string VERIFY_DIR_NAME = "verify";
        private const string WAV_EXTENSION = ".wav";
        private const string WAV_WILDCARD = "*" + WAV_EXTENSION;
        private const string CVD_EXTENSION = ".CVD";
        private const string CVD_WILDCARD = "*" + CVD_EXTENSION;
        private string waveDirectoryPath;
        private string outputDirectory;
        private List<SoundManagerException> soundManagerExceptionList;

        #endregion Fields

        #region Properties

        public List<string> ConvertedFiles { get; private set; }
        public List<SoundManagerException> SoundManagerExceptionList { get { return soundManagerExceptionList; } }

        #endregion Properties

        #region Methods

        #region Public Methods

        /// <summary>
        /// Constructs a sound manager that works with wave sounds in the
        /// specified directory. Creates a 'converted' directory as a holder
        /// for the CVSD encoded version of the wave files.
        /// </summary>
        /// <param name="inputWaveDirectoryPath"></param>
        public SoundManager(string inputWaveDirectoryPath)
        {
            waveDirectoryPath = inputWaveDirectoryPath;
            // The output directory is shared, so every SoundManager writes into the same
            // "converted" folder.
            outputDirectory = Path.Combine(ApplicationHelper.UserDataPath, OUTPUT_DIR_NAME);
            soundManagerExceptionList = new List<SoundManagerException>();
            soundManagerExceptionList.Clear();
            ConvertedFiles = new List<string>();
        }

        /// <summary>
        /// Converts each wave file in the directory established in the
        /// constructor. The encoded data is placed into a directory
        /// named 'converted'.
        /// </summary>
        public void ConvertAllWaveFiles()
        {
            // The list is reset even when the wave directory does not exist, so a missing
            // directory leaves it empty.
            ConvertedFiles.Clear();

            if (Directory.Exists(waveDirectoryPath))
            {
                // The folder is wiped first so that CVD files from a previous run are not picked
                // up later by verification or transfer.
                CleanupOutputDirectory();
                SoundFileConverter soundFileConverter = new SoundFileConverter();
                DirectoryInfo waveDirectory = new DirectoryInfo(waveDirectoryPath);
                foreach (FileInfo waveFile in waveDirectory.GetFiles(WAV_WILDCARD))
                {
                    string outFile = BuildOutputFilename(waveFile.Name);

                    try
                    {
                        // Only SoundManagerException is caught and collected; any other exception
                        // ends the whole batch.
                        soundFileConverter.WaveToCvsd(waveFile.FullName, 
                            outFile, CvsdMode.MILSTD188133);
                        ConvertedFiles.Add(outFile);
                    }
                    catch (SoundManagerException smEx)
                    {
                        soundManagerExceptionList.Add(smEx);
                    }
                }
            }
        }

        /// <summary>
        /// Converts each CVSD file that is found in the output directory
        /// into a wave file that is placed into the 'verify' sub-directory.
        /// </summary>
        public void ConvertAllCvsdFiles()
        {
            // This checks the wave directory, not the output directory, so a missing "converted"
            // folder makes GetFiles throw.
            if (Directory.Exists(waveDirectoryPath))
            {
                // The verify folder is recreated on each run so only this run's decoded files are
                // in it.
                DeleteVerifyDirectory();
                CreateVerifyDirectory();
                SoundFileConverter soundFileConverter = new SoundFileConverter();
                DirectoryInfo cvsdDirectory = new DirectoryInfo(outputDirectory);

                foreach (FileInfo cvsdFile in cvsdDirectory.GetFiles(CVD_WILDCARD))
                {
                    string outFile = BuildVerifyFilename(cvsdFile.Name);
                    try
                    {
                        soundFileConverter.CvsdToWave(cvsdFile.FullName, outFile);
                    }
                    catch (SoundManagerException smEx)
                    {
                        soundManagerExceptionList.Add(smEx);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the 'converted' and 'verify' directories/files
        /// used during conversion processing.
        /// </summary>
        public void DeleteTempSoundFiles()
        {
            // Clearing the error list here means errors collected earlier are lost once cleanup
            // runs.
            soundManagerExceptionList.Clear();
            DeleteOutputDirectory();
            DeleteVerifyDirectory();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Deletes the directory in the application data directory 
        /// that is named 'converted'.
        /// </summary>
        private void DeleteOutputDirectory()
        {
            DirectoryInfo outDir = new DirectoryInfo(outputDirectory);
            if (outDir.Exists)
            {
                outDir.Delete(true);
            }
        }

        /// <summary>
        /// Recreates the directory in the application data directory 
        /// that is named 'converted'.
        /// </summary>
        private void CleanupOutputDirectory()
        {
            DeleteOutputDirectory();
            if (!Directory.Exists(outputDirectory))
            {
                Directory.CreateDirectory(outputDirectory);
            }
        }

        /// <summary>
        /// Deletes the directory in the application data directory 
        /// that is named 'verify'.
        /// </summary>
        private void DeleteVerifyDirectory()
        {
            string verifyDirectory = Path.Combine(ApplicationHelper.UserDataPath, VERIFY_DIR_NAME);
            DirectoryInfo verDir = new DirectoryInfo(verifyDirectory);
            if (verDir.Exists)
            {
                verDir.Delete(true);
            }
        }

        /// <summary>
        /// Recreates the directory in the application data directory 
        /// that is named 'verify'.
        /// </summary>
        private void CreateVerifyDirectory()
        {
            string verifyDirectory = Path.Combine(ApplicationHelper.UserDataPath, VERIFY_DIR_NAME);
            DirectoryInfo verDir = new DirectoryInfo(verifyDirectory);
            verDir.Create();
        }

        private string BuildOutputFilename(string inFile)
        {
            string outFile = Path.Combine(outputDirectory, inFile);
            // Only the file's own extension is swapped, whatever its case; directory names are
            // left alone.
            return Path.ChangeExtension(outFile, CVD_EXTENSION);
        }

        private string BuildVerifyFilename(string inFile)
        {
            string outFile = Path.Combine(Path.Combine(ApplicationHelper.UserDataPath, VERIFY_DIR_NAME), inFile);
            // This removes the first ".CVD" in the full path, leaving the name with no extension.
            // IndexOf returns -1 when there is no match, and Remove then throws.
            return outFile.Remove(outFile.IndexOf(CVD_EXTENSION), CVD_EXTENSION.Length);
        }

        #endregion Private Methods

        #endregion Methods
    }
}
