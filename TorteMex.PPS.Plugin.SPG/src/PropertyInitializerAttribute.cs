/*
 * Records a Type supplied at construction on a class and returns it unchanged through the Type
 * property.
 */
namespace TorteMex.PPS.Plugin.SPG
{
  using System;
  using TorteMex.PPS.Core.Contracts;

  [AttributeUsage(AttributeTargets.Class)]
  public class PropertyInitializerAttribute : Attribute
  {
    private Type m_type;
    public PropertyInitializerAttribute(Type type)
    {
      m_type = type;
    }

    public Type Type
    {
      get { return m_type; }
    }
  }
}
