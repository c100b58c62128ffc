using System;
using System.Text;
using System.IO;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// Enum representing the mode to open a WAVE file.
    /// </summary>
    public enum WaveOpenMode
    {
        /// <summary>
        /// WAVE_READ Mode value. Used to read the contents of the WAVE file when it is opened.
        /// </summary>
        WAVE_READ,
        /// <summary>
        /// WAVE_WRITE Mode value. Used to write the contents of the WAVE file when it is opened.
        /// </summary>
        WAVE_WRITE
    }

    /// <summary>
    /// Class with capabilities to read and write PCM or G711 encoded WAVE files.
    /// It supports reading and writing of LSB first, monochannel WAVE files with either or 8 or 16 bits per sample.
    /// </summary>
    public class WaveFile
    {
        /// <summary>
        /// BinaryWriter.Write(char) emits each character as one UTF-8 byte, so these ASCII tags are
        /// written one byte per character, four bytes each, as the header expects.
        /// </summary>
        private const string RIFF_STR = "RIFF";
        private const string WAVE_STR = "WAVE";
        private const string FMT_STR  = "fmt ";
        private const string DATA_STR = "data";
        /// <summary>
        /// Size of the plain PCM fmt chunk body: format tag, channels, sample rate, byte rate,
        /// block align and bits per sample add up to 2+2+4+4+2+2 = 16 bytes.
        /// </summary>
        private const uint FMT_COUNT = 16;
        /// <summary>
        /// Byte offset of the RIFF size field, right after the four-byte "RIFF" tag.
        /// </summary>
        private const int  FILE_COUNT_OFFSET = 4;
        /// <summary>
        /// Byte offset of the data size field in a standard 44-byte header: 12 bytes of RIFF
        /// header, 8 bytes of fmt chunk header, 16 bytes of fmt body and the four-byte "data" tag,
        /// so 12+8+16+4 = 40.
        /// </summary>
        private const int  DATA_COUNT_OFFSET = 40;
        private const int BITS_PER_BYTE = 8;

        private WaveOpenMode    openMode;
        private ushort          formatTag;
        private ushort          nChannels;
        private uint            nSamplesPerSec;
        private uint            nAvgBytesPerSec;
        private ushort          nBlockAlign;
        private ushort          nBitsPerSample;
        private FileStream      fileStream;
        private string          fileNameStr;
        private int             fileCount;
        private int             dataCount;

        /// <summary>
        /// Format tag of the WAVE file
        /// </summary>
        public ushort FormatTag
        {
            get
            {
                return formatTag;
            }

            set
            {
                formatTag = value;
            }
        }

        /// <summary>
        /// Number of channels in the sample, i.e should always be 1 as we support only mono channel WAVE file
        /// </summary>
        public ushort NChannels
        {
            get
            {
                return nChannels;
            }

            set
            {
                nChannels = value;
            }
        }

        /// <summary>
        /// Number of samples per second.
        /// </summary>
        public uint NSamplesPerSec
        {
            get
            {
                return nSamplesPerSec;
            }

            set
            {
                nSamplesPerSec = value;
            }
        }

        /// <summary>
        /// NSamplesPerSecond * Number of bytes.
        /// </summary>
        public uint NAvgBytesPerSec
        {
            get
            {
                return nAvgBytesPerSec;
            }

            set
            {
                nAvgBytesPerSec = value;
            }
        }

        /// <summary>
        /// Block align value of the WAVE file.
        /// </summary>
        public ushort NBlockAlign
        {
            get
            {
                return nBlockAlign;
            }

            set
            {
                nBlockAlign = value;
            }
        }

        /// <summary>
        /// Number of bits per sample. Supported values are 8 and 16.
        /// </summary>
        public ushort NBitsPerSample
        {
            get
            {
                return nBitsPerSample;
            }

            set
            {
                nBitsPerSample = value;
            }
        }

        /// <summary>
        /// Open a WAVE file.
        /// </summary>
        /// <param name="fileName"> pathname of the immediate file </param>
        /// <param name="waveOpenMode">WAVE file read or write (WAVE_READ or WAVE_WRITE)</param>
        public void Open(string fileName, WaveOpenMode waveOpenMode)
        {
            openMode = waveOpenMode;

            if (openMode == WaveOpenMode.WAVE_WRITE)
            {
                // Open the file for write
                try
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }

                    fileStream = File.Open(fileName, FileMode.Create);

                    // 0x24 = 36 counts the header bytes after the RIFF size field: "WAVE" (4), the
                    // fmt chunk header and body (8+16) and the data chunk header (8). Close adds
                    // the data byte count to this.
                    fileCount = 0x24;       // includes the fmt chunk from
                    // Written as zero here and patched in Close, because the sample count is only
                    // known once writing has finished.
                    dataCount = 0;          // start with null data size - set later//

                    int i;
                    // Write the header
                    BinaryWriter binStm = new BinaryWriter(fileStream);

                    for (i = 0; i < RIFF_STR.Length; i++)
                    {
                        binStm.Write(RIFF_STR[i]);
                    }

                    // Provisional RIFF size. Close seeks back to FILE_COUNT_OFFSET and overwrites
                    // it, so the header layout must not change position.
                    binStm.Write(fileCount);

                    for (i = 0; i < WAVE_STR.Length; i++)
                    {
                        binStm.Write(WAVE_STR[i]);
                    }

                    for (i = 0; i < FMT_STR.Length; i++)
                    {
                        binStm.Write(FMT_STR[i]);
                    }

                    binStm.Write(FMT_COUNT);
                    // The format fields are taken from the properties as they stand, so they must
                    // be set before Open is called in write mode.
                    binStm.Write(FormatTag);
                    binStm.Write(NChannels);
                    binStm.Write(NSamplesPerSec);
                    binStm.Write(NAvgBytesPerSec);
                    binStm.Write(NBlockAlign);
                    binStm.Write(NBitsPerSample);

                    for (i = 0; i < DATA_STR.Length; i++)
                    {
                        binStm.Write(DATA_STR[i]);
                    }

                    binStm.Write(dataCount);
                }
                catch (Exception e)
                {
                    // Rethrow the exception with a message
                    throw new SoundManagerException(fileName, "Wave file open for write error.", e);
                }
            }
            else if (openMode == WaveOpenMode.WAVE_READ)
            {
                // Open the wave file
                try
                {
                    fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read);
                }
                catch (Exception oope)
                {
                    throw new SoundManagerException(fileName, "Wave file open for read error.", oope);
                }

                // Read the header
                try
                {
                    BinaryReader binStm = new BinaryReader(fileStream);
                    Int32 fileCountOffset = FILE_COUNT_OFFSET;
                    Int32 fmtOffset = 20;
                    Int32 dataCountOffset = DATA_COUNT_OFFSET;
                    // The first 64 bytes are enough to detect whether a "bext" chunk follows
                    // "WAVE" at offset 8, which decides where the fmt and data fields sit.
                    byte[] tmpBuffer = new byte[64];
                    int readCount = binStm.Read(tmpBuffer, 0, tmpBuffer.Length);
                    string strReadAudioFile = new string(Encoding.UTF8.GetChars(tmpBuffer, 0, readCount));
                    // With a broadcast extension chunk these fixed offsets are the starting
                    // defaults; the chunk walk below replaces them when fmt and data are found.
                    if (strReadAudioFile.IndexOf("WAVEbext") > 0)
                    {
                        fmtOffset = 640;
                        dataCountOffset = 660;
                    }

                    // Walk the chunks after the 12-byte RIFF header to locate fmt and data.
                    long chunkPos = 12;
                    while (chunkPos + 8 <= fileStream.Length)
                    {
                        fileStream.Seek(chunkPos, SeekOrigin.Begin);
                        string chunkId = Encoding.ASCII.GetString(binStm.ReadBytes(4));
                        uint chunkSize = binStm.ReadUInt32();
                        if (chunkId == FMT_STR)
                        {
                            fmtOffset = (int)chunkPos + 8;
                        }
                        else if (chunkId == DATA_STR)
                        {
                            dataCountOffset = (int)chunkPos + 4;
                            break;
                        }
                        chunkPos += 8 + chunkSize + (chunkSize & 1);
                    }

                    fileStream.Seek(fileCountOffset, SeekOrigin.Begin);
                    fileCount = binStm.ReadInt32();

                    fileStream.Seek(fmtOffset, SeekOrigin.Begin);
                    // Reads the fmt body in the same field order that Open writes it.
                    FormatTag = (ushort)binStm.ReadUInt16();
                    nChannels = (ushort)binStm.ReadUInt16();
                    nSamplesPerSec = (uint)binStm.ReadUInt32();
                    nAvgBytesPerSec = (uint)binStm.ReadUInt32();
                    nBlockAlign = binStm.ReadUInt16();
                    nBitsPerSample = binStm.ReadUInt16();

                    fileStream.Seek(dataCountOffset, SeekOrigin.Begin);
                    dataCount = binStm.ReadInt32();
                }
                catch (Exception rhe)
                {
                    throw new SoundManagerException(fileName, "Wave file has corrupt header.", rhe);
                }

                // These checks run only after the header has been parsed, so a file that is too
                // short fails with the corrupt-header message before it reaches them.
                if (nChannels != 1)
                {
                    throw new SoundManagerException(fileName, "Only mono input wav files supported.");
                }

                // Read always pulls Int16 values, so any sample width other than 16 bits is
                // rejected here.
                if (nBitsPerSample != 16)
                {
                    throw new SoundManagerException(fileName, "Only 16-bit input wav files are supported.");
                }
            }

            fileNameStr = fileName;
        }

        /// <summary>
        /// Close an opened WAVE file.
        /// </summary>
        public void Close()
        {
            // Close patches the header only in write mode. It relies on dataCount having been
            // accumulated by Write and on the stream still being seekable.
            if (openMode == WaveOpenMode.WAVE_WRITE)
            {
                BinaryWriter binStm = new BinaryWriter(fileStream);
                fileStream.Seek(DATA_COUNT_OFFSET, SeekOrigin.Begin);
                binStm.Write(dataCount);

                // The final RIFF size is 36 plus the data bytes. For example, 1000 16-bit samples
                // give 2000 + 36 = 2036.
                fileCount += dataCount;
                fileStream.Seek(FILE_COUNT_OFFSET, SeekOrigin.Begin);
                binStm.Write(fileCount);
            }

            if (fileStream != null)
            {
                fileStream.Close();
            }
        }

        /// <summary>
        /// Writes an audio sample to the WAVE file. This method assumes the WAVE file is opened and returns a count
        /// of successfully bytes written.
        /// </summary>
        /// <param name="data">Reference to an integer array</param>
        /// <returns> Integer value count of successfully written bytes. </returns>
        public int Write(int[] data)
        {
            int i;
            int count;              // write count
            int bytesPerSample;
            int returncount;

            // With 16-bit samples this is 2. It is the byte count added to dataCount for each
            // sample.
            bytesPerSample = nBitsPerSample / BITS_PER_BYTE;
            returncount = 0;

            if (openMode == WaveOpenMode.WAVE_WRITE)
            {
                BinaryWriter binStm = new BinaryWriter(fileStream);
                for (i = 0; i < data.Length; i++)
                {
                    // Each int is truncated to its low 8 or 16 bits and written as one or two
                    // bytes, according to nBitsPerSample.
                    if (bytesPerSample == 1)
                    {
                        binStm.Write((byte)data[i]);
                    }
                    else
                    {
                        binStm.Write((ushort)data[i]);
                    }
                }

                // dataCount grows by the byte size of the whole array, for example 160 samples at
                // 2 bytes each add 320.
                count = data.Length * bytesPerSample;
                dataCount += count;
                // The return value is 1 only when exactly one sample was written, and 0 otherwise,
                // including for longer arrays. It is not a byte count.
                if (count == bytesPerSample)
                {
                    returncount++;
                }
            }

            return returncount;
        }

        /// <summary>
        /// Reads an audio sample from the wav file. This method assumes the file has been opened
        /// and that data[] is large enough to hold count samples.
        /// </summary>
        /// <param name="data">reference to an integer array</param>
        /// <returns> Integer value count of successfully read bytes. </returns>
        public int Read(int[] data)
        {
            int i;
            bool readignore = false;
            int bytesPerSample = nBitsPerSample / BITS_PER_BYTE;
            int returncount = 0;

            if (openMode == WaveOpenMode.WAVE_READ)
            {
                // For 16-bit samples this is ~0xFFFF, the upper bits that are set when sign
                // extending.
                int extMask = ~((1 << (bytesPerSample * BITS_PER_BYTE)) - 1);
                // For 16-bit samples this is 0x8000, the sign bit of the sample.
                int mask = 1 << ((bytesPerSample * BITS_PER_BYTE) - 1);

                BinaryReader binStm = new BinaryReader(fileStream);
                // Reading stops at the first end of stream. Elements of data after that point keep
                // their previous contents.
                for (i = 0; i < data.Length && !readignore; i++)
                {
                    try
                    {
                        data[i] = binStm.ReadInt16();
                    }
                    catch (EndOfStreamException)
                    {
                        // End of file is not an error. It ends the loop, and the returned count
                        // tells how many samples were filled.
                        readignore = true;
                    }
                    catch (Exception e)
                    {
                        throw new SoundManagerException(fileStream.Name, "Wave file read error.", e);
                    }
                    finally
                    {
                        if (!readignore)
                        {
                            // ReadInt16 already yields a sign-extended int, so this step leaves
                            // the value unchanged for 16-bit data.
                            if ((data[i] & mask) > 0)
                            {
                                data[i] |= extMask;
                            }

                            // Counts samples read, not bytes.
                            returncount++;
                        }
                    }
                }
            }

            return returncount;
        }
    }
}
