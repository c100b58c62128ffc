/*
 * Signals that an installed type cannot read a stored object version, and names both the type and
 * the version in the message.
 */
using System;

namespace TorteMex.PPS.Utility
{
  public class UnsupportedObjectVersionException : Exception
  {
    public UnsupportedObjectVersionException()
      : base()
    {
    }

    public UnsupportedObjectVersionException(Type type, int version) : this(type.FullName, version)
    {
    }

    /// <summary>
    /// A null type name appears in the message as empty quotes.
    /// </summary>
    public UnsupportedObjectVersionException(string type, int version)
      : base(@"The installed type '" + (type ?? string.Empty) + @"' does not support object version " + version)
    {
    }
  }
}
