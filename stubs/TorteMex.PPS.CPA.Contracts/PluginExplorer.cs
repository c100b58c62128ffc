// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TorteMex.PPS.CPA.Contracts
{
    /// <summary>
    /// Finds the plug-in types that implement an interface in the assemblies below a folder.
    /// </summary>
    public class PluginExplorer
    {
        public IEnumerable<Type> FindPluginTypes(string directory, PluginExplorerSearchCriteria criteria, Type interfaceType)
        {
            List<Type> found = new List<Type>();
            foreach (string file in Directory.GetFiles(directory, "*.dll", SearchOption.AllDirectories))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                foreach (Type type in types)
                {
                    if (type != null && type.IsClass && interfaceType.IsAssignableFrom(type) && !found.Contains(type))
                    {
                        found.Add(type);
                    }
                }
            }
            return found;
        }
    }
}
