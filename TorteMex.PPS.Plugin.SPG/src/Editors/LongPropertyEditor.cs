using TorteMex.PPS.Plugin.SPG.InPlaceControls;
using TorteMex.PPS.Plugin.SPG.Validation;
using VisualHint.SmartPropertyGrid;


namespace TorteMex.PPS.Plugin.SPG.Editors
{
	/// <summary>
	/// This editor supports proper handling of LongPropertyValidatorAttributes in addition
	/// to Multi Select and undefined selected state display.
	/// </summary>
	public class LongPropertyEditor : PropertyEditor
	{
		/// <summary>
		/// TheEditorName
		/// </summary>
		public const string EditorName = "LongPropertyEditor";


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="propertyEditor"></param>
		public LongPropertyEditor( PropertyGrid propertyEditor )
			: base( propertyEditor, typeof( InPlaceLongControl ) )
		{
		}


		/// <summary>
		/// MinimumValue
		/// </summary>
		public long MinimumValue
		{
			get
			{
				// The in-place control may not exist yet, so it is created before the range is
				// read or written through it.
				CreateControl();

				return ( ( InPlaceLongControl ) mInPlaceCtrl ).MinimumValue;
			}
			set
			{
				CreateControl();

				( ( InPlaceLongControl ) mInPlaceCtrl ).MinimumValue = value;
			}
		}


		/// <summary>
		/// MaximumValue
		/// </summary>
		public long MaximumValue
		{
			get
			{
				CreateControl();

				return ( ( InPlaceLongControl ) mInPlaceCtrl ).MaximumValue;
			}
			set
			{
				CreateControl();

				( ( InPlaceLongControl ) mInPlaceCtrl ).MaximumValue = value;
			}
		}
	}
}
