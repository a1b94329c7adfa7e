// Stand-in for the FastReport library used by the warehouse dispatch program: a plain-text report.
//
// Layout format (stored as base64 of its UTF-8 text by SaveToStringBase64, read back by LoadFromString):
//   #SQL Name=SELECT ...   defines data source Name by a query run at Prepare (System.Data.SqlClient) on
//                          Dictionary.Connections[0]; report parameters the query mentions (@FISID) are bound.
//                          These lines are not printed.
//   any other line         output text; [Source.COLUMN] is replaced by that column of a source (a table
//                          given to RegisterData, by its name, or a #SQL source). A line is repeated once
//                          per row of the first source it uses that has several rows; other sources give
//                          their first row (empty text if none). A line with no such source prints once.
// An unknown source or column, or a failing query, throws from Prepare (and so from Show/Print).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FastReport
{
    public class Report
    {
        static readonly Encoding Utf8 = new UTF8Encoding(false);
        static readonly Regex Field = new Regex(@"\[(\w+)\.(\w+)\]");

        readonly Dictionary<string, DataTable> data = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        string layout = "";
        string result;

        public Data.Dictionary Dictionary { get; } = new Data.Dictionary();

        /// <summary>The layout text; the designer edits it. Changing it drops any prepared result.</summary>
        internal string Layout
        {
            get { return layout; }
            set { layout = value ?? ""; result = null; }
        }

        public void RegisterData(DataTable table, string name) { data[name] = table; result = null; }

        public void SetParameterValue(string name, object value) { parameters[name] = value; result = null; }

        public void LoadFromString(string s)
        {
            Layout = string.IsNullOrWhiteSpace(s) ? "" : Utf8.GetString(Convert.FromBase64String(s.Trim()));
        }

        public string SaveToStringBase64()
        {
            return layout.Length == 0 ? "" : Convert.ToBase64String(Utf8.GetBytes(layout));
        }

        public void Save(string fileName) { File.WriteAllText(fileName, layout, Utf8); }

        public void Prepare()
        {
            string[] lines = layout.Replace("\r\n", "\n").Split('\n');
            var sources = new Dictionary<string, DataTable>(data, StringComparer.OrdinalIgnoreCase);
            foreach (string line in lines)
            {
                if (!IsSql(line)) continue;
                string def = line.TrimStart().Substring(5);
                int eq = def.IndexOf('=');
                string name = eq > 0 ? def.Substring(0, eq).Trim() : "";
                if (name.Length == 0) throw new FormatException("Bad #SQL line: " + line);
                sources[name] = Query(name, def.Substring(eq + 1).Trim());
            }

            var output = new List<string>();
            foreach (string line in lines)
            {
                if (IsSql(line)) continue;
                MatchCollection fields = Field.Matches(line);
                DataTable driver = null;
                foreach (Match m in fields)
                {
                    DataTable t;
                    if (!sources.TryGetValue(m.Groups[1].Value, out t))
                        throw new KeyNotFoundException("Unknown data source: " + m.Groups[1].Value);
                    if (!t.Columns.Contains(m.Groups[2].Value))
                        throw new KeyNotFoundException("Unknown column: " + m.Value);
                    if (driver == null && t.Rows.Count > 1) driver = t;
                }
                int count = driver == null ? 1 : driver.Rows.Count;
                for (int i = 0; i < count; i++)
                {
                    output.Add(Field.Replace(line, m =>
                    {
                        DataTable t = sources[m.Groups[1].Value];
                        int row = t == driver ? i : 0;
                        return row < t.Rows.Count ? Convert.ToString(t.Rows[row][m.Groups[2].Value]) : "";
                    }));
                }
            }
            result = string.Join(Environment.NewLine, output);
        }

        public void Show()
        {
            if (result == null) Prepare();
            using (var form = new Form { Text = "Önizleme", Size = new Size(900, 600) })
            {
                form.Controls.Add(new TextBox
                {
                    Multiline = true, ReadOnly = true, WordWrap = false, ScrollBars = ScrollBars.Both,
                    Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 10f),
                    Text = result.Replace("\r\n", "\n").Replace("\n", "\r\n")
                });
                form.ShowDialog();
            }
        }

        /// <summary>Writes the result to a new UTF-8 file in Yazdirilan beside the program.</summary>
        public void Print()
        {
            if (result == null) Prepare();
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Yazdirilan");
            Directory.CreateDirectory(dir);
            string stamp = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff");
            string path = Path.Combine(dir, stamp + ".txt");
            for (int n = 1; File.Exists(path); n++) path = Path.Combine(dir, stamp + "-" + n + ".txt");
            File.WriteAllText(path, result, Utf8);
        }

        static bool IsSql(string line) { return line.TrimStart().StartsWith("#SQL ", StringComparison.Ordinal); }

        DataTable Query(string name, string sql)
        {
            if (Dictionary.Connections.Count == 0) throw new InvalidOperationException("No connection for #SQL " + name);
            var con = Dictionary.Connections[0];
            using (var c = new SqlConnection(con.ConnectionString))
            using (var cmd = new SqlCommand(sql, c) { CommandTimeout = con.CommandTimeout })
            {
                foreach (var p in parameters)
                    if (Regex.IsMatch(sql, "@" + Regex.Escape(p.Key) + @"(?!\w)", RegexOptions.IgnoreCase))
                        cmd.Parameters.AddWithValue("@" + p.Key, p.Value ?? DBNull.Value);
                var table = new DataTable(name);
                using (var adapter = new SqlDataAdapter(cmd)) adapter.Fill(table);
                return table;
            }
        }
    }
}
