using System;
namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
    /// <summary>
    /// Data object encapsulating an LR1 firmware file
    /// </summary>
    public class FirmwareFile
    {
        /// <summary>
        /// Path to file
        /// </summary>
        private string m_filePath;

        /// <summary>
        /// File firware version object
        /// </summary>
        private FileFirmwareVersion m_version;

        /// <summary>
        /// Buffer containing file contents
        /// </summary>
        private byte[] m_fileBuffer;

        /// <summary>
        /// Constructor with souurce path and version
        /// </summary>
        /// <param name="filePath">Path to the firmware file</param>
        /// <param name="version">Version of the firmware file</param>
        public FirmwareFile(string filePath, FileFirmwareVersion version)
        {
            // A file path and a version are required from the start; the file contents are loaded
            // only when first needed.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("filePath");
            }
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            m_filePath = filePath;
            m_version = version;
            m_fileBuffer = null;
        }

        /// <summary>
        /// File path property
        /// </summary>
        public string FilePath
        {
            get { return m_filePath; }
            set 
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("FilePath");
                }
                if (value != m_filePath)
                {
                    m_fileBuffer = null;
                }
                m_filePath = value; 
            }
        }

        /// <summary>
        /// File version property
        /// </summary>
        public FileFirmwareVersion Version
        {
            get { return m_version; }
            set 
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Version");
                }
                m_version = value; 
            }
        }

        /// <summary>
        /// File buffer property
        /// </summary>
        /// <remarks>
        /// If the buffer hasn't yet been set, the file is read on first
        /// access; a null is returned if the file cannot be read
        /// </remarks>
        public byte[] FileBuffer
        {
            get 
            {
                // The file is read lazily on first access. If the read fails, the field stays
                // null, so every later access tries the file again.
                if (m_fileBuffer == null)
                {
                    m_fileBuffer = ReadFileIntoBuffer();
                }
                return m_fileBuffer; 
            }
            set 
            {
                // Null is rejected here so that assigning a buffer cannot be used to force a
                // reread from disk.
                if (value == null)
                {
                    throw new ArgumentNullException("FileBuffer");
                }
                m_fileBuffer = value; 
            }
        }

        /// <summary>
        /// Helper method encapsulating the task of reading
        /// the file into a byte buffer
        /// </summary>
        protected byte[] ReadFileIntoBuffer()
        {
            byte[] result = null;
            try
            {
                result = System.IO.File.ReadAllBytes(m_filePath);
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }
    }
}
