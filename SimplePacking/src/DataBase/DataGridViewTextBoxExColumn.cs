/*
 * A grid column whose cells are DataGridViewTextBoxExCell. CreateDataGridViewColumn uses it for
 * every column type except decimal and DateTime.
 */
using System;
using System.Windows.Forms;

namespace SimplePacking.DataBase
{
    /// <summary>
    /// Similar to <see cref="DataGridViewColumn"/>
    /// </summary>
    public class DataGridViewTextBoxExColumn : DataGridViewColumn, IUserDataGridColumn
    {
        public DataGridViewTextBoxExColumn() :
            base(new DataGridViewTextBoxExCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                // A null template is let through to the base setter.
                if (value != null &&
                    !value.GetType().IsAssignableFrom(typeof(DataGridViewTextBoxExCell)))
                {
                    throw new InvalidCastException("Must be a DataGridViewTextBoxExCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}
