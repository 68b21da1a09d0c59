/*
 * Renders a database's table names and a table's field schema, both fetched through the general
 * provider, as HTML pages. Both pass through Page, which writes the document skeleton, style block
 * and heading, then hands the open table element to a callback that adds rows. The nested writer
 * tracks nesting depth for indentation, so every Open needs a matching Close in reverse order.
 */
using System;
using System.Text;
using Microsoft.Extensions.Logging;

namespace RenmeraAPI.Providers.RawTables
{
    /// <summary>
    /// A database's table list and a table's schema as HTML pages.
    /// </summary>
    public class RawSchemaProvider
    {
        /// <summary>
        /// Written one rule per line into the style element; the even-row rule stripes the table.
        /// </summary>
        private static readonly string[] Styles =
        {
            "h1   { font-family: sans-serif; }",
            "table    { font-family: sans-serif; padding: 0; border-spacing: 0 }",
            "td, th    { padding-right: 2em; }",
            "thead { font-weight: bold; }",
            "tr:nth-child(even) { background: lightgray; }"
        };

        private readonly IRawGeneralProvider rawGeneralProvider;
        private readonly ILogger<RawSchemaProvider> logger;

        public RawSchemaProvider(IRawGeneralProvider rawGeneralProvider, ILogger<RawSchemaProvider> logger)
        {
            this.rawGeneralProvider = rawGeneralProvider;
            this.logger = logger;
        }

        public string GetTableNamesHtml(UseDB db)
        {
            logger.LogDebug("Table list of {Database}", db);
            return Page("Columns in database: " + db.ToString().ToUpper(), html =>
            {
                // Each name becomes a one-cell row directly inside table, with no thead or tbody.
                foreach (string name in rawGeneralProvider.GetDatabaseTables(db))
                {
                    html.Row(name);
                }
            });
        }

        public string GetTableSchemaHtml(UseDB db, string tableName)
        {
            logger.LogDebug("Schema of {Table} in {Database}", tableName, db);
            return Page("Schema for table: " + tableName, html =>
            {
                html.Open("thead");
                // The header row sits in thead, which the style block makes bold.
                html.Row("Name", "Type", "Size", "PrimaryKey");
                html.Close("thead");
                html.Open("tbody");
                foreach (FieldSchema field in rawGeneralProvider.GetTableSchema(db, tableName))
                {
                    // A nullable type shows as its underlying name, so int? reads Int32; Size and
                    // PrimaryKey print via ToString.
                    html.Row(field.Name, (Nullable.GetUnderlyingType(field.Type) ?? field.Type).Name, field.Size.ToString(), field.PrimaryKey.ToString());
                }
                html.Close("tbody");
            });
        }

        private static string Page(string heading, Action<HtmlWriter> table)
        {
            var html = new HtmlWriter();
            html.Open("html");
            html.Open("head");
            html.Open("style");
            Array.ForEach(Styles, html.Line);
            html.Close("style");
            html.Close("head");
            html.Open("body");
            html.Open("h1");
            html.Line(heading);
            html.Close("h1");
            html.Open("table");
            table(html);
            html.Close("table");
            html.Close("body");
            html.Close("html");
            return html.ToString();
        }

        /// <summary>
        /// Lays HTML out with CRLF and tabs: a start tag ends its line, an end tag starts a new line at its
        /// parent's depth, text and the cells of a row each take one line; only a line's start is indented.
        /// </summary>
        private class HtmlWriter
        {
            private readonly StringBuilder html = new StringBuilder();
            private int depth;
            /// <summary>
            /// True right after a newline, so the next Indent writes depth tabs; false mid-line, so
            /// nothing is indented.
            /// </summary>
            private bool lineStart = true;

            public void Open(string tag)
            {
                Line("<" + tag + ">");
                depth++;
            }

            public void Close(string tag)
            {
                // Depth drops first so the end tag is indented to the same depth as its start tag.
                depth--;
                // The newline precedes the end tag, so whatever follows a Close starts on the same
                // line unindented, e.g. the next row's tr.
                html.Append("\r\n").Append('\t', depth).Append("</" + tag + ">");
                lineStart = false;
            }

            public void Line(string text)
            {
                Indent();
                html.Append(text).Append("\r\n");
                lineStart = true;
            }

            public void Row(params string[] cells)
            {
                // On the table-name page, at depth 3, this writes three tabs and the tr tag; depth
                // 4 then puts all cells on one line four tabs in, and Close writes the end tag
                // three tabs in.
                Open("tr");
                Indent();
                foreach (string cell in cells)
                {
                    html.Append("<td>" + cell + "</td>");
                }
                Close("tr");
            }

            public override string ToString()
            {
                return html.ToString();
            }

            private void Indent()
            {
                html.Append('\t', lineStart ? depth : 0);
                lineStart = false;
            }
        }
    }
}
