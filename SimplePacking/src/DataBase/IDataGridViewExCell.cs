/*
 * Lets a cell take a mouse click; true stops DataGridViewEx's default click handling.
 */
using System.Windows.Forms;

namespace SimplePacking.DataBase
{
    internal interface IDataGridViewExCell
    {
        bool ProcessClick(MouseEventArgs args);
    }
}
