/*
 * Declares serializable abstract bases with no members. Three of them nest an
 * ExpandableObjectConverter subclass that adds nothing of its own. RF7800S_ConfigurationOptions
 * nests a converter derived from its base's converter.
 */
using System;
using System.ComponentModel;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    // The bases of the RF7800S_* structure classes (headset audio, headset security, network,
    // reports, situational awareness, configuration options). Each base whose class names a
    // "_TypeConverter_ForceExpand" converter holds it: a converter that always shows the
    // structure's properties expanded in the grid.

    [Serializable]
    public abstract class AbstractConfigurationOptions
    {
        /// <summary>
        /// It is a distinct type that adds no members, so its whole expanding behaviour comes from
        /// ExpandableObjectConverter.
        /// </summary>
        public class AbstractConfigurationOptions_TypeConverter_ForceExpand : ExpandableObjectConverter
        {
        }
    }

    public partial class RF7800S_ConfigurationOptions
    {
        /// <summary>
        /// Deriving from the base's converter keeps the same expanding behaviour under a type name
        /// of this class's own.
        /// </summary>
        public class RF7800S_ConfigurationOptions_TypeConverter_ForceExpand : AbstractConfigurationOptions.AbstractConfigurationOptions_TypeConverter_ForceExpand
        {
        }
    }

    [Serializable]
    public abstract class AbstractHeadsetAudio
    {
        public class AbstractHeadsetAudio_TypeConverter_ForceExpand : ExpandableObjectConverter
        {
        }
    }

    [Serializable]
    public abstract class AbstractSituationalAwareness
    {
        public class AbstractSituationalAwareness_TypeConverter_ForceExpand : ExpandableObjectConverter
        {
        }
    }

    /// <summary>
    /// SerializableAttribute is not inherited, so every class deriving from these bases must carry
    /// its own Serializable mark.
    /// </summary>
    [Serializable]
    public abstract class AbstractHeadsetCompatibilityMatrix
    {
    }

    [Serializable]
    public abstract class AbstractHeadsetPropertySet
    {
    }

    [Serializable]
    public abstract class AbstractHeadsetSecurity
    {
    }

    [Serializable]
    public abstract class AbstractHeadsetSecurityMap
    {
    }

    [Serializable]
    public abstract class AbstractHeadsetSecuritySettings
    {
    }

    [Serializable]
    public abstract class AbstractHeadsetSecuritySettingsMap
    {
    }

    [Serializable]
    public abstract class AbstractHeadsetSecurityStatus
    {
    }

    [Serializable]
    public abstract class AbstractHeadsetSecurityStatusMap
    {
    }

    [Serializable]
    public abstract class AbstractHeadsetUsbProperties
    {
    }

    [Serializable]
    public abstract class AbstractNetwork
    {
    }

    [Serializable]
    public abstract class AbstractNetworkReport
    {
    }

    [Serializable]
    public abstract class AbstractRadioSettingStatus
    {
    }
}
