// Stand-in for Microsoft SQL Server: turns the T-SQL the SQL plug-ins send into SQLite SQL
// (SET DATEFORMAT, TOP n, CAST(... as date), strings compared with datetime columns).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    public class SqlTranslator
    {
        public const string CanonicalFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private static readonly Regex SetDateFormat = new Regex(@"^\s*SET\s+DATEFORMAT\s+(\w+)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(@"^\s*select\s+top\s*\(?\s*(\d+)\s*\)?\s+", RegexOptions.IgnoreCase);
        private static readonly Regex CastAsDate = new Regex(@"CAST\s*\(\s*(.+?)\s+as\s+date\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex Comparison = new Regex(@"([\w.]+)\s*(>=|<=|<>|!=|=|<|>)\s*(@\w+|'[^']*')");
        private static readonly string[] IsoFormats =
        {
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm", "yyyy-MM-dd HH:mm",
            "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss.FFFFFFF"
        };

        private readonly SqliteConnection _db;
        private HashSet<string> _dateColumns;

        /// <summary>
        /// Order of day, month and year in date strings, as SET DATEFORMAT gives it; mdy by default.
        /// </summary>
        public string DateFormat { get; private set; }

        public SqlTranslator(SqliteConnection db)
        {
            _db = db;
            DateFormat = "mdy";
            db.CreateFunction<object, string>("sqlsrv_datetime", v => v == null ? null : v is string s ? ToCanonical(s) : Convert.ToString(v, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The SQLite statement, or null for a statement that only changes the session.
        /// </summary>
        public string Translate(string statement)
        {
            var set = SetDateFormat.Match(statement);
            if (set.Success)
            {
                DateFormat = set.Groups[1].Value.ToLowerInvariant();
                return null;
            }
            var top = Top.Match(statement);
            if (top.Success)
                statement = Top.Replace(statement, "select ", 1) + " LIMIT " + top.Groups[1].Value;
            statement = CastAsDate.Replace(statement, "date(sqlsrv_datetime($1))");
            var dateColumns = _dateColumns ?? (_dateColumns = DateColumns());
            return Comparison.Replace(statement, m => dateColumns.Contains(m.Groups[1].Value.Split('.').Last())
                ? "sqlsrv_datetime(" + m.Groups[1].Value + ") " + m.Groups[2].Value + " sqlsrv_datetime(" + m.Groups[3].Value + ")"
                : m.Value);
        }

        /// <summary>
        /// A date string as SQL Server reads it: ISO forms first, then numeric forms in the order of
        /// the session's DATEFORMAT.
        /// </summary>
        public DateTime ParseDateTime(string text)
        {
            DateTime result;
            text = text.Trim();
            if (DateTime.TryParseExact(text, IsoFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            var parts = DateFormat.Select(c => c == 'd' ? "d" : c == 'm' ? "M" : "yyyy").ToArray();
            var formats = new List<string>();
            foreach (var separator in new[] { "/", ".", "-" })
                foreach (var time in new[] { "", " HH:mm", " HH:mm:ss", " HH:mm:ss.FFFFFFF" })
                    formats.Add(string.Join(separator, parts) + time);
            if (DateTime.TryParseExact(text, formats.ToArray(), CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            throw new FormatException("Conversion failed when converting date and/or time from character string.");
        }

        public string ToCanonical(string text)
        {
            return ParseDateTime(text).ToString(CanonicalFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The datetime columns of every table and view, read once per connection.
        /// </summary>
        private HashSet<string> DateColumns()
        {
            var tables = new List<string>();
            using (var cmd = new SqliteCommand("select name from sqlite_master where type in ('table', 'view')", _db))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read()) tables.Add(reader.GetString(0));
            var columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var table in tables)
                using (var cmd = new SqliteCommand("select name, type from pragma_table_info($table)", _db))
                {
                    cmd.Parameters.AddWithValue("$table", table);
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read())
                            if (reader.GetString(1).IndexOf("date", StringComparison.OrdinalIgnoreCase) >= 0)
                                columns.Add(reader.GetString(0));
                }
            return columns;
        }
    }
}
