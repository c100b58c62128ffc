/*
 * Check box column whose template makes every new cell a DataGridViewExCheckBoxCell.
 */
namespace TorteMex.PPS.UI.Core
{
    public class DataGridViewExCheckBoxColumn : System.Windows.Forms.DataGridViewCheckBoxColumn
    {
        public DataGridViewExCheckBoxColumn()
        {
            CellTemplate = new DataGridViewExCheckBoxCell();
        }
    }
}
