using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// A type that can name the type to load for a serialized type name it knows.
    /// </summary>
    public interface ISerializationBinder
    {
        /// <summary>The type to load for an older name, or null.</summary>
        Type BindToType(string assemblyName, string typeName);

        /// <summary>The type to load for a newer name, or null.</summary>
        Type RebindToType(string assemblyName, string typeName);
    }

    /// <summary>
    /// Binds serialized type names to types. Besides plain names it reads the "Assembly|Type" form
    /// that SerializationHelper.Initialize writes. A type that cannot be loaded is asked of the
    /// BindType handlers, then of the RebindType handlers.
    /// </summary>
    public class CPASerializationBinder : SerializationBinder
    {
        private const char SEPARATOR = '|';

        public event BindTypeEventHandler BindType;

        public event BindTypeEventHandler RebindType;

        public override Type BindToType(string assemblyName, string typeName)
        {
            int separator = typeName.IndexOf(SEPARATOR);
            if (separator >= 0)
            {
                assemblyName = typeName.Substring(0, separator);
                typeName = typeName.Substring(separator + 1);
            }
            Type type = FindType(assemblyName, typeName);
            if (type == null)
            {
                type = Raise(BindType, assemblyName, typeName) ?? Raise(RebindType, assemblyName, typeName);
            }
            return type;
        }

        private static Type FindType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null)
            {
                string simpleName = new AssemblyName(assemblyName).Name;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.GetName().Name == simpleName)
                    {
                        type = assembly.GetType(typeName);
                        break;
                    }
                }
            }
            return type;
        }

        private Type Raise(BindTypeEventHandler handler, string assemblyName, string typeName)
        {
            if (handler == null)
            {
                return null;
            }
            BindTypeEventArgs e = new BindTypeEventArgs(assemblyName, typeName);
            handler(this, e);
            return e.BindedType;
        }
    }
}
