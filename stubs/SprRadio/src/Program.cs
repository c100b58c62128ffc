// Stands in for the SPR radio: registers the radio's two serial links (host control, async status)
// in Mono's emulated registry where RadioDetector looks for the radio's USB interfaces, starts
// each once registered, and answers the radio protocol until stopped (Ctrl-C).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace SprRadio
{
    internal static class Program
    {
        private const string InterfaceKey = @"SYSTEM\CurrentControlSet\Enum\usbcdcacm\Vid_19a5&Pid_0012&MI_0";
        private const string Usage = "usage: mono SprRadio.exe --password PASSWORD [--user NAME] [--serial ASSET] " +
            "[--ports HOSTPORT,ASYNCPORT] [--firmware NN.NN.NN] [--battery PERCENT] [--position LAT,LON]";

        private static int Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i].TrimStart('-')] = args[i + 1];
            }
            if (args.Length % 2 != 0 || !options.ContainsKey("password"))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            string serial = Option(options, "serial", "100001");
            string[] ports = Option(options, "ports", "/dev/ttyS90,/dev/ttyS91").Split(',');
            string[] position = Option(options, "position", "0.0,0.0").Split(',');
            RadioDevice radio = new RadioDevice(Option(options, "user", string.Empty), options["password"], serial,
                Option(options, "firmware", "07.04.00"), int.Parse(Option(options, "battery", "90")),
                double.Parse(position[0], CultureInfo.InvariantCulture), double.Parse(position[1], CultureInfo.InvariantCulture));

            SerialLink hostControl = null, asyncStatus = null;
            try
            {
                // The MI_02 interface is the host control port, MI_06 the async status port;
                // RadioDetector pairs them by the asset after the '_' of their instance names.
                // As a device's on Windows, each port's registry entry is there before the port.
                hostControl = new SerialLink(ports[0], delegate { Register("2", serial, ports[0]); });
                asyncStatus = new SerialLink(ports[1], delegate { Register("6", serial, ports[1]); });
            }
            catch (IOException e)
            {
                Console.Error.WriteLine("SprRadio: " + e.Message);
                if (hostControl != null)
                {
                    hostControl.Dispose();
                    Unregister(serial);
                }
                return 1;
            }
            using (hostControl)
            using (asyncStatus)
            {
                Console.CancelKeyPress += delegate { Unregister(serial); };
                Console.WriteLine("SprRadio {0}: host control {1}, async status {2}", serial, ports[0], ports[1]);
                try
                {
                    radio.Serve(hostControl, asyncStatus);
                }
                finally
                {
                    Unregister(serial);
                }
            }
            return 0;
        }

        private static string Option(Dictionary<string, string> options, string name, string defaultValue)
        {
            string value;
            return options.TryGetValue(name, out value) ? value : defaultValue;
        }

        private static void Register(string mi, string serial, string portName)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InterfaceKey + mi + @"\" + mi + "_" + serial + @"\Device Parameters"))
            {
                key.SetValue("PortName", portName);
                key.Flush();
            }
        }

        private static void Unregister(string serial)
        {
            foreach (string mi in new[] { "2", "6" })
            {
                Registry.LocalMachine.DeleteSubKeyTree(InterfaceKey + mi + @"\" + mi + "_" + serial, false);
            }
        }
    }
}
