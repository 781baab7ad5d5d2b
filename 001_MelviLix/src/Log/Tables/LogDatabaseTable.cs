using MelviLix.Database;
using MelviLix.Log.Common;
using Microsoft.EntityFrameworkCore;
using System.Collections.Immutable;

namespace MelviLix.Log.Tables;

public class LogDatabaseTable<T> : DatabaseTable<T> where T : DbItemBase, IDbItem, new()
{

	public override DbContext GetDb()
	{
		return new LogDatabase(true);
	}

	public override void AddItem(T item)
	{
		base.AddItem(item);
		if (item is LogDataCommon common)
		{
			LogUpdates.UpdateLastTime(common, DateTime.Now);
		}
	}

	public override void AddItems(List<T> items)
	{
		base.AddItems(items);
		if (items.FirstOrDefault() is LogDataCommon common)
		{
			LogUpdates.UpdateLastTime(common, DateTime.Now);
		}
	}

	public void AddItemAndDeleteExceeding(T item, int rowsLimit)
	{
		AddItem(item);
		DeleteExceedingByTime(rowsLimit);
	}

	public static string OrLikeFilters(string column, List<string> searchQueries)
	{
		var queries = searchQueries.Select(x => column + " LIKE \"%" + x?.Replace("\"", "\"\"") + "%\"").ToImmutableList();
		return "(" + string.Join(" OR ", queries) + ")";
	}

}
