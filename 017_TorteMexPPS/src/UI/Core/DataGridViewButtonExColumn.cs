/*
 * Button grid column whose new cells are cloned from a DataGridViewButtonExCell template.
 */
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
    public class DataGridViewButtonExColumn : DataGridViewButtonColumn
    {
        public DataGridViewButtonExColumn()
        {
            this.CellTemplate = new DataGridViewButtonExCell();
        }
    }
}
