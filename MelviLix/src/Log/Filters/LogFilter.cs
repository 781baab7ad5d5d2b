using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace MelviLix.Log.Filters
{
    /// <summary>
    /// What a log panel asks of the controller's log: the page (newest first), an optional end time
    /// (messages up to the picked time) and a search text. The search text may hold column terms
    /// ("user:admin", "message:\"door open\"") that <see cref="SetSearchCriteria"/> splits into
    /// <see cref="ColumnFilters"/>; the other words are terms for any column.
    /// </summary>
    [Serializable]
    public class LogFilter
    {
        public LogFilter()
        {
        }

        public LogFilter(bool endTimeEnabled, DateTime endTime, string searchText, int currentPage)
        {
            if (endTimeEnabled)
            {
                this.EndTime = endTime;
            }
            this.SearchText = searchText ?? string.Empty;
            this.SearchStrings = SplitWords(this.SearchText);
            this.CurrentPage = currentPage;
        }

        /// <summary>Page number, 1 = the newest messages.</summary>
        public int CurrentPage { get; set; } = 1;

        /// <summary>Messages per page.</summary>
        public int Limit { get; set; } = 100;

        /// <summary>Number of newest messages before the current page.</summary>
        public int Offset
        {
            get { return Math.Max(0, CurrentPage - 1) * Limit; }
        }

        /// <summary>Rows skipped from the start of an oldest-first table to reach the current page.</summary>
        public int Skip { get; set; }

        /// <summary>Only messages after this time; DateTime.MinValue = no limit.</summary>
        public DateTime StartTime { get; set; } = DateTime.MinValue;

        /// <summary>Only messages before this time; DateTime.MaxValue = no limit.</summary>
        public DateTime EndTime { get; set; } = DateTime.MaxValue;

        public string SearchText { get; set; } = string.Empty;

        /// <summary>The words of the search text (a message matches when it holds one of them).</summary>
        public List<string> SearchStrings { get; set; } = new List<string>();

        /// <summary>The search terms, set by <see cref="SetSearchCriteria"/>.</summary>
        public List<ColumnFilter> ColumnFilters { get; set; } = new List<ColumnFilter>();

        /// <summary>Culture of the user who searches: search words are looked up in the message translations of it.</summary>
        public string UserCulture { get; set; } = CultureInfo.CurrentUICulture.Name;

        /// <summary>
        /// Splits <paramref name="searchText"/> into <see cref="ColumnFilters"/>: a term "column:value" whose
        /// column is one of <paramref name="columns"/> (any case) searches that column; every other term
        /// gets an empty column name. Values may be quoted to hold spaces.
        /// </summary>
        public void SetSearchCriteria(string searchText, List<string> columns)
        {
            this.SearchText = searchText ?? string.Empty;
            this.ColumnFilters = new List<ColumnFilter>();

            foreach (string term in SplitWords(this.SearchText))
            {
                int colon = term.IndexOf(':');
                if (colon > 0 && colon < term.Length - 1)
                {
                    string name = term.Substring(0, colon);
                    string column = columns?.FirstOrDefault(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
                    if (column != null)
                    {
                        ColumnFilters.Add(new ColumnFilter(column, term.Substring(colon + 1)));
                        continue;
                    }
                }
                ColumnFilters.Add(new ColumnFilter(string.Empty, term));
            }
        }

        // Words separated by white space; double quotes keep spaces inside a word and are removed.
        private static List<string> SplitWords(string text)
        {
            var words = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return words;
            }

            var current = new StringBuilder();
            bool quoted = false;
            foreach (char c in text)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (current.Length > 0)
                    {
                        words.Add(current.ToString());
                        current.Clear();
                    }
                }
                else
                {
                    current.Append(c);
                }
            }
            if (current.Length > 0)
            {
                words.Add(current.ToString());
            }
            return words;
        }
    }
}
