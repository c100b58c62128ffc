/*
 * Exception whose message names a type and the object version that type does not support.
 */
using System;

namespace TorteMex.PPS.Utility
{
	public class UnsupportedObjectVersionException : Exception
	{
		public UnsupportedObjectVersionException()
		{
		}

		public UnsupportedObjectVersionException(Type type, int version)
			: this(type.FullName, version)
		{
		}

		/// <summary>
		/// A null type name becomes an empty string in the message instead of throwing.
		/// </summary>
		public UnsupportedObjectVersionException(String type, int version)
			: base(String.Concat("The installed type '", (type ?? String.Empty), "' does not support object version ", version))
		{
		}
	}
}
