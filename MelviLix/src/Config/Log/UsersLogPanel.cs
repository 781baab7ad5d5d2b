/*
 * Log panel for UsersLog entries. GenerateCloumns adds Time, User, Type and Message columns, and
 * SetRow fills one grid row from an entry and tags the row with that entry. CheckFilter matches
 * search strings against the user name only.
 */
using System.Linq;
using System.Windows.Forms;
using MelviLix.Config.Log;
using MelviLix.Log.Filters;
using MelviLix.Log.Common;
using MelviLix.Log.Data;

namespace MelviLix.Config.Log
{
	public class UsersLogPanel : BaseLogPanel
	{
		public override string TableName => UsersLog.TableName;

		public override void GenerateCloumns()
		{
			DataGridViewTextBoxColumn headerTime = new DataGridViewTextBoxColumn
			{
				HeaderText = "Time",
				Name = "Time",
				Width = 150,
				SortMode = DataGridViewColumnSortMode.NotSortable
			};
			DataGridViewTextBoxColumn headerUser = new DataGridViewTextBoxColumn
			{
				HeaderText = "User",
				Name = "User",
				Width = 100,
				SortMode = DataGridViewColumnSortMode.NotSortable
			};
			DataGridViewTextBoxColumn headerType = new DataGridViewTextBoxColumn
			{
				HeaderText = "Type",
				Name = "Type",
				Width = 100,
				SortMode = DataGridViewColumnSortMode.NotSortable
			};
			// Message fills the remaining width while the other columns keep fixed widths.
			DataGridViewTextBoxColumn headerMessage = new DataGridViewTextBoxColumn
			{
				HeaderText = "Message",
				Name = "Message",
				AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
				SortMode = DataGridViewColumnSortMode.NotSortable
			};
			Grid.Columns.AddRange(new DataGridViewColumn[]
			{
				headerTime, headerUser, headerType, headerMessage
			});
		}

		/// <summary>
		/// Cell names here must match the column Names set in GenerateCloumns. Any LogDataCommon
		/// that is not a UsersLog makes the cast throw InvalidCastException.
		/// </summary>
		public override void SetRow(LogDataCommon data, DataGridViewRow theRow)
		{
			UsersLog varLog = (UsersLog)data;
			theRow.Tag = varLog;
			theRow.Cells["Time"].Value = varLog.Time;
			theRow.Cells["User"].Value = varLog.User;
			theRow.Cells["Type"].Value = varLog.SourceType;
			theRow.Cells["Message"].Value = varLog.Message;
		}

		public override bool CheckFilter(LogDataCommon data, LogFilter filter)
		{
			// Case-insensitive substring match on User only, so "adm" matches "Admin". An empty
			// search list matches no entry.
			return filter.SearchStrings.Any(s => ((UsersLog)data).User.ToLower().Contains(s.ToLower()));
		}
	}
}
