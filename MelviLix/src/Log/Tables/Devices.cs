/*
 * Returns one page of device log rows. It builds a raw SELECT with LIKE conditions on Message and
 * Device, passed as parameters. Time bounds, column filters, ordering and paging are then composed
 * on top with LINQ. Message terms are extended with the keys that Translator returns for them in
 * the user's culture.
 */
using MelviLix.Database;
using MelviLix.Helpers.Translations;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using Microsoft.EntityFrameworkCore;
using SIPSorcery.Sys;
using System.Text;

namespace MelviLix.Log.Tables;


public class Devices : LogDatabaseTable<DevicesLog>
{

	public override List<DevicesLog> GetItemsFiltered(LogFilter filter)
	{
		var hasEndTime = filter.EndTime != DateTime.MaxValue;
		var hasStartTime = filter.StartTime != DateTime.MinValue;

		filter.SetSearchCriteria(filter.SearchText, new List<string> { "device", "message" });
		var deviceFilters = filter.ColumnFilters.Where(x => x.ColumnName == "device").Select(x => x.ColumnValue).ToList();
		var messageFilters = filter.ColumnFilters.Where(x => x.ColumnName == "message").Select(x => x.ColumnValue).ToList();

		var noColumnSearch = !deviceFilters.Any() && !messageFilters.Any();
		// With no column filters, the search text is searched in both Message and Device.
		if (noColumnSearch && !filter.SearchText.IsNullOrBlank())
		{
			messageFilters.Add(filter.SearchText);
			deviceFilters.Add(filter.SearchText);
		}

		// The typed texts are kept, so both the text and any keys found for it are matched.
		var translatedFilters = new List<string>(messageFilters);
		if (messageFilters.Any())
		{
			translatedFilters.AddRange(Translator.GetKeysFromTexts(messageFilters,
				filter.UserCulture));
		}

		var sql = new StringBuilder("SELECT * FROM Devices");
		var sqlParameters = new List<object>();
		// WHERE is only written when there are conditions; otherwise every row is selected.
		if (translatedFilters.Any() || deviceFilters.Any())
		{
			sql.Append(" WHERE ");
		}

		if (translatedFilters.Any())
		{
			sql.Append(OrLikeParameters("Message", translatedFilters, sqlParameters));
		}

		// The Message group and the Device group are joined with OR.
		if (translatedFilters.Any() && deviceFilters.Any())
		{
			sql.Append(" OR ");
		}

		if (deviceFilters.Any())
		{
			sql.Append(OrLikeParameters("Device", deviceFilters, sqlParameters));
		}

		using var db = GetDb();

		var later = db.Set<DevicesLog>().FromSqlRaw(sql.ToString(), sqlParameters.ToArray());
		if (hasEndTime)
		{
			later = later.Where(x => x.Time < filter.EndTime);
		}

		if (hasStartTime)
		{
			later = later.Where(x => x.Time > filter.StartTime);
		}

		if (!noColumnSearch)
		{
			later = ApplyColumnFilters(later, deviceFilters, x => x.Device);
		}

		later = later.OrderByDescending(log => log.ID)
					 .Skip(filter.Offset)
					 .Take(filter.Limit);

		var logData = later.ToList();

		return logData;
	}

	/// <summary>
	/// Each placeholder number is the parameter count at that moment, so numbering continues across
	/// calls. For example, two message terms and then one device term give "(Message LIKE {0} OR
	/// Message LIKE {1}) OR (Device LIKE {2})". FromSqlRaw binds these placeholders to
	/// sqlParameters in that order.
	/// </summary>
	private static string OrLikeParameters(string column, List<string> searchQueries, List<object> parameters)
	{
		var queries = new List<string>();
		foreach (var query in searchQueries)
		{
			queries.Add(column + " LIKE {" + parameters.Count + "}");
			parameters.Add("%" + query + "%");
		}
		return "(" + string.Join(" OR ", queries) + ")";
	}

}
