using TorteMex.PPS.CPA.Contracts;
using System;
using System.Linq;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Represents a class that helps with manipulation of configuration-related
    /// functionality.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Retrieves a sub configuration by type at a "low level".  This is
        /// necessary for retrieving literal configurations that are placed
        /// inside of other configuraitons.
        /// </summary>
        /// <param name="plugin">The plugin that will perform a lookup.</param>
        /// <param name="subConfigurationType">The type of configuration to find.</param>
        /// <returns>The sub configuration if found; otherwise, null.</returns>
        public static IConfiguration FindSubConfiguration(IPlugin plugin, Type subConfigurationType)
        {
            // Validate the parameters.
            if (plugin == null)
            {
                // Both arguments are required. Nulls throw before any search.
                throw new ArgumentNullException("plugin");
            }
            else if (subConfigurationType == null)
            {
                throw new ArgumentNullException("subConfigurationType");
            }

            // Execute a recursive lookup.
            IConfiguration found = null;
            IConfiguration feature = plugin as IConfiguration;
            if (feature != null)
            {
                // The plugin's own configuration tree is searched before its features, and
                // features are searched in order. The first match in this depth-first order is
                // returned.
                found = FindSubConfiguration(feature, subConfigurationType);
            }

            // Also look at the sub configurations.
            if (found == null)
            {
                foreach (IPlugin subPlugin in plugin.Features)
                {
                    // Look for the match.
                    found = FindSubConfiguration(subPlugin, subConfigurationType);

                    // Break if found.
                    if (found != null)
                    {
                        break;
                    }
                }
            }

            // Return result.
            return found;
        }

        /// <summary>
        /// Retrieves a sub configuration by type.
        /// </summary>
        /// <param name="configuration">The configuration that will perform a lookup.</param>
        /// <param name="subConfigurationType">The type of configuration to find.</param>
        /// <returns>The sub configuration if found; otherwise, null.</returns>
        public static IConfiguration FindSubConfiguration(IConfiguration configuration, Type subConfigurationType)
        {
            // Validate the parameters.
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            else if (subConfigurationType == null)
            {
                throw new ArgumentNullException("subConfigurationType");
            }

            // This will be the configuration the caller seeks.
            IConfiguration desired = null;

            // Check if this configuration is of the target type.
            if (IsTypeOf(configuration, subConfigurationType))
            {
                // A configuration that matches the type is returned without looking at its
                // children, even if a child also matches.
                desired = configuration;
            }

            // Else check all sub configurations for matches.
            else
            {
                // Depth-first search. Each child's whole subtree is searched before the next
                // sibling.
                foreach (IConfiguration subConfiguration in configuration.SubConfigurations)
                {
                    // Look for a match in the sub configuration.
                    desired = FindSubConfiguration(subConfiguration, subConfigurationType);

                    // Break if found.
                    if (desired != null)
                    {
                        break;
                    }
                }
            }

            // Return desired.
            return desired;
        }

        /// <summary>
        /// Determines whether the specified type is of or inherits the original type.
        /// </summary>
        /// <param name="obj">Given type.</param>
        /// <param name="type">Type to compare to.</param>
        public static bool IsTypeOf(object obj, Type type)
        {
            // Validate the arguments.
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            else if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Get the type of the target object.
            bool equal = false;
            Type source = obj.GetType();
            // For an interface type, a match is any interface the runtime type implements,
            // including inherited ones.
            if (type.IsInterface)
            {
                equal = source.GetInterfaces().Contains(type);
            }
            else
            {
                // Search through the base types.
                Type currentType = source;
                // For a class type, the runtime type and each base type are compared in turn until
                // System.Object has been checked.
                do
                {
                    // Compare the types.
                    equal = currentType == type;

                    // Check the type for any base types.
                    currentType = currentType.BaseType;
                }
                while (!equal && currentType != null);
            }

            // Return comparison results.
            return equal;
        }
    }
}
