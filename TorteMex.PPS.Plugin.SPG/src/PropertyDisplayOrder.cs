using VisualHint.SmartPropertyGrid;


namespace TorteMex.PPS.Plugin.SPG
{
	/// <summary>
	/// Since there aren't any other known attributes available for
	/// display order in the Smart Property Grid, we are using this
	/// pretty generic attribute.
	/// </summary>
	[System.AttributeUsage( System.AttributeTargets.Class | System.AttributeTargets.Property )]
	public class PropertyDisplayOrder : SortedPropertyAttribute
	{
		/// <summary>
		/// Default constructor, properties default to uncategorized.
		/// </summary>
		public PropertyDisplayOrder() : this( int.MaxValue )
		{
		}
	

		/// <summary>
		/// Constructor that allows a user to specify the sort order.
		/// </summary>
		/// <param name="sortOrder">Specifies the display order</param>
		public PropertyDisplayOrder( int sortOrder ) : base( sortOrder )
		{
		}	
	}
}
