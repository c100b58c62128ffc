using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Diagnostics;

using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Utility
{
	/// <summary>
	/// A helper class for serialization operations.
	/// </summary>
	public static class SerializationHelper
	{
		private static readonly Type TYPEOF_OBJECT = typeof(Object);

		private const String SEPARATOR = "|";

		/// <summary>
		/// Records the assembly and type of the serialization target. This is necessary in case
		/// the object has been serialized, the assembly was subsequently lost and then restored, but
		/// the calling code has another copy of the object in memory.
		/// </summary>
		/// <param name="this"></param>
		/// <param name="info"></param>
		public static void Initialize(object @this, SerializationInfo info)
		{
			if (@this == null)
			{
				// The parameter name reported here is "context", not "this".
				throw new ArgumentNullException("context");
			}

			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			Type objectType = @this.GetType();

			// The full type name stores the assembly name, then "|", then the type name, for
			// example "MyAsm|My.Ns.Type", so the type can be found again after its assembly was
			// lost.
			info.FullTypeName = String.Format("{0}{1}{2}",
					objectType.Assembly.GetName().Name,
					SEPARATOR,
					objectType.FullName);
		}

		/// <summary>
		/// Deserializes an IMissingPlugin instance to the specified type, using that type's deserialization constructor.
		/// If no deserialization constructor exists, an exception will be thrown.
		/// If deserialization by the constructor fails due to a version mismatch, a default object is created.
		/// </summary>
		/// <param name="missingPlugin">The source for deserialization data.</param>
		/// <param name="outputType">The target type for deserialization.</param>
		/// <returns></returns>
		public static object DeserializeMissingPlugin(IMissingPlugin missingPlugin, Type outputType)
		{
			bool defaultObjectCreated;

			return DeserializeMissingPlugin(missingPlugin, outputType, out defaultObjectCreated);
		}

		/// <summary>
		/// Deserializes an IMissingPlugin instance to the specified type, using that type's deserialization constructor.
		/// If no deserialization constructor exists, an exception will be thrown.
		/// If deserialization by the constructor fails due to a version mismatch, a default object is created.
		/// </summary>
		/// <param name="missingPlugin">The source for deserialization data.</param>
		/// <param name="outputType">The target type for deserialization.</param>
		/// <param name="defaultObjectCreated">True when a default object was created rather than performing deserialization.</param>
		/// <returns></returns>
		public static object DeserializeMissingPlugin(IMissingPlugin missingPlugin, Type outputType, out bool defaultObjectCreated)
		{
			return DeserializeMissingPlugin(missingPlugin, outputType, null, out defaultObjectCreated);
		}

		/// <summary>
		/// Deserializes an IMissingPlugin instance to the specified type, using that type's deserialization constructor.
		/// If no deserialization constructor exists, an exception will be thrown.
		/// If deserialization by the constructor fails due to a version mismatch, a default object is created.
		/// </summary>
		/// <param name="missingPlugin">The source for deserialization data.</param>
		/// <param name="outputType">The target type for deserialization.</param>
		/// <param name="platformSerivces">A PlatformServices implementation for the IPlugin (if the type is IPlugin)</param>
		/// <returns></returns>
		public static object DeserializeMissingPlugin(IMissingPlugin missingPlugin, Type outputType, IPlatformServiceResolver platformSerivces)
		{
			bool defaultObjectCreated;

			return DeserializeMissingPlugin(missingPlugin, outputType, platformSerivces, out defaultObjectCreated);
		}

		/// <summary>
		/// Deserializes an IMissingPlugin instance to the specified type, using that type's deserialization constructor.
		/// If no deserialization constructor exists, an exception will be thrown.
		/// If deserialization by the constructor fails due to a version mismatch, a default object is created.
		/// </summary>
		/// <param name="missingPlugin">The source for deserialization data.</param>
		/// <param name="outputType">The target type for deserialization.</param>
		/// <param name="platformSerivces">A PlatformServices implementation for the IPlugin (if the type is IPlugin)</param>
		/// <param name="defaultObjectCreated">True when a default object was created rather than performing deserialization.</param>
		/// <returns></returns>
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

			object result = null;
			defaultObjectCreated = false;
			// Looks for the standard ISerializable constructor, public or not, that takes
			// SerializationInfo and StreamingContext.
			ConstructorInfo constructor = outputType.GetConstructor(
				BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
				null, new Type[] { typeof(SerializationInfo), typeof(StreamingContext) }, null);

			if (constructor == null)
			{
				throw new MissingMethodException(
					String.Format("Deserialization constructor is missing on type {0}", outputType.FullName));
			}
			else
			{
				Trace.WriteLine(String.Format("Substituting {0} for {1}", outputType.FullName, missingPlugin.GetType().FullName));

				try
				{
					// The plugin's saved SerializationInfo is passed to the real type's
					// constructor with a default StreamingContext.
					try
					{
						result = constructor.Invoke(new object[] { missingPlugin.Info, default(StreamingContext) });
					}
					catch (TargetInvocationException tie)
					{
						SerializationException inner = tie.InnerException as SerializationException;
						if (inner == null)
						{
							throw;
						}
						throw inner;
					}
				}
				catch (SerializationException ex)
				{
					// Only a SerializationException, including one wrapped by the reflection call,
					// falls back to a default object. Any other exception from the constructor
					// leaves the method, wrapped by the reflection call.
					defaultObjectCreated = true;
					Trace.WriteLine(String.Format("Substitution failed. Creating default {0}", ex.Message));

					//attempt to ignore the object
					constructor = outputType.GetConstructor(new Type[] { });

					if (constructor == null)
					{
						throw new MissingMethodException(
							String.Format("Default constructor is missing on type {0}", outputType.FullName));
					}

					result = constructor.Invoke(new object[] { });
				}

				// The deserialization callback runs only for objects that were really rebuilt from
				// data. A default object has no state to finish.
				if (!defaultObjectCreated)
				{
					// Initialize any internal fields of the deserialized object that need it.
					var callback = result as IDeserializationCallback;

					if (callback != null)
					{
						callback.OnDeserialization(null);
					}
				}
			}

			IPlugin plugin = result as IPlugin;
			if (plugin != null)
			{
				// PlatformServices is set before either initialization call, so both can use it.
				// It may be null through the overloads that pass no resolver.
				plugin.PlatformServices = platformSerivces;

				if(defaultObjectCreated)
				{
					// A default plugin gets full initialization, while a rebuilt plugin only
					// completes its deserialization.
					plugin.InitializePlugin(); 
				}
				else
				{
					// Initialize any internal fields of the deserialized plugin that need it.
					plugin.OnDeserializationComplete();
				}
			}

			return result;
		}

		/// <summary>
		/// Loads an Assembly and checks for a matching Type. This method does not support dynamically loaded assemblies.
		/// Returns true if the assembly and/or type does not load.
		/// </summary>
		/// <param name="assemblyName"></param>
		/// <param name="typeName"></param>
		/// <returns></returns>
		public static bool IsMissingPlugin(String assemblyName, String typeName)
		{
			// Type.GetType returns null rather than throwing when the type or assembly cannot be
			// found.
			Type type = Type.GetType(typeName + "," + assemblyName);

			// A type from a dynamic (emitted) assembly also counts as missing.
			return (type == null || type.Assembly is System.Reflection.Emit.AssemblyBuilder);
		}

		/// <summary>
		/// Records the supported version for a specific version of the same data contract.
		/// This enables non-plugin objects to provide access to version information with
		/// missing assemblies.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="typeName"></param>
		/// <param name="version"></param>
		public static void AddSupportedVersion(SerializationInfo info, String typeName, int version)
		{
			AddSupportedVersion(info, typeName, version, true);
		}

		/// <summary>
		/// Records the supported version for a specific version of the same data contract.
		/// This enables non-plugin objects to provide access to version information with
		/// missing assemblies.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="typeName"></param>
		/// <param name="version"></param>
		public static void AddSupportedVersion(SerializationInfo info, String typeName, int version, bool supported)
		{
			String lookup = GetLookupValue(typeName, version);
			// The key has the form "type+vN". Adding the same type and version twice throws,
			// because SerializationInfo rejects duplicate names.
			info.AddValue(lookup, supported);
		}

		/// <summary>
		/// Returns whether a specific version of a data contract is supported.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="typeName"></param>
		/// <param name="version"></param>
		/// <returns></returns>
		public static bool IsVersionSupported(SerializationInfo info, String typeName, int version)
		{
			bool result = false;
			String lookup = GetLookupValue(typeName, version);

			try
			{
				// A missing key throws SerializationException, which is treated as not supported.
				// Versions that were never recorded therefore read as false.
				result = info.GetBoolean(lookup);
			}
			catch (SerializationException)
			{
				//the value does not exist
			}

			return result;
		}

		private static String GetLookupValue(String typeName, int version)
		{
			return String.Format("{0}+v{1}", typeName, version);
		}

		/// <summary>
		/// Adds the specified name with a value of type Object [use to be able to serialize any type more easily]
		/// </summary>
		/// <param name="info"></param>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public static void AddValueManaged(this SerializationInfo info, string name, object value)
		{
			// Declaring the type as object keeps the runtime type for the formatter.
			info.AddValue(name, value, typeof(object));
		}

		/// <summary>
		/// Reads the value for the specified name using the exact type of the source
		/// </summary>
		/// <param name="info"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static object GetValueManaged(this SerializationInfo info, string name)
		{
			return info.GetValueManaged<object>(name);
		}

		/// <summary>
		/// Reads the value for the specified name casting it to the specified type
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="info"></param>
		/// <param name="name"></param>
		/// <returns></returns>
        public static T GetValueManaged<T>(this SerializationInfo info, string name)
        {
			var rawValue = info.GetValue(name, TYPEOF_OBJECT);

			// An enum whose type was missing comes back as a placeholder plugin. Its stored
			// underlying "value__" is read instead. The cast below then needs an Int32 based enum.
			if (rawValue is IMissingPlugin && typeof(T).IsEnum)
			{
				var missingType = rawValue as IMissingPlugin;
				rawValue = missingType.Info.GetInt32("value__");
			}

            return (T)rawValue;
        }

		/// <summary>
		/// Return true if the Info contains a key with the specified name
		/// </summary>
		/// <param name="info"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static bool ContainsKey(this SerializationInfo info, string name)
		{
			bool retValue = false;
			SerializationEntry item;
			// SerializationInfo has no lookup that does not throw, so the entries are scanned in
			// turn. A name is matched exactly and case sensitively.
			var enumerator = info.GetEnumerator();
			while (enumerator.MoveNext())
			{
				item = enumerator.Current;
				if (item.Name == name)
				{
					retValue = true;
					break;
				}
			}
			return retValue;
		}

		/// <summary>
		/// Debugging Utility to flag seriaization issues
		/// </summary>
		/// <param name="value"></param>
		private static void ValidateSerializedObject(object value)
		{
			// Breaks into the debugger when a disposed configuration is serialized.
			if ((value as IConfiguration2) != null && ((IConfiguration2)value).IsDisposed)
			{
				Debugger.Break();
			}

			if (value != null)
			{
				var arguments = value.GetType().GetGenericArguments();
				foreach (var argType in arguments)
				{
					string exeFolder = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
					var argPath = argType.Assembly.Location;
					string argFileName = System.IO.Path.GetFileName(argPath);
					// Breaks when a generic argument comes from an assembly beside the executable,
					// other than the contracts assembly.
					if (argPath.StartsWith(exeFolder) && argFileName != "TorteMex.PPS.CPA.Contracts.dll")
					{
						Debugger.Break();
					}
				}

				// Breaks when a raw enum is serialized.
				if (value != null && value.GetType().IsEnum)
				{
					Debugger.Break();
				}
			}
		}
	}
}
