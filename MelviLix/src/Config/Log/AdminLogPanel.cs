/*
 * Shows admin log entries in a four-column grid by filling in the hooks of BaseLogPanel: the table
 * to read, the columns to build, how one entry fills a row, and whether an entry passes a filter.
 * The column names set up in GenerateCloumns are the keys SetRow uses to find each cell.
 */
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using System.Linq;
using System.Windows.Forms;

namespace MelviLix.Config.Log
{
    public class AdminLogPanel : BaseLogPanel
    {
        /// <summary>
        /// The global:: prefix makes the name start from the root namespace, so it isn't read as a
        /// path under this panel's own MelviLix.Config.Log namespace.
        /// </summary>
        public override string TableName => global::MelviLix.Log.Data.AdminLog.TableName;

        public override void GenerateCloumns()
        {

            // Each Name is the key SetRow uses in Cells[...], so renaming a column here means
            // changing SetRow too.
            DataGridViewTextBoxColumn timeColumn = new DataGridViewTextBoxColumn
            {
                HeaderText = "Time",
                Name = "Time",
                Width = 150,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };

            DataGridViewTextBoxColumn userColumn = new DataGridViewTextBoxColumn
            {
                HeaderText = "User",
                Name = "User",
                Width = 100,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };

            DataGridViewTextBoxColumn typeColumn = new DataGridViewTextBoxColumn
            {
                HeaderText = "Type",
                Name = "Type",
                Width = 100,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };

            // Fill mode gives Message whatever width is left after the three fixed columns (150 +
            // 100 + 100 pixels).
            DataGridViewTextBoxColumn messageColumn = new DataGridViewTextBoxColumn
            {
                HeaderText = "Message",
                Name = "Message",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };

            Grid.Columns.AddRange(timeColumn, userColumn, typeColumn, messageColumn);
        }

        public override void SetRow(LogDataCommon data, DataGridViewRow theRow)
        {
            // The cast throws if an entry of another log type is passed in.
            var log = (AdminLog)data;
            // Tag keeps the whole entry on the row, so code holding only the row can reach the
            // AdminLog behind it.
            theRow.Tag = log;
            theRow.Cells["Time"].Value = log.Time;
            theRow.Cells["User"].Value = log.User;
            theRow.Cells["Type"].Value = log.SourceType;
            theRow.Cells["Message"].Value = log.Message;
        }

        public override bool CheckFilter(LogDataCommon data, LogFilter filter)
        {
            // Only User is searched, and case is ignored: "adm" matches user "Admin". An empty
            // SearchStrings list makes Any return false, so no entry passes.
            return filter.SearchStrings.Any(s => 
                   ((AdminLog)data).User.ToLower().Contains(s.ToLower()));
        }
    }
}
