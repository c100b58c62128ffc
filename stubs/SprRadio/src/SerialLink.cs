// Stands in for the SPR radio: one of the radio's USB serial ports, made as a pty pair by socat.
// The program opens the pty under a name that Mono's SerialPort.GetPortNames() lists (/dev/ttyS*,
// /dev/ttyUSB*, /dev/ttyACM*); the radio talks to the other end through socat's stdin and stdout.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace SprRadio
{
    internal sealed class SerialLink : IDisposable
    {
        private readonly Process socat;
        private readonly Stream toProgram;
        private readonly Queue<byte> received = new Queue<byte>();
        private bool closed;

        /// <summary>
        /// Makes the port; arriving runs once the name is free, before the port appears.
        /// </summary>
        public SerialLink(string portName, Action arriving)
        {
            PortName = portName;
            if (File.Exists(portName))
            {
                throw new IOException(portName + " is there already (another radio stand-in?)");
            }
            // A link left by a stand-in that was killed points nowhere.
            File.Delete(portName);
            arriving();
            ProcessStartInfo startInfo = new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + portName + " STDIO");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            socat = Process.Start(startInfo);
            toProgram = socat.StandardInput.BaseStream;

            Thread pump = new Thread(Pump);
            pump.IsBackground = true;
            pump.Start();

            for (int i = 0; i < 50 && !File.Exists(portName); i++)
            {
                Thread.Sleep(100);
            }
            if (!File.Exists(portName))
            {
                throw new IOException("socat did not make " + portName);
            }
        }

        public string PortName { get; private set; }

        /// <summary>
        /// Reads count bytes from the program. Returns null when they do not all arrive within
        /// timeout milliseconds (Timeout.Infinite waits for good).
        /// </summary>
        public byte[] Read(int count, int timeout)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeout);
            lock (received)
            {
                while (received.Count < count)
                {
                    if (closed)
                    {
                        throw new EndOfStreamException(PortName);
                    }
                    int left = timeout == Timeout.Infinite ? Timeout.Infinite : (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (timeout != Timeout.Infinite && left <= 0)
                    {
                        return null;
                    }
                    Monitor.Wait(received, left);
                }
                byte[] data = new byte[count];
                for (int i = 0; i < count; i++)
                {
                    data[i] = received.Dequeue();
                }
                return data;
            }
        }

        /// <summary>
        /// Drops what the program sent and nobody read yet, to get back in step.
        /// </summary>
        public void Discard()
        {
            lock (received)
            {
                received.Clear();
            }
        }

        public void Write(byte[] data)
        {
            lock (toProgram)
            {
                toProgram.Write(data, 0, data.Length);
                toProgram.Flush();
            }
        }

        private void Pump()
        {
            Stream fromProgram = socat.StandardOutput.BaseStream;
            byte[] buffer = new byte[4096];
            int count;
            while ((count = fromProgram.Read(buffer, 0, buffer.Length)) > 0)
            {
                lock (received)
                {
                    for (int i = 0; i < count; i++)
                    {
                        received.Enqueue(buffer[i]);
                    }
                    Monitor.PulseAll(received);
                }
            }
            lock (received)
            {
                closed = true;
                Monitor.PulseAll(received);
            }
        }

        public void Dispose()
        {
            // socat ends on end of input and removes its link.
            try
            {
                toProgram.Close();
                if (!socat.WaitForExit(3000))
                {
                    socat.Kill();
                    File.Delete(PortName);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("SprRadio: closing " + PortName + ": " + e.Message);
            }
        }
    }
}
