using System;
using System.Linq;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Provides methods to handle @see IConfiguration instances
    /// and @see IPlugin instances that support @see IConfiguration interface
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Finds a sub-configuration by the specified type
        /// </summary>
        /// <param name="plugin"> plugin that is a source of sub-configurations </param>
        /// <param name="subConfigurationType"> subconfiguration type to search in @plugin instance </param>
        /// <returns> sub-configuration if found, otherwise null </returns>
        public static IConfiguration FindSubConfiguration(IPlugin plugin, Type subConfigurationType)
        {
            if (plugin == null)
            {
                throw new ArgumentNullException("plugin");
            }

            if (subConfigurationType == null)
            {
                throw new ArgumentNullException("subConfigurationType");
            }

            IConfiguration subConfig = null;
            IConfiguration @this = plugin as IConfiguration;
            if (@this != null)
            {
                subConfig = FindSubConfiguration(@this, subConfigurationType);
            }
            if (subConfig == null)
            {
                // Each feature is searched the same way, so features of features are reached too.
                foreach (IPlugin feature in plugin.Features)
                {
                    subConfig = FindSubConfiguration(feature, subConfigurationType);
                    if (subConfig != null)
                    {
                        break;
                    }
                }
            }
            return subConfig;
        }

        /// <summary>
        /// Finds a sub-configuration by the specified type
        /// </summary>
        /// <param name="configuration"> configuration that is a source of sub-configurations </param>
        /// <param name="subConfigurationType"> subconfiguration type to search in this instance </param>
        /// <returns> sub-configuration if found, otherwise null </returns>
        public static IConfiguration FindSubConfiguration(IConfiguration configuration, Type subConfigurationType)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (subConfigurationType == null)
            {
                throw new ArgumentNullException("subConfigurationType");
            }

            IConfiguration subConfig = null;
            if (Configuration.IsTypeOf(configuration, subConfigurationType))
            {
                subConfig = configuration;
            }
            else
            {
                // A cycle in SubConfigurations would recurse until the stack overflows.
                foreach (IConfiguration subSubConfig in configuration.SubConfigurations)
                {
                    subConfig = FindSubConfiguration(subSubConfig, subConfigurationType);
                    if (subConfig != null)
                    {
                        break;
                    }
                }
            }
            return subConfig;
        }

        /// <summary>
        /// Determines if [is] of the specified type of manner
        /// </summary>
        /// <param name="obj"> Object being analyzed </param>
        /// <param name="type"> type to analyze obj for </param>
        /// <returns> true if is, otherwise false </returns>
        public static bool IsTypeOf(object obj, Type type)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            bool isType = false;
            Type currType = obj.GetType();
            if (type.IsInterface)
            {
                // GetInterfaces includes interfaces inherited from base types and other
                // interfaces.
                isType = currType.GetInterfaces().Contains(type);
            }
            else
            {
                Type tmpType = currType;
                // Walks up to object, so passing typeof(object) matches everything.
                do
                {
                    isType = tmpType == type;
                    tmpType = tmpType.BaseType;
                }
                while (!isType && tmpType != null);
            }
            return isType;
        }
    }
}
