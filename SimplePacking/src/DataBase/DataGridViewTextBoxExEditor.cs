using System.Windows.Forms;

namespace SimplePacking.DataBase
{
    /// <summary>
    /// The text editor of DataGridViewTextBoxExCell.
    /// </summary>
    public class DataGridViewTextBoxExEditor : DataGridViewTextBoxEditingControl
    {
    }
}
