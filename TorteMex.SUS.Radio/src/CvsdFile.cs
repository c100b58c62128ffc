using System;
using System.IO;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Radio
{
    /// <summary>
    /// A raw CVSD sound file (no header, eight one-bit samples a byte) with the CVSD codec state:
    /// a leaky integrator whose step grows while the last three bits agree (syllabic companding,
    /// as in MIL-STD-188-113) and decays otherwise. Encoder and decoder run the same state, so a
    /// decoded file follows the encoded wave.
    /// </summary>
    public class CvsdFile
    {
        private const int MinStep = 10;
        private const int MaxStep = 1280;
        private const int SyllabicShift = 5;   // step time constant of about 32 samples (2 ms at 16 kHz)
        private const int LeakShift = 6;       // integrator leak of about 64 samples (4 ms at 16 kHz)
        private const int FilterShift = 2;     // one-pole low pass used by both filters

        private FileStream fileStream;

        private int estimate;
        private int step = MinStep;
        private int history;
        private int inputLowPass;
        private int inputDcLevel;
        private int outputLowPass;

        /// <param name="cvsdMode">The coding mode; this codec has the MIL-STD-188-113 one.</param>
        public void Create(string fileName, CvsdMode cvsdMode)
        {
            try
            {
                fileStream = File.Open(fileName, FileMode.Create, FileAccess.Write);
            }
            catch (Exception e)
            {
                throw new SoundManagerException(fileName, "CVSD file open for write error.", e);
            }
        }

        public void Open(string fileName)
        {
            try
            {
                fileStream = File.OpenRead(fileName);
            }
            catch (Exception e)
            {
                throw new SoundManagerException(fileName, "CVSD file open for read error.", e);
            }
        }

        public void Write(byte code)
        {
            fileStream.WriteByte(code);
        }

        /// <returns>1 when a byte was read, 0 at the end of the file.</returns>
        public int Read(ref byte code)
        {
            int value = fileStream.ReadByte();
            if (value < 0)
            {
                return 0;
            }
            code = (byte)value;
            return 1;
        }

        public void Close()
        {
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream = null;
            }
        }

        /// <summary>
        /// Band-limits an input sample: removes the DC level, then a one-pole low pass.
        /// </summary>
        public int RunCvsdInputBpf(short sample)
        {
            inputDcLevel += (sample - inputDcLevel) >> LeakShift;
            inputLowPass += ((sample - inputDcLevel) - inputLowPass) >> FilterShift;
            return inputLowPass;
        }

        /// <summary>
        /// Smooths a decoded sample with a one-pole low pass.
        /// </summary>
        public int RunCvsdOutputLpf(short sample)
        {
            outputLowPass += (sample - outputLowPass) >> FilterShift;
            return outputLowPass;
        }

        /// <returns>The code bit of the sample: 1 when it is at or above the running estimate.</returns>
        public ushort Encode(short sample)
        {
            ushort bit = (ushort)((sample >= estimate) ? 1 : 0);
            Update(bit);
            return bit;
        }

        /// <param name="code">The code bit in the lowest position.</param>
        /// <returns>The reconstructed sample.</returns>
        public short Decode(ushort code)
        {
            Update((ushort)(code & 1));
            return (short)estimate;
        }

        private void Update(ushort bit)
        {
            history = ((history << 1) | bit) & 0x7;
            if (history == 0 || history == 0x7)
            {
                step += (MaxStep - step) >> SyllabicShift;
            }
            else
            {
                step -= (step - MinStep) >> SyllabicShift;
            }

            estimate -= estimate >> LeakShift;
            estimate += (bit == 1) ? step : -step;
            estimate = Math.Max(short.MinValue, Math.Min(short.MaxValue, estimate));
        }
    }
}
