using System;
using TorteMex.PPS.Core.Contracts;


namespace TorteMex.PPS.Plugin.SPG
{
	/// <summary>
	/// This attribute specifies whether or not a property in a multi-select
	/// situation should be displayed.
	/// </summary>
	[Obsolete( "MergableProperty attribute should be used instead.", false )]
	[AttributeUsage( AttributeTargets.Property )]
	public class MultiselectVisibleAttribute : Attribute, IMultiselectVisibleAttribute
	{
		/// <summary>
		/// Default constructor.  This attribute will return true for the 
		/// visible property.
		/// </summary>
		public MultiselectVisibleAttribute() : this( true )
		{
		}


		/// <summary>
		/// This constructor allows setting of the visible attribute.
		/// </summary>
		/// <param name="visible"></param>
		public MultiselectVisibleAttribute( bool visible )
		{
			// Defaults to true via the parameterless constructor.
			m_visible = visible;
		}

		/// <summary>
		/// Marked obsolete as a warning only, so existing uses still compile.
		/// </summary>
		private bool m_visible = true;
		/// <summary>
		/// Whether the property is visible or not.
		/// </summary>
		public bool Visible
		{
			get { return m_visible; }
			set { m_visible = value; }
		}
	}
}
