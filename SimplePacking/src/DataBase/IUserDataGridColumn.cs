namespace SimplePacking.DataBase
{
    /// <summary>
    /// Marks the grid columns made by DataGridViewEx.CreateDataGridViewColumn for a table column.
    /// </summary>
    public interface IUserDataGridColumn
    {
    }
}
