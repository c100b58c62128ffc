using System;
using VisualHint.SmartPropertyGrid;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.SPG.Editors
{
	/// <summary>
	/// This property attribute allows users to set the editor 
	/// implementation to be used for the property in the Smart
	/// Property Grid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class PropertyEditorAttribute : PropertyFeelAttribute, IPropertyEditorAttribute
	{
		/// <summary>
		/// Constructor that takes the name of the the property editor to instantiate.
		/// </summary>
		/// <param name="propertyEditorName"></param>
		public PropertyEditorAttribute( string propertyEditorName ) : base( propertyEditorName )
		{}


		/// <summary>
		/// This is the name of the Property Editor that will be instantiated.
		/// </summary>
		public string EditorName
		{
			// The editor name is the feel name passed to the base, which the grid uses to choose
			// the editor, for example LongPropertyEditor.EditorName.
			get { return PropertyFeelName; }
		}
	}
}
