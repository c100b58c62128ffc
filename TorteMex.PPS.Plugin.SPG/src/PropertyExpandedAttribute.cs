using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.SPG
{
	/// <summary>
	/// Specifies that a property should be expanded when used with a SmartPropertyGrid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
	public class PropertyExpandedAttribute : Attribute , IPropertyExpandedAttribute
	{
		/// <summary>
		/// Defaults to true when the attribute is applied without an argument, so the property
		/// is expanded unless expanded is set to false explicitly.
		/// </summary>
		private bool m_expanded;

		/// <summary>
		/// Constructor.
		/// </summary>
		public PropertyExpandedAttribute()
			: this(true)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="expanded">
		/// True if the property should be expanded when used with a SmartPropertyGrid.
		/// </param>
		public PropertyExpandedAttribute(bool expanded)
		{
			m_expanded = expanded;
    }

    /// <summary>
    /// True to expand the property when used with the SmartPropertyGrid control.
    /// </summary>
    public bool Expanded
    {
      get
      {
        return m_expanded;
      }
    }
	}
}
