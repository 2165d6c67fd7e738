/*
 * A combo-box column whose template, and so every new row's cell, is a resetable cell; the bool
 * constructor chooses whether those cells show the reset button.
 */
using System;
using System.Windows.Forms;

namespace SimplePacking.DataBase
{
    public class DataGridViewComboBoxResetableColumn : DataGridViewComboBoxColumn
    {
        /// <summary>
        /// Mirrors the template this column set, so the getter returns the same cell the base
        /// column holds.
        /// </summary>
        private DataGridViewCell m_cellTemplate;
        public DataGridViewComboBoxResetableColumn()
        {
            CellTemplate = new DataGridViewComboBoxResetableCell();
        }
        public DataGridViewComboBoxResetableColumn(bool enableResetable)
        {
            CellTemplate = new DataGridViewComboBoxResetableCell()
            {
                EnableResetButton = enableResetable
            };
        }
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return m_cellTemplate;
            }
            set
            {
                // A template of a type the check refuses throws InvalidCastException; null is let
                // through.
                if (value != null && !value.GetType().IsAssignableFrom(typeof(DataGridViewComboBoxResetableCell)))
                {
                    throw new InvalidCastException("Must be a DataGridViewComboBoxResetableCell");
                }
                // The base column's own properties (DataSource, DisplayMember, ...) act on the
                // base template, so it is the same cell.
                base.CellTemplate = m_cellTemplate = value;
            }
        }
    }
}
