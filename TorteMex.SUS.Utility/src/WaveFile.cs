using System;
using System.IO;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Reads and writes wave files.
	/// </summary>
	public class WaveFile
	{
		// Chunk ID's.
		private const string RiffString = "RIFF";
		private const string WaveString = "WAVE";
		private const string FmtString = "fmt ";
		private const string DataString = "data";

		// Constants.
		private const uint FmtCount = 16;
		/// <summary>
		/// Byte position of the RIFF size field, just after the four-byte "RIFF" tag.
		/// </summary>
		private const int FileCountOffset = 4;
		/// <summary>
		/// 12 bytes of RIFF header, 8 of fmt chunk header, 16 of fmt body and the 4-byte "data" tag
		/// give 40, where the data size field sits.
		/// </summary>
		private const int DataCountOffset = 40;
		private const int BitsPerByte = 8;

		// Properties.
		private WaveOpenMode openMode;
		private ushort formatTag;
		private ushort nChannels;
		private uint nSamplesPerSec;
		private uint nAvgBytesPerSec;
		private ushort nBlockAlign;
		private ushort nBitsPerSample;
		private FileStream fileStream;
		private string fileNameStr;
		private int fileCount;
		private int dataCount;

		// Read/Write properties.
		public ushort FormatTag
		{
			get
			{
				return formatTag;
			}
			set
			{
				this.formatTag = value;
			}
		}
		public ushort NChannels
		{
			get
			{
				return nChannels;
			}
			set
			{
				this.nChannels = value;
			}
		}
		public uint NSamplesPerSec
		{
			get
			{
				return nSamplesPerSec;
			}
			set
			{
				this.nSamplesPerSec = value;
			}
		}
		public uint NAvgBytesPerSec
		{
			get
			{
				return nAvgBytesPerSec;
			}
			set
			{
				this.nAvgBytesPerSec = value;
			}
		}
		public ushort NBlockAlign
		{
			get
			{
				return nBlockAlign;
			}
			set
			{
				this.nBlockAlign = value;
			}
		}
		public ushort NBitsPerSample
		{
			get
			{
				return nBitsPerSample;
			}
			set
			{
				this.nBitsPerSample = value;
			}
		}

		#region Open function

		/// <summary>
		/// Opens wave file for reading or writing and reads/writes wave file header.
		/// </summary>
		/// <param name="fileName">The name of the file to open.</param>
		/// <param name="waveOpenMode">The WavewOpenMode of the file to open.</param>
		public void Open(string fileName, WaveOpenMode waveOpenMode)
		{
			// Set open mode.
			openMode = waveOpenMode;
			if (openMode == WaveOpenMode.WaveWrite)
			{
				try
				{
					// Open wave file for writing.
					if (File.Exists(fileName))
					{
						File.Delete(fileName);
					}
					fileStream = File.Open(fileName, FileMode.Create);

					// Initialize conunts.
					fileCount = 36;
					dataCount = 0;

					// Write header contents.
					BinaryWriter binaryWriter = new BinaryWriter(fileStream);

					// Write RIFF signature.
					for (int i = 0 ; i < RiffString.Length ; i++)
					{
						// Writing single chars emits one byte each only because the tag letters
						// are ASCII.
						binaryWriter.Write(RiffString[i]);
					}

					// Write file count.
					binaryWriter.Write(fileCount);

					// Write WAVE signature.
					for (int i = 0 ; i < WaveString.Length ; i++)
					{
						binaryWriter.Write(WaveString[i]);
					}

					// Write fmt signature.
					for (int i = 0 ; i < FmtString.Length ; i++)
					{
						binaryWriter.Write(FmtString[i]);
					}

					// Write format chunk count.
					binaryWriter.Write(FmtCount);

					// Write format tag.
					binaryWriter.Write((ushort)FormatTag);

					// Write number of channels.
					binaryWriter.Write((ushort)NChannels);

					// Write number of samples per second.
					binaryWriter.Write((uint)NSamplesPerSec);

					// Write average bytes per second.
					binaryWriter.Write((uint)NAvgBytesPerSec);

					// Write number of bytes per sample.
					binaryWriter.Write((ushort)NBlockAlign);

					// Write number of bits per sample.
					binaryWriter.Write((ushort)NBitsPerSample);

					// Write data signature.
					for (int i = 0 ; i < DataString.Length ; i++)
					{
						binaryWriter.Write(DataString[i]);
					}

					// Write data chunk count.
					binaryWriter.Write(dataCount);
				}
				catch (Exception e)
				{
					// Open file failed.
					throw new SoundManagerException(fileName, "Wave file open for write error.", e);
				}
			}
			else if (openMode == WaveOpenMode.WaveRead)
			{
				try
				{
					// Open the file for reading.
					fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read);
				}
				catch (Exception e)
				{
					// Open file failed.
					throw new SoundManagerException(fileName, "Wave file open for read error.", e);
				}
				try
				{
					BinaryReader binaryReader = new BinaryReader(fileStream);

					// Initialize seek pointers.
					int fileCountOffset = FileCountOffset;
					// 12 bytes of RIFF header plus 8 bytes of fmt chunk header put the format
					// fields at 20.
					int formatOffset = 20;
					int dataCountOffset = DataCountOffset;

					// Read at least some xtra bytes at beginning of file - attempt to load WAVE file
					// header.
					byte[] inBuffer = new byte[64];
					int bytesRead = binaryReader.Read(inBuffer, 0, inBuffer.Length);

					// buffer into string.
					string waveHeaderStr = new string(System.Text.Encoding.UTF8.GetChars(inBuffer, 0, bytesRead));

					// Does the header contain a 'bext' (broadcast wave header extension)?
					if (waveHeaderStr.IndexOf("WAVEbext") > 0)
					{
						// With a bext chunk these fixed positions are the starting defaults; the
						// chunk walk below replaces them when fmt and data chunks are found.
						formatOffset = 640;
						dataCountOffset = 660;
					}

					// Walk the chunks after the 12-byte RIFF header to locate fmt and data.
					long chunkPos = 12;
					while (chunkPos + 8 <= fileStream.Length)
					{
						fileStream.Seek(chunkPos, SeekOrigin.Begin);
						string chunkId = System.Text.Encoding.ASCII.GetString(binaryReader.ReadBytes(4));
						uint chunkSize = binaryReader.ReadUInt32();
						if (chunkId == FmtString)
						{
							formatOffset = (int)chunkPos + 8;
						}
						else if (chunkId == DataString)
						{
							dataCountOffset = (int)chunkPos + 4;
							break;
						}
						chunkPos += 8 + chunkSize + (chunkSize & 1);
					}

					// Read file count.
					fileStream.Seek(fileCountOffset, SeekOrigin.Begin);
					fileCount = binaryReader.ReadInt32();

					// Read in format bytes.
					fileStream.Seek(formatOffset, SeekOrigin.Begin);
					FormatTag = (ushort)binaryReader.ReadUInt16();
					nChannels = (ushort)binaryReader.ReadUInt16();
					nSamplesPerSec = (uint)binaryReader.ReadUInt32();
					nAvgBytesPerSec = (uint)binaryReader.ReadUInt32();
					nBlockAlign = (ushort)binaryReader.ReadUInt16();
					nBitsPerSample = (ushort)binaryReader.ReadUInt16();

					// Read data count.
					fileStream.Seek(dataCountOffset, SeekOrigin.Begin);
					dataCount = binaryReader.ReadInt32();
				}
				catch (Exception e)
				{
					// Read file error.
					throw new SoundManagerException(fileName, "Wave file has corrupt header.", e);
				}
				// Checked only after the header has been parsed, so a corrupt header is reported
				// first.
				if (nChannels != 1)
				{
					throw new SoundManagerException(fileName, "Only mono input wav files supported.");
				}
				if (nBitsPerSample != 16)
				{
					throw new SoundManagerException(fileName, "Only 16-bit input wav files are supported.");
				}
			}

			// Set file name.
			fileNameStr = fileName;
		}
		#endregion

		#region Close function

		/// <summary>
		/// Closes the wave file.
		/// </summary>
		public void Close()
		{
			if (openMode == WaveOpenMode.WaveWrite)
			{
				// Save file and data tokens.
				BinaryWriter binWriter = new BinaryWriter(fileStream);
				// The data size is patched first because fileCount needs the final dataCount added
				// before it is written.
				fileStream.Seek(DataCountOffset, SeekOrigin.Begin);
				binWriter.Write(dataCount);
				fileCount += dataCount;
				fileStream.Seek(FileCountOffset, SeekOrigin.Begin);
				binWriter.Write(fileCount);
			}

			// Close the stream if there is one.
			if (fileStream != null)
			{
				// In write mode the header patch above runs before this null check, so Close
				// without a successful Open fails there.
				fileStream.Close();
			}
		}
		#endregion

		#region Write function

		/// <summary>
		/// Writes a frame of data to the wav file stream.
		/// </summary>
		/// <param name="data">The frame of data to write.</param>
		public int Write(int[] data)
		{
			// Write sound data to file only if open for writing.
			int times = 0;

			// Determine number of bytes per sample.
			int bitsProBytes = nBitsPerSample / BitsPerByte;

			// Write data is open for writing.
			if (openMode == WaveOpenMode.WaveWrite)
			{
				// Write the data.
				BinaryWriter binWriter = new BinaryWriter(fileStream);
				for (int i = 0 ; i < data.Length ; i++)
				{
					// The cast keeps the low 8 or 16 bits, as nBitsPerSample says, so -1 is
					// written as 0xFFFF in 16 bits and values outside the range wrap.
					if (bitsProBytes == 1)
					{
						binWriter.Write((byte)data[i]);
					}
					else
					{
						binWriter.Write((UInt16)data[i]);
					}
				}

				//==============================================
				// Update the wave file datafile count.
				//==============================================
				int bytesWritten = data.Length * bitsProBytes;
				dataCount += bytesWritten;
				if (bytesWritten == bitsProBytes) times++;
			}

			// Return number of times wrote a sample.
			return times;
		}
		#endregion

		#region Read function

		/// <summary>
		/// Reads a frame of data from the wav file stream.
		/// </summary>
		/// <param name="data">The frame of data to read.</param>
		public int Read(int[] data)
		{
			int i;

			// Determine number of bytes per sample.
			int bitsProBytes = nBitsPerSample / BitsPerByte;

			int times = 0;

			if (openMode == WaveOpenMode.WaveRead)
			{
				// For 16 bits the mask is ~0xFFFF, the bits set when sign extending a negative
				// sample.
				int mask = ~((1 << bitsProBytes * BitsPerByte) - 1);
				BinaryReader binReader = new BinaryReader(fileStream);

				bool eofFlag = false;
				// The loop stops at end of stream. Array slots past the last sample read keep
				// their old values.
				for (i = 0 ; i < data.Length && !eofFlag ; i++)
				{
					try
					{
						data[i] = binReader.ReadInt16();
					}
					catch (System.IO.EndOfStreamException)
					{
						// End of stream is not an error. The short count in times tells the caller
						// how many samples were filled.
						eofFlag = true;
					}
					catch (Exception e)
					{
						throw new SoundManagerException(fileStream.Name, "Wave file read error.", e);
					}
					finally
					{
						if (eofFlag == false)
						{
							// Sign extend 16-bit data to integer.
							if ((data[i] & (128 << (bitsProBytes - 1) * BitsPerByte)) != 0)
							{
								data[i] |= mask;
							}
							times++;
						}
					}
				}
			}
			return times;
		}
		#endregion
	}
}
