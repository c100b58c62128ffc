/*
 * Encodes wave samples to CVSD bytes and decodes CVSD bytes back to wave samples, eight samples to
 * a byte. WaveToCvsd reads the wave file eight samples at a time, halves and band-pass filters
 * each sample, encodes it to one bit and shifts the bits into a byte with the earliest sample
 * highest. CvsdToWave takes each byte's bits from the most significant down, decodes and low-pass
 * filters each bit and writes eight samples. Both methods close their two files in a finally
 * block, whether the loop ends or throws.
 */
using System;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Radio
{
    /// <summary>
    /// Converts 16-bit mono wave files to the radio's CVSD sound format (one bit a sample, eight
    /// samples a byte, first sample in the most significant bit) and back.
    /// </summary>
    public class SoundFileConverter
    {
        /// <summary>
        /// Samples in one CVSD byte; it sizes the sample buffers and sets how many bits are shifted
        /// into or out of each byte.
        /// </summary>
        private const int TestSamples = 8;

        public void WaveToCvsd(string inFile, string outFile, CvsdMode cvsdMode)
        {
            int[] data = new int[TestSamples];

            WaveFile inputWaveFile = new WaveFile();
            inputWaveFile.Open(inFile, WaveOpenMode.WaveRead);

            CvsdFile outputCvsdFile = new CvsdFile();
            // The radio plays MIL-STD-188-113 CVSD only, so that mode is used whatever is asked.
            outputCvsdFile.Create(outFile, CvsdMode.MilStd188113);

            try
            {
                bool done = false;
                while (!done)
                {
                    // Fewer than eight samples marks the end of the file: that frame is still
                    // written, then the loop stops. Zero samples writes nothing, so a file of
                    // exactly 16 samples gives two bytes.
                    int samplesRead = inputWaveFile.Read(data);
                    if (samplesRead < data.Length)
                    {
                        done = true;
                        if (samplesRead == 0)
                        {
                            break;
                        }
                    }

                    int code = 0;
                    int i;
                    for (i = 0; i < samplesRead; i++)
                    {
                        short filtered = (short)outputCvsdFile.RunCvsdInputBpf((short)(data[i] >> 1));
                        code = (code << 1) | outputCvsdFile.Encode(filtered);
                    }

                    // A short last frame is padded with alternating bits.
                    for (; i < TestSamples; i++)
                    {
                        // With five samples read, i runs from 5 to 7 and appends the bits 1, 0, 1
                        // below the five coded bits.
                        code = (code << 1) | (i % 2);
                    }

                    outputCvsdFile.Write((byte)code);
                }
            }
            finally
            {
                inputWaveFile.Close();
                outputCvsdFile.Close();
            }
        }

        public void CvsdToWave(string inFile, string outFile)
        {
            int[] outputData = new int[TestSamples];
            byte encodedData = 0;

            CvsdFile inputCvsdFile = new CvsdFile();
            inputCvsdFile.Open(inFile);

            // 16 kHz, 16-bit mono PCM.
            WaveFile outputWaveFile = new WaveFile();
            outputWaveFile.FormatTag = 1;
            outputWaveFile.NChannels = 1;
            outputWaveFile.NSamplesPerSec = 16000;
            outputWaveFile.NAvgBytesPerSec = 32000;
            outputWaveFile.NBlockAlign = 2;
            outputWaveFile.NBitsPerSample = 16;
            outputWaveFile.Open(outFile, WaveOpenMode.WaveWrite);

            try
            {
                while (inputCvsdFile.Read(ref encodedData) == 1)
                {
                    for (int i = 0; i < TestSamples; i++)
                    {
                        // Bit i counts from the top: for the byte 10000001 the first and eighth
                        // samples decode a 1 bit and the rest decode a 0.
                        short decoded = inputCvsdFile.Decode((ushort)((encodedData >> (7 - i)) & 1));
                        outputData[i] = inputCvsdFile.RunCvsdOutputLpf(decoded);
                    }
                    outputWaveFile.Write(outputData);
                }
            }
            finally
            {
                inputCvsdFile.Close();
                outputWaveFile.Close();
            }
        }
    }
}
