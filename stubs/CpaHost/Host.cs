// Stands in for the PPS host program (the planning application that loads the PPS plug-ins; not in the tree):
// it finds the plug-ins beside it, creates each as the host does, builds a small plan and runs the plug-in jobs
// named on its command line.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;

namespace CpaHost
{
    public static class Host
    {
        public const string Version = "1.0";

        private const string Usage = "CpaHost [--exit] [JOB ...], a JOB: tool NAME | program STATION | export NAME FILE | import NAME FILE | save FILE | load FILE | validate";

        [STAThread]
        public static int Main(string[] args)
        {
            bool exit = args.Length > 0 && args[0] == "--exit";
            string[] jobs = exit ? args.Skip(1).ToArray() : args;
            Application.EnableVisualStyles();
            HostForm form = new HostForm();
            PlatformServices services = new PlatformServices(form, form.Grid);
            form.Services = services;
            IntPtr handle = form.Handle; // plug-ins invoke on the application window

            LoadPlugins(services, Path.GetDirectoryName(typeof(Host).Assembly.Location));
            try
            {
                // a plan that is loaded takes the place of the small plan
                if (jobs.FirstOrDefault() != "load")
                {
                    services.Plan.Build();
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                services.AddNotification("Host", "The plan could not be built: " + (e.InnerException ?? e).Message, UserNotificationMessageType.Error);
            }
            form.ShowPlan();

            int exitCode = 0;
            form.Shown += delegate
            {
                // the jobs run one after the other, each with its arguments
                for (int index = 0; index < jobs.Length && exitCode == 0; index += 1 + Arguments(jobs[index]))
                {
                    string[] job = jobs.Skip(index).Take(1 + Arguments(jobs[index])).ToArray();
                    exitCode = RunJob(services, job) ? 0 : 1;
                    form.ShowPlan();
                }
                if (exit)
                {
                    form.Close();
                }
                else
                {
                    // then the jobs typed on the host's console, one a line, run on the window's thread as the user gives them
                    new Thread(() =>
                    {
                        for (string line; (line = Console.ReadLine()) != null;)
                        {
                            string[] job = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            if (job.Length > 0)
                            {
                                form.Invoke((Action)(() => { RunJob(services, job); form.ShowPlan(); }));
                            }
                        }
                    }) { IsBackground = true }.Start();
                }
            };
            Application.Run(form);
            return exitCode;
        }

        private static int Arguments(string job)
        {
            return job == "export" || job == "import" ? 2 : job == "validate" ? 0 : 1;
        }

        /// <summary>
        /// Creates a plug-in of each plug-in type in the assemblies beside the host (features are found by their own plug-ins).
        /// </summary>
        private static void LoadPlugins(PlatformServices services, string folder)
        {
            foreach (Type type in services.PluginExplorer.FindPluginTypes(folder, PluginExplorerSearchCriteria.AAFCommonPluginsBasePath, typeof(IPlugin)))
            {
                if (type.IsAbstract || type.Assembly == typeof(Host).Assembly || type.GetConstructor(Type.EmptyTypes) == null
                    || typeof(IStationFeature).IsAssignableFrom(type) || typeof(IWaveformFeature).IsAssignableFrom(type)
                    || Path.GetDirectoryName(type.Assembly.Location) != folder)
                {
                    continue;
                }
                try
                {
                    IPlugin plugin = (IPlugin)Activator.CreateInstance(type);
                    Create(plugin, services);
                    services.Plugins.Add(plugin);
                    Console.WriteLine("Plug-in {0} ({1})", plugin.FriendlyName, type.FullName);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    services.AddNotification(type.FullName, "could not be loaded: " + (e.InnerException ?? e).Message, UserNotificationMessageType.Error);
                }
            }
        }

        public static void Create(IPlugin plugin, IPlatformServiceResolver services)
        {
            plugin.PlatformServices = services;
            plugin.InitializePlugin();
        }

        /// <summary>
        /// Calls a public method that the host knows its plug-ins by (outside the contracts); a plug-in without it is left as it is.
        /// </summary>
        public static object Call(object target, string method, params object[] arguments)
        {
            MethodInfo info = target.GetType().GetMethod(method, arguments.Select(argument => argument.GetType()).ToArray());
            return info == null ? null : info.Invoke(target, arguments);
        }

        /// <summary>
        /// Asks a plug-in a question that the host knows it by (outside the contracts), with its reason as the last
        /// (ref) argument; a plug-in without it does not refuse.
        /// </summary>
        public static bool Ask(object target, string method, object[] arguments)
        {
            MethodInfo info = target.GetType().GetMethods().FirstOrDefault(candidate => candidate.Name == method
                && candidate.ReturnType == typeof(bool) && candidate.GetParameters().Length == arguments.Length);
            return info == null || (bool)info.Invoke(target, arguments);
        }

        private static bool RunJob(PlatformServices services, string[] job)
        {
            try
            {
                switch (job[0])
                {
                    case "tool":
                        Find<ITool2>(services, job[1]).PerformAction();
                        return true;
                    case "program":
                        IProgrammable station = services.Plan.PlanStations.OfType<IProgrammable>()
                            .FirstOrDefault(candidate => ((IStation)candidate).Name == job[1]);
                        if (station == null)
                        {
                            throw new ArgumentException("no programmable station " + job[1] + " in the plan");
                        }
                        station.Program(services.Plan.PlanStations.OfType<IProgrammable>().ToList(), services.Plan.ToXml(), new ProgrammingStatus(services));
                        return true;
                    case "export":
                        Find<IPlanDataExporter>(services, job[1]).Export(Path.GetFullPath(job[2]), services.Plan.ToXml());
                        return true;
                    case "import":
                        XmlDocument imported = Find<IPlanDataImporter>(services, job[1]).Import(Path.GetFullPath(job[2]));
                        if (imported != null)
                        {
                            services.Plan.FromXml(imported);
                            Console.WriteLine("Plan {0} imported: stations {1}; networks {2}", services.Plan.Topology.Name,
                                String.Join(", ", services.Plan.PlanStations.Select(station => station.Name)),
                                String.Join(", ", services.Plan.PlanNetworks.Select(network => network.Name)));
                        }
                        return imported != null;
                    case "save":
                        using (FileStream file = File.Create(job[1]))
                        {
                            services.Plan.Save(file);
                        }
                        Console.WriteLine("Plan saved to {0}", job[1]);
                        return true;
                    case "load":
                        using (FileStream file = File.OpenRead(job[1]))
                        {
                            services.Plan.Load(file);
                        }
                        Console.WriteLine("Plan {0} loaded: stations {1}; networks {2}", services.Plan.Topology.Name,
                            String.Join(", ", services.Plan.PlanStations.Select(station => station.Name)),
                            String.Join(", ", services.Plan.PlanNetworks.Select(network => network.Name)));
                        return true;
                    case "validate":
                        IValidationResults results = services.ValidationManager.ValidatePlan(null, null);
                        Console.WriteLine("Validation: {0} warnings, {1} advisories, {2} messages",
                            results.TotalWarnings, results.TotalAdvisories, results.TotalMessages);
                        return true;
                    default:
                        throw new ArgumentException(Usage);
                }
            }
            catch (Exception e)
            {
                string message = e is IndexOutOfRangeException ? Usage : (e.InnerException ?? e).Message;
                services.AddNotification("Host", job[0] + ": " + message, UserNotificationMessageType.Error);
                return false;
            }
        }

        private static T Find<T>(PlatformServices services, string name) where T : class, IPlugin
        {
            T plugin = services.Plugins.OfType<T>().FirstOrDefault(candidate =>
                candidate.FriendlyName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0
                || candidate.GetType().FullName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0);
            if (plugin == null)
            {
                throw new ArgumentException("no " + typeof(T).Name + " plug-in " + name + " is installed");
            }
            return plugin;
        }

        private class ProgrammingStatus : IProgrammingStatus
        {
            private readonly PlatformServices m_services;

            public ProgrammingStatus(PlatformServices services)
            {
                m_services = services;
            }

            public void ProgrammingCompleted(ProgrammingResult result, System.Collections.Generic.IEnumerable<IProgrammable> assets)
            {
                m_services.AddNotification("Host", "Programming completed: " + result + " (" + assets.Count() + " stations)", UserNotificationMessageType.Information);
            }
        }
    }
}
