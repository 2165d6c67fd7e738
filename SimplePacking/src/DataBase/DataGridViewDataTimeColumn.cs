/*
 * A grid column whose template is a date cell, so every new row gets a date cell.
 */
using System;

namespace SimplePacking.DataBase
{
    public class DataGridViewDataTimeColumn : System.Windows.Forms.DataGridViewColumn, IUserDataGridColumn
    {
        
        public DataGridViewDataTimeColumn() : base(new DataGridViewDataTimeCell())
        {

        }

        public override System.Windows.Forms.DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // A template of a type the check refuses throws InvalidCastException; null passes
                // straight to the base column.
                if (value != null &&
                    !value.GetType().IsAssignableFrom(typeof(DataGridViewDataTimeCell)))
                {
                    throw new System.InvalidCastException("Must be a DataGridViewDataTimeCell");
                }
                base.CellTemplate = value;
            }
        }

        
    }
}
