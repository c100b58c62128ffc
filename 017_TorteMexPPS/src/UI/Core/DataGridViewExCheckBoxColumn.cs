/*
 * Makes every cell this column creates a DataGridViewExCheckBoxCell, so each one can be disabled.
 */
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
	public class DataGridViewExCheckBoxColumn : DataGridViewCheckBoxColumn
	{
		#region Constructor

		public DataGridViewExCheckBoxColumn()
		{
			this.CellTemplate = new DataGridViewExCheckBoxCell();
		}
		#endregion
	}
}
