/*
 * Carries an assembly name and a type name to event handlers, which can resolve them and return
 * the resolved Type through BindedType.
 */
using System;

namespace TorteMex.PPS.Utility
{
  public class BindTypeEventArgs : EventArgs
  {
    public BindTypeEventArgs(string assemblyName, string typeName)
    {
      this.m_assemblyName = assemblyName;
      this.m_typeName = typeName;
    }

    public string AssemblyName
    {
      get
      {
        return (this.m_assemblyName);
      }
    }

    public string TypeName
    {
      get
      {
        return (this.m_typeName);
      }
    }

    /// <summary>
    /// Starts as null; only a handler sets it.
    /// </summary>
    public Type BindedType
    {
      get;
      set;
    }

    private string m_assemblyName;
    private string m_typeName;
  }
}
