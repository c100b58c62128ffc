/*
 * Supports custom serialization of plugins. Initialize rewrites the recorded type name as
 * "assembly|fullname". The DeserializeMissingPlugin overloads all lead to the four-argument one,
 * which rebuilds an object of the requested type from the SerializationInfo held by an
 * IMissingPlugin. The extension methods store per-type version flags under "typeName+vN" keys and
 * write and read values with their declared type set to object.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Utility
{
  public static class SerializationHelper
  {
    private const string SEPARATOR = "|";

    public static void Initialize(object @this, SerializationInfo info)
    {
      if (@this == null)
      {
        throw new ArgumentNullException("context");
      }
      if (info == null)
      {
        throw new ArgumentNullException("info");
      }

      Type type = @this.GetType();

      // Only the simple assembly name is kept, without version or key; for example, type A.B in
      // assembly A is recorded as "A|A.B".
      info.FullTypeName = string.Format("{0}{1}{2}", type.Assembly.GetName().Name, SEPARATOR, type.FullName);
    }

    public static object DeserializeMissingPlugin(IMissingPlugin missingPlugin, Type outputType)
    {
      bool created;
      return DeserializeMissingPlugin(missingPlugin, outputType, out created);
    }

    public static object DeserializeMissingPlugin(IMissingPlugin missingPlugin, Type outputType, out bool defaultObjectCreated)
    {
      return DeserializeMissingPlugin(missingPlugin, outputType, null, out defaultObjectCreated);
    }

    public static object DeserializeMissingPlugin(IMissingPlugin missingPlugin, Type outputType, IPlatformServiceResolver platformSerivces)
    {
      bool created;
      return DeserializeMissingPlugin(missingPlugin, outputType, platformSerivces, out created);
    }

    public static object DeserializeMissingPlugin(IMissingPlugin missingPlugin, Type outputType, IPlatformServiceResolver platformSerivces, out bool defaultObjectCreated)
    {
      if (missingPlugin == null)
      {
        throw new ArgumentNullException("missingPlugin");
      }
      if (outputType == null)
      {
        throw new ArgumentNullException("outputType");
      }

      object obj = null;
      defaultObjectCreated = false;

      // Looks for the (SerializationInfo, StreamingContext) constructor, public or not, that
      // ISerializable types use to rebuild themselves.
      ConstructorInfo SerializationConstructor = outputType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
        null, new Type[] { typeof(SerializationInfo), typeof(StreamingContext) }, null);

      if (SerializationConstructor == null)
        throw new MissingMethodException(string.Format("Deserialization constructor is missing on type {0}", outputType.FullName));

      // Try to deserialize
      // 
      Trace.WriteLine(string.Format("Substituting {0} for {1}", outputType.FullName, missingPlugin.GetType().FullName));
      // Reflection wraps any exception thrown by the constructor in a TargetInvocationException.
      // The filter catches only those caused by a SerializationException, so every other failure
      // propagates.
      try
      {
        obj = SerializationConstructor.Invoke(new object[] { missingPlugin.Info, default(StreamingContext) });
      }
      catch (TargetInvocationException e) when (e.InnerException is SerializationException)
      {
        defaultObjectCreated = true;

        Trace.WriteLine(string.Format("Substitution failed. Creating default {0}", e.InnerException.Message));

        // Create new trivial object so at least an exception doesn't get thrown
        //
        ConstructorInfo defaultConstructor = outputType.GetConstructor(new Type[] { });
        // A lookup with an empty type array finds only a public parameterless constructor. Without
        // one, the caller gets a MissingMethodException instead of the serialization error.
        if (defaultConstructor == null)
          throw new MissingMethodException(string.Format("Default constructor is missing on type {0}", outputType.FullName));

        obj = defaultConstructor.Invoke(new object[] { });
      }

      // Give object a chance to do some things
      //
      IDeserializationCallback dcb;
      // The callback runs only for objects rebuilt from data; a default-constructed object carries
      // no deserialized state to finish.
      if (!defaultObjectCreated)
      {
        dcb = obj as IDeserializationCallback;
        if (dcb != null)
        {
          dcb.OnDeserialization(null);
        }
      }

      // Set other various info
      //
      IPlugin p = obj as IPlugin;
      if (p != null)
      {
        // Services are assigned before InitializePlugin or OnDeserializationComplete so that
        // either can use them. The overloads that take no services assign null here.
        p.PlatformServices = platformSerivces;

        if (defaultObjectCreated)
        {
          p.InitializePlugin();
        }
        else
        {
          p.OnDeserializationComplete();
        }
      }
      return (obj);
    }

    public static bool IsMissingPlugin(string assemblyName, string typeName)
    {
      // Type.GetType returns null here rather than throwing when the type cannot be resolved.
      // Types defined in a dynamic AssemblyBuilder also count as missing.
      Type t = Type.GetType(typeName + "," + assemblyName);
      return t == null || t.Assembly is AssemblyBuilder;
    }

    public static void AddSupportedVersion(this SerializationInfo info, string typeName, int version)
    {
      AddSupportedVersion(info, typeName, version, true);
    }

    public static void AddSupportedVersion(this SerializationInfo info, string typeName, int version, bool supported)
    {
      // Example: typeName "Station" with version 2 stores the flag under the key "Station+v2".
      string lookupValue = GetLookupValue(typeName, version);
      info.AddValue(lookupValue, supported);
    }

    public static bool IsVersionSupported(this SerializationInfo info, string typeName, int version)
    {
      bool ret = false;

      string lookupValue = GetLookupValue(typeName, version);
      // GetBoolean throws a SerializationException when the key is absent; catching it means a
      // version that was never recorded reads as unsupported (false).
      try
      {
        ret = info.GetBoolean(lookupValue);
      }
      catch (SerializationException)
      {
      }
      return (ret);
    }

    private static string GetLookupValue(string typeName, int version)
    {
      return (string.Format("{0}+v{1}", typeName, version));
    }
    static readonly Type TYPEOF_OBJECT = typeof(object);

    public static void AddValueManaged(this SerializationInfo info, string name, object value)
    {
      // Recording the declared type as object lets GetValueManaged read the value back unchanged,
      // whatever its runtime type.
      info.AddValue(name, value, TYPEOF_OBJECT);
    }

    public static object GetValueManaged(this SerializationInfo info, string name)
    {
      return info.GetValueManaged<object>(name);
    }

    public static T GetValueManaged<T>(this SerializationInfo info, string name)
    {
      object val = info.GetValue(name, TYPEOF_OBJECT);
      // The cast throws InvalidCastException when the stored value is not a T.
      return (T)val;
    }

    /// <summary>
    /// The Conditional attribute removes calls to this method outside DEBUG builds. It breaks into
    /// the debugger when given a disposed IConfiguration2.
    /// </summary>
    [Conditional("DEBUG")]
    private static void ValidateSerializedObject(object value)
    {
      if (value is IConfiguration2)
      {
        if (((IConfiguration2)value).IsDisposed)
        {
          Debugger.Break();
        }
      }
    }

  }
}
