/*
 * A grid column whose cells are DataGridViewNumericCell, built from a precision, a minimum value
 * or the defaults.
 */
using System;
using System.Windows.Forms;

namespace SimplePacking.DataBase
{
    public class DataGridViewNumericColumn : DataGridViewColumn, IUserDataGridColumn
    {
        /// <summary>
        /// An integer literal such as 2 picks this precision overload, while a decimal such as 1m
        /// picks the minimum-value one.
        /// </summary>
        public DataGridViewNumericColumn(int precision) : 
            base(new DataGridViewNumericCell(precision))
        {
        }

        public DataGridViewNumericColumn(decimal minValue) : 
            base(new DataGridViewNumericCell(minValue))
        {
        }

        public DataGridViewNumericColumn() :
            base(new DataGridViewNumericCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                // A null template passes straight to the base setter.
                if (value != null && !value.GetType().IsAssignableFrom(typeof (DataGridViewNumericCell)))
                {
                    throw new InvalidCastException("Must be a DataGridViewNumericCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}
