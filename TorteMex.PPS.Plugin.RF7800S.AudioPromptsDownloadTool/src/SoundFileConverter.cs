#region Using directives

using System;

#endregion Using directives

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// <para>
    /// Encapsulates the sound file conversion functionality.
    /// </para>
    /// </summary>
    public class SoundFileConverter
    {
        #region Fields

        private const int TESTSAMPLES = 8;

        #endregion Fields

        #region Methods

        #region Public Methods

        /// <summary>
        /// Converts a WAV (wave) file to a CVSD (encoded uint16) file.
        /// </summary>
        /// <param name="inFile">File name of input wave file.</param>
        /// <param name="outFile">File name of output CVSD file.</param>
        /// <param name="cvsdMode">
        /// Specifies whether the conversion uses standards-based IC-specific
        /// algorithm parameters or the proprietary algorithm parameters.
        /// </param>
        public void WaveToCvsd(string inFile, string outFile, 
            CvsdMode cvsdMode)
        {
            int nSamplesRead;
            int codeLength, i;
            // Eight samples are read per pass because each sample encodes to one bit, giving one
            // output byte per pass.
            int[] data = new int[TESTSAMPLES];
            long totalSamples = 0;
            
            totalSamples = 0;

            /* Create interface objects.*/
            WaveFile inputWaveFile = new WaveFile();
            inputWaveFile.Open(inFile, WaveOpenMode.WAVE_READ);

            CvsdFile outputCvsdFile = new CvsdFile();
            // The output is always created in MILSTD188133 mode, whatever cvsdMode is passed in.
            outputCvsdFile.Create(outFile, CvsdMode.MILSTD188133);
            /* Encode input file, 1 bit one sample */

            bool done = false;
            while (!done)
            {
                /* Input a few samples at a time from the wav file.*/
                nSamplesRead = inputWaveFile.Read(data);

                // A short read marks the last pass; a read of zero writes nothing, so no padding
                // byte is added when the sample count is a multiple of eight.
                if (nSamplesRead < data.Length)
                {
                    /* Reached EOF (expect nSamplesRead == 0).*/
                    done = true;
                    if (nSamplesRead == 0)
                    {
                        break;
                    }
                }

                totalSamples += nSamplesRead;
                codeLength = 0;

                for (i = 0; i < nSamplesRead; i++)
                {
                    // The sample is halved and put through the input band-pass filter before
                    // encoding, and the buffer slot is reused for the filtered value.
                    data[i] = outputCvsdFile.RunCvsdInputBpf((short)(data[i] >> 1));

                    /* Encode one sample.*/
                    ushort code = outputCvsdFile.Encode((short)data[i]);

                    //Builing Byte of 8 bits code in the form:
                    //xxxxxxx0 then shift in the encoded bits...
                    codeLength <<= 1;
                    // Bits are shifted in from the right, so the first sample ends up in the most
                    // significant bit of the byte.
                    codeLength |= code;
                }

                // Pad the remaining bits with alternating bits.
                for (; i < TESTSAMPLES; i++)
                {
                    codeLength <<= 1;
                    // Unread positions are filled from i % 2, so they alternate. For example,
                    // after 5 real bits, positions 5, 6 and 7 add the bits 1, 0, 1.
                    codeLength |= i % 2;
                }

                /* Writing the code to output file location.*/
                outputCvsdFile.Write((byte)codeLength);
            }

            /* Close interface objects.*/
            inputWaveFile.Close();
            outputCvsdFile.Close();

        }

        /// <summary>
        /// Converts a CVSD file to a WAV (wave) file.
        /// </summary>
        /// <param name="inFile">File name of input CVSD file.</param>
        /// <param name="outFile">File name of output wave file.</param>
        public void CvsdToWave(string inFile, string outFile)
        {
            // Each input byte decodes to eight 16-bit PCM samples, most significant bit first,
            // matching the order the encoder packs them in.
            int nBytesRead;
            int i;
            short[] decodeData = new short[TESTSAMPLES];
            int[] outputData = new int[TESTSAMPLES];

            byte encodedData = 0;

            CvsdFile inputCvsdFile = new CvsdFile();
            inputCvsdFile.Open(inFile);  // default input file type is CVSD

            WaveFile outputWaveFile = new WaveFile();
            outputWaveFile.FormatTag = 1;       /* PCM*/
            outputWaveFile.NChannels = 1;       /* Mono*/
            // The output format is fixed at 16 kHz, 16-bit mono: 16000 samples × 2 bytes gives
            // 32000 bytes per second, and 2 bytes per block.
            outputWaveFile.NSamplesPerSec = 16000;
            outputWaveFile.NAvgBytesPerSec = 32000;
            outputWaveFile.NBlockAlign = 2;
            outputWaveFile.NBitsPerSample = 16;
            outputWaveFile.Open(outFile, WaveOpenMode.WAVE_WRITE);

            /* Decode input file.*/

            bool done = false;
            while (!done)
            {
                /* Read in one byte at a time.*/
                nBytesRead = inputCvsdFile.Read(ref encodedData);
                if (nBytesRead < 1)
                {
                    /* Reached EOF.*/
                    done = true;
                    if (nBytesRead == 0)
                    {
                        break;
                    }
                }

                /* Decode one sample.*/
                for (i = 0; i < TESTSAMPLES; i++)
                {
                    // Decode is given the byte shifted right so the wanted bit is in the lowest
                    // position; the higher bits are left in place.
                    decodeData[i] = inputCvsdFile.Decode(Convert.ToUInt16(encodedData >> (7 - i)));
                    outputData[i] = inputCvsdFile.RunCvsdOutputLpf(decodeData[i]);
                }

                // All eight samples are written for every byte, including the alternating padding
                // bits the encoder added at the end.
                outputWaveFile.Write(outputData);
            }

            /* Close interface objects.*/
            inputCvsdFile.Close();
            outputWaveFile.Close();
        }

        #endregion Public Methods

        #endregion Methods
    }
}
