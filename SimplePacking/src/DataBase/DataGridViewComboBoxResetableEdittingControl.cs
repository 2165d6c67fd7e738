/*
 * An editor type the resetable cell names, so that cell can find its own editor.
 */
using System.Windows.Forms;

namespace SimplePacking.DataBase
{
    public class DataGridViewComboBoxResetableEdittingControl : DataGridViewComboBoxEditingControl
    {
        
    }
}
