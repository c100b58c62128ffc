/*
 * Checks radio-side helpers without a radio. SoundManager turns wave files into CVSD and back, and
 * WaveFile reads a wave that has extra chunks. RoleResponse parses a role document, and a
 * RadioDetector subclass is fed hand-built device-change messages through its WndProc. WriteWave
 * writes canonical 16-bit PCM at 16000 Hz, and Tone supplies a 400 Hz sine to put in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Xml;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;
using Xunit;

namespace TorteMex.Tests.SUS.Radio
{
    public class RadioTests
    {
        /// <summary>
        /// Writes a 44-byte PCM header, then the samples. The RIFF size 36 + 2n counts "WAVE", the
        /// 24-byte fmt chunk and the 8-byte data header. The byte rate is 16000 Hz × 2 bytes ×
        /// channels. Samples are written as given, so a stereo file of 1600 samples holds 800
        /// frames.
        /// </summary>
        private static void WriteWave(string path, short channels, short[] samples)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF".ToCharArray()); writer.Write(36 + samples.Length * 2);
                writer.Write("WAVEfmt ".ToCharArray()); writer.Write(16);
                writer.Write((short)1); writer.Write(channels); writer.Write(16000); writer.Write(32000 * channels);
                writer.Write((short)(2 * channels)); writer.Write((short)16);
                writer.Write("data".ToCharArray()); writer.Write(samples.Length * 2);
                foreach (short sample in samples) writer.Write(sample);
            }
        }

        private static short[] Tone(int count)
        {
            short[] samples = new short[count];
            // 400 Hz at 16000 samples a second gives 40 samples per cycle, so Tone(1600) lasts 0.1
            // s and holds 40 whole cycles. The amplitude of 12000 stays well below 32767.
            for (int i = 0; i < count; i++) samples[i] = (short)(12000 * Math.Sin(2 * Math.PI * 400 * i / 16000.0));
            return samples;
        }

        [Fact]
        public void SoundManagerConvertsWavesToCvsdThatDecodesToTheSameTone()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sus-sounds-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            short[] tone = Tone(1600);
            WriteWave(Path.Combine(folder, "12 beep.wav"), 1, tone);
            // The same samples in a stereo file are expected not to convert, and to land in
            // SoundManagerExceptionList instead.
            WriteWave(Path.Combine(folder, "13 stereo.wav"), 2, tone);

            SoundManager soundManager = new SoundManager(folder);
            try
            {
                soundManager.ConvertAllWaveFiles();
                Assert.Equal(1, soundManager.ConvertedFiles.Count);
                // CVSD stores one bit per sample, so 1600 samples give 200 bytes.
                Assert.Equal(1600 / 8, new FileInfo(soundManager.ConvertedFiles[0]).Length);
                Assert.EndsWith("13 stereo.wav", Assert.Single(soundManager.SoundManagerExceptionList).FileName);

                // The check converts back to a wave in the verify folder, named without an extension.
                soundManager.ConvertAllCvsdFiles();
                WaveFile decoded = new WaveFile();
                decoded.Open(Path.Combine(Path.Combine(ApplicationHelper.UserDataPath, "verify"), "12 beep"), WaveOpenMode.WaveRead);
                int[] samples = new int[1600];
                Assert.Equal(1600, decoded.Read(samples));
                decoded.Close();

                // After the first 200 samples the decoded wave follows the tone (a few samples late).
                double best = 0;
                for (int lag = 0; lag < 16; lag++)
                {
                    double product = 0, toneEnergy = 0, decodedEnergy = 0;
                    // The window 200–1499 plus a lag of at most 15 reaches index 1514, still
                    // inside the 1600-sample array.
                    for (int i = 200; i < 1500; i++)
                    {
                        product += tone[i] * (double)samples[i + lag];
                        toneEnergy += tone[i] * (double)tone[i];
                        decodedEnergy += samples[i + lag] * (double)samples[i + lag];
                    }
                    best = Math.Max(best, product / Math.Sqrt(toneEnergy * decodedEnergy));
                }
                Assert.True(best > 0.9, "correlation " + best);
            }
            finally
            {
                // Cleanup runs even when an assert throws, and the temp folder is removed with
                // everything left in it.
                soundManager.DeleteTempSoundFiles();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void WaveFileReadsTheSamplesOfAWaveWithALongerFmtChunkAndAListChunk()
        {
            string path = Path.Combine(Path.GetTempPath(), "sus-wave-" + Guid.NewGuid().ToString("N") + ".wav");
            short[] tone = Tone(160);
            // As sound editors write it: an 18-byte fmt chunk and a LIST chunk before the data.
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                // RIFF size 50 + data: "WAVE" is 4 bytes, the fmt header and body 8 + 18, the LIST
                // header and body 8 + 4, and the data header 8.
                writer.Write("RIFF".ToCharArray()); writer.Write(50 + tone.Length * 2);
                writer.Write("WAVEfmt ".ToCharArray()); writer.Write(18);
                writer.Write((short)1); writer.Write((short)1); writer.Write(16000); writer.Write(32000);
                // The last short is the fmt extension size, 0 here. It makes the chunk 18 bytes
                // instead of 16.
                writer.Write((short)2); writer.Write((short)16); writer.Write((short)0);
                writer.Write("LIST".ToCharArray()); writer.Write(4); writer.Write("INFO".ToCharArray());
                writer.Write("data".ToCharArray()); writer.Write(tone.Length * 2);
                foreach (short sample in tone) writer.Write(sample);
            }
            try
            {
                WaveFile wave = new WaveFile();
                wave.Open(path, WaveOpenMode.WaveRead);
                int[] samples = new int[tone.Length];
                Assert.Equal(tone.Length, wave.Read(samples));
                wave.Close();
                // The samples must come back unchanged, only widened to int. That shows the reader
                // skipped exactly the extra fmt bytes and the LIST chunk.
                Assert.Equal(Array.ConvertAll(tone, sample => (int)sample), samples);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RoleResponseReadsIdsAndTheLeaderNetworking()
        {
            XmlDocument role = new XmlDocument();
            // The C# literal "E\\1" is the text E\1, and the assert below checks that the
            // backslash survives unchanged.
            role.LoadXml("<role><id name=\"R1\"/><echelon id=\"E\\1\"/><config-id name=\"C7\"/>" +
                         "<leader-networking><spr-ndis address=\"10.0.0.1\"/><ethernet address=\"10.0.1.1\"/>" +
                         "<route destination=\"10.1.0.0\"/><route destination=\"10.2.0.0\"/></leader-networking></role>");

            RoleResponse response = new RoleResponse(role);
            Assert.True(response.IsValid());
            Assert.Equal(new[] { "R1", "E\\1", "C7" }, new[] { response.RoleId, response.EchelonId, response.ConfigId });
            Assert.True(response.LeaderNetworkingNodeExists);
            Assert.Equal("10.0.0.1", response.SprNdisAddress.Element.GetAttribute("address"));
            // The role has no ppp element, yet PppAddress is still an object; only its Element is
            // null.
            Assert.Null(response.PppAddress.Element);
            Assert.Equal(2, response.Routes.Count);

            XmlDocument other = new XmlDocument();
            other.LoadXml("<fill/>");
            Assert.False(new RoleResponse(other).IsValid());
        }

        /// <summary>
        /// Subclasses the detector to reach its WndProc, so the test can hand it messages without a
        /// real device.
        /// </summary>
        private class Detector : RadioDetector
        {
            public Detector() : base(RadioDetector.SUS_CLIENT) { }

            public void DeviceChange(int change, string portName)
            {
                // DEV_BROADCAST_PORT: size, device type (3, a port), reserved, then the port name.
                IntPtr broadcast = Marshal.AllocHGlobal(12 + 2 * (portName.Length + 1));
                Marshal.WriteInt32(broadcast, 0, 12 + 2 * (portName.Length + 1));
                Marshal.WriteInt32(broadcast, 4, 3);
                Marshal.WriteInt32(broadcast, 8, 0);
                Marshal.Copy((portName + "\0").ToCharArray(), 0, new IntPtr(broadcast.ToInt64() + 12), portName.Length + 1);
                Message message = Message.Create(IntPtr.Zero, 0x0219, new IntPtr(change), broadcast);
                WndProc(ref message);
                // The buffer is freed as soon as WndProc returns, so the handler must copy
                // anything it keeps from it.
                Marshal.FreeHGlobal(broadcast);
            }

            public void VolumeArrival()
            {
                // DEV_BROADCAST_VOLUME: size, device type (2, a volume), reserved, unit mask, flags.
                IntPtr broadcast = Marshal.AllocHGlobal(18);
                Marshal.WriteInt32(broadcast, 0, 18);
                Marshal.WriteInt32(broadcast, 4, 2);
                Marshal.WriteInt32(broadcast, 8, 0);
                // One drive bit is set in the unit mask. The detector must not count this volume
                // as one of the radio's ports.
                Marshal.WriteInt32(broadcast, 12, 1 << 4);
                Marshal.WriteInt16(broadcast, 16, 0);
                Message message = Message.Create(IntPtr.Zero, 0x0219, new IntPtr(0x8000), broadcast);
                WndProc(ref message);
                Marshal.FreeHGlobal(broadcast);
            }
        }

        [Fact]
        public void DeviceChangeMessagesScanOnceARadiosFivePortsArriveAndNameARemovedPort()
        {
            // The scan reports only where the radio's USB interfaces have registry keys (with or without radios).
            foreach (string mi in new[] { "02", "06" })
            {
                // Creates keys for interfaces MI_02 and MI_06 under the radio's USB ids.
                // CreateSubKey opens a key that already exists, so a rerun adds nothing.
                Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Enum\usbcdcacm\Vid_19a5&Pid_0012&MI_" + mi).Close();
            }
            List<PortStateChangedEventArgs> updates = new List<PortStateChangedEventArgs>();
            Detector detector = new Detector();
            detector.PortStateUpdate += (sender, e) => updates.Add(e);

            // a storage stick plugged in before the radio is not one of its ports
            detector.VolumeArrival();
            for (int port = 0; port < 4; port++)
            {
                detector.DeviceChange(0x8000, "/dev/ttyUSB" + port);
            }
            // Four port arrivals are not enough: no update is raised until the fifth port arrives.
            Assert.Empty(updates);
            detector.DeviceChange(0x8000, "/dev/ttyUSB4");
            Assert.Equal(DeviceState.DeviceArrival, Assert.Single(updates).DeviceState);

            detector.DeviceChange(0x8004, "/dev/ttyUSB2");
            Assert.Equal(DeviceState.DeviceRemoved, updates[1].DeviceState);
            Assert.Equal("/dev/ttyUSB2", updates[1].PortName);
            // A removal names only the port that went, and PortNames stays empty.
            Assert.Empty(updates[1].PortNames);
            detector.Dispose();
        }
    }
}
