/*
 * Builds and runs a filtered, paged query over admin log rows. The filter's time bounds, column
 * filters and free-text search become Where clauses on a no-tracking query. That query is then
 * ordered by descending ID and paged by the filter's offset and limit. A filter with no user, type
 * or message column filters takes the free-text path. Otherwise only the column filters apply, and
 * the search text is not matched in the query itself.
 */
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using MelviLix.Log.Helpers;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace MelviLix.Log.Tables
{
    public class Admin : LogDatabaseTable<AdminLog>
    {
        public override List<AdminLog> GetItemsFiltered(LogFilter filter)
        {
            using (DbContext db = GetDb())
            {
                string? searchText = filter.SearchText;

                // DateTime.MaxValue and DateTime.MinValue stand for an open bound, so a filter
                // holding either sentinel skips the matching time clause.
                bool filterEndTime = filter.EndTime != DateTime.MaxValue;
                bool filterStartTime = filter.StartTime != DateTime.MinValue;

                filter.SetSearchCriteria(searchText, new List<string>
                {
                    "user",
                    "type",
                    "message"
                });

                List<string> userColumnFilters = filter.ColumnFilters.Where(x => x.ColumnName == "user").Select(x => x.ColumnValue).ToList();
                // Enum.Parse ignores case here, so values that differ only in case give the same
                // member; a value naming no member throws before any query runs.
                List<AdminLogSourceType> typeColumnFilters = filter.ColumnFilters.Where(x => x.ColumnName == "type").Select(x => (AdminLogSourceType)Enum.Parse(typeof(AdminLogSourceType), x.ColumnValue, true)).ToList();
                List<string> messageColumnFilters = filter.ColumnFilters.Where(x => x.ColumnName == "message").Select(x => x.ColumnValue).ToList();

                // Free-text mode is chosen only when none of the three named columns carries a
                // filter.
                bool filterPopup = userColumnFilters.Any() == false && typeColumnFilters.Any() == false && messageColumnFilters.Any() == false;

                AdminLogSourceType? sourceTypeNoColumn = null;
                if (filterPopup)
                {
                    // Filters with an empty column name are read as source types, and only the
                    // first one found is used.
                    List<AdminLogSourceType> typeSearchList = EnumHelpers.ToEnumList<AdminLogSourceType>(filter.ColumnFilters.Where(x => x.ColumnName == string.Empty).Select(x => x.ColumnValue).ToList());
                    if (typeSearchList.Count > 0)
                    {
                        sourceTypeNoColumn = typeSearchList.First();
                    }
                }

                IQueryable<AdminLog> searchQuery = db.Set<AdminLog>().AsNoTracking();

                if (filterEndTime)
                {
                    // Both time bounds are exclusive, so a row stamped exactly at EndTime or
                    // StartTime is left out.
                    searchQuery = searchQuery.Where(x => x.Time < filter.EndTime);
                }

                if (filterStartTime)
                {
                    searchQuery = searchQuery.Where(x => x.Time > filter.StartTime);
                }

                if (filterPopup)
                {
                    if (sourceTypeNoColumn != null)
                    {
                        // A row matches when any one of these three tests holds, so a source-type
                        // hit also returns rows whose user and message lack the search text.
                        searchQuery = searchQuery.Where(x => x.SourceType == sourceTypeNoColumn || EF.Functions.Like(x.User, string.Format("%{0}%", filter.SearchText)) || EF.Functions.Like(x.Message, string.Format("%{0}%", filter.SearchText)));
                    }
                    else
                    {
                        searchQuery = searchQuery.Where(x => EF.Functions.Like(x.User, string.Format("%{0}%", filter.SearchText)) || EF.Functions.Like(x.Message, string.Format("%{0}%", filter.SearchText)));
                    }
                }
                else
                {
                    // Each type filter adds its own Where, so the filters combine with AND, and
                    // two different types match no row.
                    foreach (AdminLogSourceType query in typeColumnFilters)
                    {
                        searchQuery = searchQuery.Where(x => x.SourceType == query);
                    }

                    searchQuery = ApplyColumnFilters(searchQuery, userColumnFilters, x => x.User);
                    searchQuery = ApplyColumnFilters(searchQuery, messageColumnFilters, x => x.Message);
                }

                // Paging is applied after ordering, so with Offset 20 and Limit 10 the rows with
                // the 21st to 30th highest IDs are returned.
                searchQuery = searchQuery.OrderByDescending(log => log.ID).Skip(filter.Offset).Take(filter.Limit);

                return searchQuery.ToList();
            }
        }
    }
}
