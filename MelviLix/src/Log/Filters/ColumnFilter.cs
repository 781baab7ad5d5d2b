using System;

namespace MelviLix.Log.Filters
{
    /// <summary>
    /// One term of a log search: a value searched in one column, or in any column when
    /// <see cref="ColumnName"/> is empty.
    /// </summary>
    [Serializable]
    public class ColumnFilter
    {
        public ColumnFilter()
        {
        }

        public ColumnFilter(string columnName, string columnValue)
        {
            this.ColumnName = columnName;
            this.ColumnValue = columnValue;
        }

        public string ColumnName { get; set; } = string.Empty;
        public string ColumnValue { get; set; } = string.Empty;
    }
}
