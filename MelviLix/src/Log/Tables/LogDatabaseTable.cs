/*
 * Base class for the log tables. Every context it opens is a LogDatabase. Adding a LogDataCommon
 * item stores the current time in LogUpdates. It also provides helpers that build LIKE filters as
 * SQL text or as query expressions.
 */
using MelviLix.Database;
using MelviLix.Log.Common;
using Microsoft.EntityFrameworkCore;
using System.Collections.Immutable;
using System.Linq.Expressions;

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
		// Only the first item is checked and passed on, and an empty list records nothing.
		if (items.FirstOrDefault() is LogDataCommon common)
		{
			LogUpdates.UpdateLastTime(common, DateTime.Now);
		}
	}

	/// <summary>
	/// The row is added first, and DeleteExceedingByTime then trims with the new row included.
	/// </summary>
	public void AddItemAndDeleteExceeding(T item, int rowsLimit)
	{
		AddItem(item);
		DeleteExceedingByTime(rowsLimit);
	}

	public static string OrLikeFilters(string column, List<string> searchQueries)
	{
		// The values are written into the SQL text inside double quotes, with inner quotes
		// doubled, and a null value becomes "%%". For example, Name with [a"b] gives (Name LIKE
		// "%a""b%").
		var queries = searchQueries.Select(x => column + " LIKE \"%" + x?.Replace("\"", "\"\"") + "%\"").ToImmutableList();
		return "(" + string.Join(" OR ", queries) + ")";
	}

	// Rows whose column contains one of the values (LIKE, values passed as parameters); no values: all rows.
	protected static IQueryable<T> ApplyColumnFilters(IQueryable<T> query, List<string> values, Expression<Func<T, string>> column)
	{
		Expression? body = null;
		foreach (var value in values)
		{
			// The pattern is read from a field of a constant object, which EF Core turns into a
			// query parameter instead of inlining the text.
			var pattern = new LikePattern { Value = "%" + value + "%" };
			Expression like = Expression.Call(typeof(DbFunctionsExtensions), nameof(DbFunctionsExtensions.Like), Type.EmptyTypes,
				Expression.Constant(EF.Functions), column.Body, Expression.Field(Expression.Constant(pattern), nameof(LikePattern.Value)));
			body = body == null ? like : Expression.OrElse(body, like);
		}
		// The lambda reuses column.Parameters because column.Body refers to that parameter.
		return body == null ? query : query.Where(Expression.Lambda<Func<T, bool>>(body, column.Parameters));
	}

	private sealed class LikePattern
	{
		public string Value = string.Empty;
	}

}
