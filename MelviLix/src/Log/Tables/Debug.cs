/*
 * Returns one page of debug log rows that match a LogFilter. An optional time window is applied
 * first. After that, either a free-text search runs across path, name and value, or column filters
 * for type, path, name and value apply. Rows come back newest ID first, cut by Offset and Limit.
 * SetSearchCriteria runs before ColumnFilters is read.
 */
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace MelviLix.Log.Tables;


public class Debug : LogDatabaseTable<DebugLog>
{

	public override List<DebugLog> GetItemsFiltered(LogFilter filter)
	{
		// MaxValue and MinValue mean "no bound". Real bounds are exclusive, because the code uses
		// strict < and >.
		var hasEndTime = filter.EndTime != DateTime.MaxValue;
		var hasStartTime = filter.StartTime != DateTime.MinValue;

		filter.SetSearchCriteria(filter.SearchText, new List<string> { "path", "type", "name", "value" });

		// Enum.Parse ignores case here, so "warning" and "Warning" parse the same. A value that
		// names no DebugLogSourceType throws before any query runs.
		var sourceTypeFilters = filter.ColumnFilters.Where(x => x.ColumnName == "type").Select(x => (DebugLogSourceType)Enum.Parse(typeof(DebugLogSourceType), x.ColumnValue, true)).ToList();
		var pathFilters = filter.ColumnFilters.Where(x => x.ColumnName == "path").Select(x => x.ColumnValue).ToList();
		var nameFilters = filter.ColumnFilters.Where(x => x.ColumnName == "name").Select(x => x.ColumnValue).ToList();
		var valueFilters = filter.ColumnFilters.Where(x => x.ColumnName == "value").Select(x => x.ColumnValue).ToList();

		// Named column filters take precedence. The plain search text is only used when none of
		// the four columns has a filter.
		var noColumnSearch = !sourceTypeFilters.Any() && !pathFilters.Any() && !nameFilters.Any() && !valueFilters.Any();
		
		DebugLogSourceType? sourceTypeNoColumn = null;
		if (noColumnSearch)
		{
			// Filters with an empty column name are tried as source types, and only the first one
			// that parses is kept.
			var st = Helpers.EnumHelpers.ToEnumList<DebugLogSourceType>(filter.ColumnFilters.Where(x => x.ColumnName == string.Empty)
				.Select(x => x.ColumnValue).ToList());
			if (st.Count > 0)
			{
				sourceTypeNoColumn = st.First();
			}
		}

		using var db = GetDb();

		var later = db.Set<DebugLog>().AsNoTracking();
		if (hasEndTime)
		{
			later = later.Where(x => x.Time < filter.EndTime);
		}
		if (hasStartTime)
		{
			later = later.Where(x => x.Time > filter.StartTime);
		}

		if (noColumnSearch)
		{
			if (sourceTypeNoColumn != null)
			{
				// A row matches when its source type equals the parsed type or when the search
				// text appears in any of the three text columns.
				later = later.Where(x => ((int?)x.SourceType == (int?)sourceTypeNoColumn || EF.Functions.Like(x.Path, string.Format("%{0}%", filter.SearchText))
				                                                                          || EF.Functions.Like(x.Name, string.Format("%{0}%", filter.SearchText))
				                                                                          || EF.Functions.Like(x.Value, string.Format("%{0}%", filter.SearchText))));
			}
			else
			{
				later = later.Where(x => EF.Functions.Like(x.Path, string.Format("%{0}%", filter.SearchText))
				                         || EF.Functions.Like(x.Name, string.Format("%{0}%", filter.SearchText))
				                         || EF.Functions.Like(x.Value, string.Format("%{0}%", filter.SearchText)));
			}
		}
		else
		{
			// Each type filter adds another AND condition, so two different types together return
			// no rows.
			foreach (var query in sourceTypeFilters)
			{
				later = later.Where(x => x.SourceType == query);
			}

			// Values for the same column are joined with OR, and the three columns are joined with
			// AND.
			later = ApplyColumnFilters(later, pathFilters, x => x.Path);
			later = ApplyColumnFilters(later, nameFilters, x => x.Name);
			later = ApplyColumnFilters(later, valueFilters, x => x.Value);
		}

		// Paging happens after ordering. For example, Offset 20 and Limit 10 return the 21st to
		// 30th newest rows.
		later = later.OrderByDescending(log => log.ID)
					 .Skip(filter.Offset)
					 .Take(filter.Limit);

		var logData = later.ToList();

		return logData;
	}

}
