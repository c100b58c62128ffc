using System;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// Marks a feature type that is not saved with its plug-in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class NonSerializableAttribute : Attribute
    {
    }

    public static class NonSerializableHelper
    {
        /// <summary>
        /// True when the type (or a base of it) carries the NonSerializable attribute.
        /// </summary>
        public static bool IsAttributePresent(Type type)
        {
            return type.IsDefined(typeof(NonSerializableAttribute), true);
        }
    }
}
