// Stand-in for SQL Server used by the warehouse dispatch program for tries and tests: runs the
// program's T-SQL on SQLite. It rewrites only the constructs the program uses; anything else
// reaches SQLite as it is and fails there with an error, never with a made-up result.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

// A result set: column names, type codes (L bigint, I int, B bit, D decimal, T datetime,
// S nvarchar) and rows of .NET values (null for NULL).
class Result
{
    public string[] Names;
    public char[] Types;
    public List<object[]> Rows = new();
}

class Db : IDisposable
{
    static readonly object InitLock = new();
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly string[] Starters = { "SELECT", "INSERT", "UPDATE", "DELETE", "EXEC", "EXECUTE", "IF", "CREATE", "ALTER", "DROP" };
    readonly SqliteConnection c;

    // Opens <dir>/<name>.db; a new file gets the tables script and the demo data.
    public static Db Open(string dir, string name)
    {
        if (!Regex.IsMatch(name, @"^\w+$")) throw new Exception("Bad database name.");
        string path = Path.Combine(dir, name + ".db");
        lock (InitLock)
        {
            // A database file that does not exist is created and filled from the two scripts,
            // while SQL Server refuses a login to a database that does not exist.
            bool fresh = !File.Exists(path);
            var db = new Db(path);
            if (!fresh) return db;
            try
            {
                db.Sql("BEGIN");
                db.Sql("INSERT INTO _SAYAC VALUES (1000)");
                foreach (var f in new[] { "erp-tablolar.sql", "demo-veri.sql" })
                    db.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, f)), new(), _ => { });
                db.Sql("COMMIT");
                return db;
            }
            catch { db.Dispose(); File.Delete(path); throw; }
        }
    }

    Db(string path)
    {
        c = new SqliteConnection($"Data Source={path};Pooling=False");
        c.Open();
        // _PROC keeps created procedures, _SAYAC the one counter behind SEQUENS_VER.
        Sql(@"CREATE TABLE IF NOT EXISTS _PROC (NAME TEXT PRIMARY KEY COLLATE NOCASE, METIN TEXT);
CREATE TABLE IF NOT EXISTS _SAYAC (ID INTEGER);
CREATE TEMP VIEW sys_tables AS SELECT name, rootpage AS object_id FROM main.sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite%' AND name NOT LIKE '\_%' ESCAPE '\';
CREATE TEMP VIEW sys_procedures AS SELECT NAME AS name, rowid + 100000 AS object_id FROM main._PROC;
CREATE TEMP VIEW sys_all_columns AS SELECT m.rootpage AS object_id, p.name AS name FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type='table';");
        // GETDATE gives local time as text to the second, while SQL Server's GETDATE returns a
        // datetime with fractional seconds.
        c.CreateFunction("GETDATE", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        c.CreateFunction("FORMAT_", (object v, string f, string cu) => v == null ? null : Convert.ToDecimal(v, Inv).ToString(f, new CultureInfo(cu)));
        c.CreateFunction("BOL", (double? a, double? b) => a == null || b == null ? null : b == 0 ? 0 : a / b);
        c.CreateFunction("LOKASYON_STOK", (long lok, long stok) => Convert.ToDouble(Scalar(
            "SELECT IFNULL(SUM(IFNULL(MIKTAR_GIRIS,0)-IFNULL(MIKTAR_CIKIS,0)),0.0) FROM FIS_DETAY WHERE LOKASYON=@L AND STOK=@S",
            new() { ["@L"] = lok, ["@S"] = stok })));
        // OBJECT_ID finds only tables here; SQL Server's also finds procedures, views and other
        // objects.
        c.CreateFunction("OBJECT_ID", (string n) => Scalar("SELECT object_id FROM sys_tables WHERE name=@N COLLATE NOCASE", new() { ["@N"] = n }));
    }

    public void Dispose() => c.Dispose();

    public void Sql(string sql)
    {
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    object Scalar(string sql, Dictionary<string, object> prm)
    {
        using var cmd = Command(sql, prm);
        var v = cmd.ExecuteScalar();
        return v is DBNull ? null : v;
    }

    SqliteCommand Command(string sql, Dictionary<string, object> prm)
    {
        var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (k, v) in prm)
            if (Regex.IsMatch(sql, Regex.Escape(k) + @"(?![\w@#$])", RegexOptions.IgnoreCase))
                cmd.Parameters.AddWithValue(k, v switch
                {
                    null => DBNull.Value,
                    decimal d => (double)d,
                    DateTime t => t.ToString(t.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff"),
                    bool b => b ? 1L : 0L,
                    _ => v
                });
        return cmd;
    }

    // Runs a batch; emit gets a Result, a row count (long) or null per statement.
    public void Execute(string sql, Dictionary<string, object> prm, Action<object> emit)
    {
        foreach (var st in Split(Lex(sql))) Run(st, prm, emit);
    }

    void Run(List<string> st, Dictionary<string, object> prm, Action<object> emit)
    {
        string k = st[0].ToUpperInvariant();
        if (k == "IF")
        {
            int h = IfHead(st);
            // Only an IF whose condition is [NOT] EXISTS (...) runs here; SQL Server takes any
            // condition.
            if (h < 0 || h >= st.Count) throw new Exception("The stand-in only runs IF [NOT] EXISTS (...) statement.");
            int s = Is(st[1], "NOT") ? 4 : 3;
            bool exists = Convert.ToInt64(Scalar("SELECT EXISTS(" + Translate(st.GetRange(s, h - 1 - s)) + ")", prm)) != 0;
            if (exists != (s == 4)) Run(st.GetRange(h, st.Count - h), prm, emit);
            return;
        }
        if (k == "CREATE" && (Is(st[1], "PROC") || Is(st[1], "PROCEDURE")))
        {
            string name = Name(st, 2, out _);
            if (Scalar("SELECT 1 FROM _PROC WHERE NAME=@N", new() { ["@N"] = name }) != null)
                throw new Exception($"There is already an object named '{name}' in the database.");
            using var cmd = Command("INSERT INTO _PROC VALUES (@N, @T)", new() { ["@N"] = name, ["@T"] = string.Join(" ", st) });
            cmd.ExecuteNonQuery();
            emit(null);
            return;
        }
        if (k is "EXEC" or "EXECUTE")
        {
            string name = Name(st, 1, out int i);
            var args = new List<(string, object)>();
            foreach (var a in SplitTop(st, i, st.Count))
                args.Add(a.Count > 2 && a[0].StartsWith('@') && a[1] == "=" ? (a[0].ToUpperInvariant(), Literal(a.GetRange(2, a.Count - 2), prm)) : ("", Literal(a, prm)));
            ExecProc(name, args, emit);
            return;
        }
        string sql = k == "CREATE" && Is(st[1], "TABLE") ? CreateTable(st)
            : k == "ALTER" && st.Count > 4 && Is(st[1], "TABLE") && Is(st[3], "ADD") ? $"ALTER TABLE {st[2]} ADD COLUMN {Column(st.GetRange(4, st.Count - 4), false)}"
            : Translate(st);
        using var c2 = Command(sql, prm);
        if (k != "SELECT") { int n = c2.ExecuteNonQuery(); emit(k is "INSERT" or "UPDATE" or "DELETE" ? (long)n : null); return; }
        using var r = c2.ExecuteReader();
        emit(Read(r, st));
    }

    // Runs a procedure: SEQUENS_VER, SEVK_PIVOT (computed here) or a stored one-SELECT body.
    public void ExecProc(string name, List<(string, object)> args, Action<object> emit)
    {
        name = name.ToUpperInvariant();
        if (name == "SEQUENS_VER")
        {
            var id = Scalar("UPDATE _SAYAC SET ID = ID + 1 RETURNING ID", new());
            emit(new Result { Names = new[] { "ID" }, Types = new[] { 'L' }, Rows = { new object[] { id } } });
            return;
        }
        var text = Scalar("SELECT METIN FROM _PROC WHERE NAME=@N", new() { ["@N"] = name }) as string
            ?? throw new Exception($"Could not find stored procedure '{name}'.");
        var t = Lex(text);
        Name(t, 2, out int i);
        int a = t.FindIndex(i, x => Is(x, "AS"));
        if (t[i] == "(") { i++; a--; }
        var prm = new Dictionary<string, object>();
        var decl = SplitTop(t, i, a);
        for (int j = 0; j < decl.Count; j++)
        {
            string p = decl[j][0].ToUpperInvariant();
            int eq = decl[j].IndexOf("=");
            int pos = args.FindIndex(x => x.Item1 == p);
            if (pos < 0 && j < args.Count && args[j].Item1 == "") pos = j;
            prm[p] = pos >= 0 ? args[pos].Item2 : eq > 0 ? Literal(decl[j].GetRange(eq + 1, decl[j].Count - eq - 1), prm)
                : throw new Exception($"Procedure or function '{name}' expects parameter '{p}', which was not supplied.");
        }
        if (name == "SEVK_PIVOT") { emit(Pivot(prm)); return; }
        int b = t.FindIndex(a, x => Is(x, "AS")) + 1;
        var body = Is(t[b], "BEGIN") && Is(t[^1], "END") ? t.GetRange(b + 1, t.Count - b - 2) : t.GetRange(b, t.Count - b);
        var sts = Split(body);
        // A stored procedure whose body is not one SELECT cannot run here, while SQL Server runs
        // any procedure body.
        if (sts.Count != 1 || !Is(sts[0][0], "SELECT")) throw new Exception($"The stand-in cannot run procedure '{name}'.");
        Run(sts[0], prm, emit);
    }

    // SEVK_PIVOT as its text defines it: one row per barcode of the chosen stocks, then one empty
    // decimal column per other location, named by its ID and ordered by @LOKASYONORDER, then ID.
    Result Pivot(Dictionary<string, object> a)
    {
        long secim = Convert.ToInt64(a["@STOK_SECIM"]);
        var p = new Dictionary<string, object> { ["@L"] = a["@LOKASYON"], ["@T"] = a["@LOKASYON_TURU"] ?? 0L, ["@ID"] = a["@STOK_SECIM_ID"] };
        var order = ((a["@LOKASYONORDER"] as string) ?? "").Split(',').Select(x => x.Trim()).ToList();
        var locs = new List<long>();
        using (var cmd = Command("SELECT ID FROM LOKASYON WHERE ID<>@L AND (@T=0 OR LOKASYON_TURU=@T) ORDER BY ID", p))
        using (var r = cmd.ExecuteReader())
            while (r.Read()) locs.Add(r.GetInt64(0));
        locs = locs.OrderBy(id => order.IndexOf(id.ToString()) is int k && k >= 0 ? k : int.MaxValue).ThenBy(id => id).ToList();
        string sql = "SELECT S.ID, S.KOD, S.AD, BOL(LOKASYON_STOK(@L, S.ID), SSB.CARPAN), SSB.STOK_BIRIM, SSB.CARPAN, BAR.BARKOD, BR.AD"
            + " FROM STOK S JOIN STOK_STOK_BIRIM SSB ON SSB.STOK=S.ID JOIN STOK_BARKOD BAR ON BAR.STOK_STOK_BIRIM=SSB.ID JOIN STOK_BIRIM BR ON BR.ID=SSB.STOK_BIRIM"
            + $" WHERE IFNULL(SSB.KT_SEVKIYATTA_GELMESIN,0)=0 AND S.{(secim == 0 ? "STOK_GRUP" : "STOK_OZEL_KOD_" + secim)}=@ID"
            + (Convert.ToInt64(a["@VARSAYILAN_BIRIM"] ?? 0L) == 1 ? " AND SSB.VARSAYILAN=1" : "") + " ORDER BY S.ID, SSB.STOK_BIRIM, BAR.BARKOD";
        var res = new Result
        {
            Names = new[] { "STOK", "KOD", "AD", "MEVCUT", "STOK_BIRIM", "CARPAN", "BARKOD", "BIRIM" }.Concat(locs.Select(x => x.ToString())).ToArray(),
            Types = ("LSSDLDSS" + new string('D', locs.Count)).ToCharArray()
        };
        using (var cmd = Command(sql, p))
        using (var r = cmd.ExecuteReader())
            while (r.Read())
            {
                var row = new object[res.Names.Length];
                for (int i = 0; i < 8; i++) row[i] = r.IsDBNull(i) ? null : Conv(r.GetValue(i), res.Types[i]);
                res.Rows.Add(row);
            }
        return res;
    }

    // Reads a result set, typing each column by its declared type, a CAST in the statement,
    // or its values (INTEGER bigint, REAL decimal, TEXT nvarchar); COUNT(...) is int.
    static Result Read(SqliteDataReader r, List<string> st)
    {
        int n = r.FieldCount;
        var res = new Result { Names = new string[n], Types = new char[n] };
        var decl = new string[n];
        var casts = new Dictionary<string, char>();
        for (int i = 0; i + 1 < st.Count; i++)
            if (Is(st[i], "CAST") && st[i + 1] == "(")
            {
                int e = Match(st, i + 1), a = st.FindLastIndex(e, e - i, x => Is(x, "AS"));
                int al = e + 1 < st.Count && Is(st[e + 1], "AS") ? e + 2 : e + 1;
                if (a > i && al < st.Count) casts[Unq(st[al])] = TypeOf(Unq(st[a + 1]));
            }
        for (int i = 0; i < n; i++)
        {
            string name = r.GetName(i);
            res.Names[i] = Regex.IsMatch(name, @"^[\p{L}_@#][\p{L}\d_@#$]*$") ? name : "";
            try { decl[i] = r.GetDataTypeName(i).ToUpperInvariant(); } catch { decl[i] = ""; }
            // Column types come from SQLite's declared types, CASTs, a COUNT name or the returned
            // values, so a computed column with no rows or only NULLs can be typed differently
            // from what SQL Server would report.
            res.Types[i] = decl[i] is "INTEGER" or "REAL" or "TEXT" or "BLOB" ? '?' : TypeOf(decl[i]);
            if (res.Types[i] == '?' && casts.TryGetValue(name.ToUpperInvariant(), out char ct)) res.Types[i] = ct;
            if (res.Types[i] == '?' && name.StartsWith("COUNT", StringComparison.OrdinalIgnoreCase)) res.Types[i] = 'I';
        }
        while (r.Read())
        {
            var row = new object[n];
            for (int i = 0; i < n; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
            res.Rows.Add(row);
        }
        for (int i = 0; i < n; i++)
        {
            if (res.Types[i] == '?')
            {
                var vals = res.Rows.Select(x => x[i]).Where(x => x != null).ToList();
                res.Types[i] = vals.Count == 0 ? (decl[i] == "INTEGER" ? 'L' : decl[i] == "REAL" ? 'D' : 'S')
                    : vals.All(x => x is long) ? 'L' : vals.All(x => x is long or double) ? 'D' : 'S';
            }
            foreach (var row in res.Rows) if (row[i] != null) row[i] = Conv(row[i], res.Types[i]);
        }
        return res;
    }

    static char TypeOf(string t)
    {
        t = t.ToUpperInvariant();
        return t.Contains("BIGINT") || t == "INTEGER" ? 'L' : t.Contains("BIT") ? 'B' : t.Contains("INT") ? 'I'
            : Regex.IsMatch(t, "DEC|NUM|REAL|FLOA|DOUB|MONEY") ? 'D' : t.Contains("DATE") || t.Contains("TIME") ? 'T'
            : Regex.IsMatch(t, "CHAR|TEXT|CLOB") ? 'S' : '?';
    }

    static object Conv(object v, char t) => t switch
    {
        'L' => Convert.ToInt64(v, Inv),
        'I' => Convert.ToInt32(v, Inv),
        'B' => v is string s ? s == "1" || s.Equals("TRUE", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(v, Inv) != 0,
        'D' => v is double d ? (decimal)d : Convert.ToDecimal(v, Inv),
        'T' => v is string s ? DateTime.Parse(s, Inv) : throw new Exception("Conversion failed when converting date and/or time."),
        _ => Convert.ToString(v, Inv)
    };

    // T-SQL to SQLite for one statement.
    string Translate(List<string> src)
    {
        var t = new List<string>(src);
        HashSet<string> textCols = null;
        for (int i = 0; i < t.Count; i++)
        {
            if (i + 1 < t.Count && t[i + 1] == "." && Unq(t[i]) == "DBO") { t.RemoveRange(i, 2); i--; continue; }
            if (i + 2 < t.Count && t[i + 1] == "." && Unq(t[i]) == "SYS") { t[i] = "sys_" + Unq(t[i + 2]).ToLowerInvariant(); t.RemoveRange(i + 1, 2); }
            if (t[i].StartsWith('@')) t[i] = t[i].ToUpperInvariant();
            else if (Is(t[i], "ISNULL")) t[i] = "IFNULL";
            else if (Is(t[i], "FORMAT")) t[i] = "FORMAT_";
            else if (Is(t[i], "LEN")) t[i] = "LENGTH";
            else if (Is(t[i], "CAST") && i + 1 < t.Count && t[i + 1] == "(")
            {
                int e = Match(t, i + 1), a = t.FindLastIndex(e, e - i, x => Is(x, "AS"));
                string ty = Unq(t[a + 1]);
                if (ty == "DATE") { t[i] = "date"; t.RemoveRange(a, e - a); continue; }
                char tc = TypeOf(ty);
                t.RemoveRange(a + 1, e - a - 1);
                t.Insert(a + 1, tc is 'L' or 'I' or 'B' ? "INTEGER" : tc == 'D' ? "REAL" : "TEXT");
            }
        }
        for (int i = 0; i < t.Count; i++)
        {
            if (!Is(t[i], "TOP")) continue;
            // TOP n becomes LIMIT n at the end of its query level; TOP ... PERCENT and WITH TIES
            // are not translated, while SQL Server supports both.
            int len = t[i + 1] == "(" ? 4 : 2;
            string n = t[i + (len == 4 ? 2 : 1)];
            t.RemoveRange(i, len);
            int d = 0, j = i;
            for (; j < t.Count; j++) { if (t[j] == "(") d++; if (t[j] == ")" && --d < 0) break; }
            t.InsertRange(j, new[] { "LIMIT", n });
        }
        // Whether '+' becomes concatenation is decided from a neighbouring string literal, a text
        // column of that name in any table, or a CASE whose first THEN is a string, while SQL
        // Server decides from the operand types.
        for (int i = 1; i + 1 < t.Count; i++)
        {
            if (t[i] != "+") continue;
            string p = t[i - 1], nx = t[i + 1];
            bool concat = p.StartsWith('\'') || nx.StartsWith('\'');
            if (!concat)
            {
                textCols ??= TextColumns();
                concat = textCols.Contains(Unq(p)) || textCols.Contains(Unq(nx));
            }
            if (!concat && Is(nx, "CASE"))
            {
                int th = t.FindIndex(i, x => Is(x, "THEN"));
                concat = th > 0 && th + 1 < t.Count && t[th + 1].StartsWith('\'');
            }
            if (concat) t[i] = "||";
        }
        var sb = new StringBuilder();
        for (int i = 0; i < t.Count; i++)
            sb.Append(i == 0 || t[i] == "." || t[i - 1] == "." ? "" : " ").Append(t[i]);
        return sb.ToString();
    }

    HashSet<string> TextColumns()
    {
        var s = new HashSet<string>();
        using var cmd = c.CreateCommand();
        cmd.CommandText = "SELECT DISTINCT upper(p.name) FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type='table' AND (upper(p.type) LIKE '%CHAR%' OR upper(p.type) LIKE '%TEXT%')";
        using var r = cmd.ExecuteReader();
        while (r.Read()) s.Add(r.GetString(0));
        return s;
    }

    // CREATE TABLE with SQL Server types, IDENTITY and PRIMARY KEY CLUSTERED ... WITH (...) ON [PRIMARY].
    static string CreateTable(List<string> t)
    {
        string name = Name(t, 2, out int o);
        var items = SplitTop(t, o + 1, Match(t, o));
        bool identity = items.Any(x => x.Any(y => Is(y, "IDENTITY")));
        var cols = new List<string>();
        foreach (var it in items)
        {
            if (!(Is(it[0], "CONSTRAINT") || Is(it[0], "PRIMARY"))) { cols.Add(Column(it, identity)); continue; }
            if (identity) continue;
            int k = it.FindIndex(x => x == "(");
            cols.Add("PRIMARY KEY " + string.Join(" ", it.GetRange(k, Match(it, k) - k + 1)));
        }
        return $"CREATE TABLE \"{name}\" ({string.Join(", ", cols)})";
    }

    static string Column(List<string> it, bool identityTable)
    {
        string ty = Unq(it[1]);
        int i = 2;
        if (i < it.Count && it[i] == "(") i = Match(it, i) + 1;
        var rest = new List<string>();
        bool id = false;
        for (; i < it.Count; i++)
        {
            if (Is(it[i], "IDENTITY")) { id = true; if (i + 1 < it.Count && it[i + 1] == "(") i = Match(it, i + 1); }
            else if (!Is(it[i], "CLUSTERED") && !Is(it[i], "NONCLUSTERED")) rest.Add(it[i]);
        }
        if (id) rest.RemoveAll(x => Is(x, "PRIMARY") || Is(x, "KEY"));
        char tc = TypeOf(ty);
        // DECIMAL_REAL gives the column SQLite's REAL affinity, so decimals are kept as floating
        // point rather than the exact decimals of SQL Server, and NOCASE folds only ASCII letters,
        // whereas a case-insensitive SQL Server collation folds other letters too.
        string sqlType = id ? "INTEGER PRIMARY KEY AUTOINCREMENT" : tc switch
        {
            'L' => "BIGINT", 'I' => "INT", 'B' => "BIT", 'D' => "DECIMAL_REAL", 'T' => "DATETIME", 'S' => "NVARCHAR COLLATE NOCASE",
            _ => throw new Exception($"Column type {ty} is not supported by the stand-in.")
        };
        return $"{it[0]} {sqlType} {string.Join(" ", rest)}".TrimEnd();
    }

    // A value in EXEC arguments or procedure defaults: literal, NULL or bound @variable.
    static object Literal(List<string> v, Dictionary<string, object> prm)
    {
        string s = string.Concat(v);
        if (s.StartsWith('\'')) return s[1..^1].Replace("''", "'");
        if (s.StartsWith('@')) return prm.TryGetValue(s.ToUpperInvariant(), out var x) ? x : throw new Exception($"Must declare the scalar variable \"{s}\".");
        if (Is(s, "NULL")) return null;
        if (long.TryParse(s, NumberStyles.AllowLeadingSign, Inv, out long l)) return l;
        if (decimal.TryParse(s, NumberStyles.Number, Inv, out decimal d)) return d;
        throw new Exception($"The stand-in cannot evaluate argument {s}.");
    }

    // Name at position i, without dbo. and brackets; next is the position after it.
    static string Name(List<string> t, int i, out int next)
    {
        if (i + 1 < t.Count && t[i + 1] == ".") i += 2;
        next = i + 1;
        return t[i].Trim('"');
    }

    static string Unq(string s) => s.Trim('"').ToUpperInvariant();
    static bool Is(string t, string kw) => string.Equals(t, kw, StringComparison.OrdinalIgnoreCase);

    static int Match(List<string> t, int open)
    {
        for (int d = 0, i = open; i < t.Count; i++)
        {
            if (t[i] == "(") d++;
            if (t[i] == ")" && --d == 0) return i;
        }
        throw new Exception("Unbalanced parentheses.");
    }

    static List<List<string>> SplitTop(List<string> t, int from, int to)
    {
        var r = new List<List<string>>();
        var cur = new List<string>();
        for (int d = 0, i = from; i < to; i++)
        {
            if (t[i] == "(") d++;
            if (t[i] == ")") d--;
            if (t[i] == "," && d == 0) { r.Add(cur); cur = new(); } else cur.Add(t[i]);
        }
        if (cur.Count > 0) r.Add(cur);
        return r;
    }

    // Length of "IF [NOT] EXISTS (...)" at the start of t, or -1.
    static int IfHead(List<string> t)
    {
        int i = t.Count > 1 && Is(t[1], "NOT") ? 2 : 1;
        if (i + 1 >= t.Count || !Is(t[i], "EXISTS") || t[i + 1] != "(") return -1;
        try { return Match(t, i + 1) + 1; } catch { return -1; }
    }

    // Splits a batch into statements at ';' and at statement keywords on the top level.
    static List<List<string>> Split(List<string> t)
    {
        var res = new List<List<string>>();
        var cur = new List<string>();
        int d = 0;
        for (int i = 0; i < t.Count; i++)
        {
            string x = t[i];
            if (cur.Count >= 2 && Is(cur[0], "CREATE") && (Is(cur[1], "PROC") || Is(cur[1], "PROCEDURE"))) { cur.AddRange(t.Skip(i)); break; }
            if (d == 0 && x == ";") { if (cur.Count > 0) res.Add(cur); cur = new(); continue; }
            if (d == 0 && cur.Count > 0 && Starters.Any(s => Is(x, s)) && !Continues(cur, x)) { res.Add(cur); cur = new(); }
            if (x == "(") d++;
            if (x == ")") d--;
            cur.Add(x);
        }
        if (cur.Count > 0) res.Add(cur);
        return res;
    }

    static bool Continues(List<string> cur, string x)
    {
        if (Is(cur[0], "IF")) return IfHead(cur) == cur.Count;
        if (!Is(x, "SELECT")) return false;
        return cur[^1].ToUpperInvariant() is "UNION" or "ALL" or "EXCEPT" or "INTERSECT"
            || Is(cur[0], "INSERT") && !cur.Any(y => Is(y, "VALUES") || Is(y, "SELECT"));
    }

    // Tokens: 'strings' (N prefix dropped), "identifiers" ([brackets] become quotes), words,
    // numbers, two-character operators and single characters; comments are dropped.
    static List<string> Lex(string s)
    {
        var r = new List<string>();
        for (int i = 0; i < s.Length;)
        {
            char ch = s[i];
            char nx = i + 1 < s.Length ? s[i + 1] : '\0';
            if (char.IsWhiteSpace(ch)) { i++; continue; }
            if (ch == '-' && nx == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (ch == '/' && nx == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; continue; }
            if ((ch == 'N' || ch == 'n') && nx == '\'') { i++; ch = '\''; }
            int st = i;
            if (ch == '\'')
            {
                for (i++; i < s.Length; i++)
                    if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') i++; else break; }
                i = Math.Min(i + 1, s.Length);
                r.Add(s[st..i]);
            }
            else if (ch == '[' || ch == '"')
            {
                int e = s.IndexOf(ch == '[' ? ']' : '"', i + 1);
                if (e < 0) e = s.Length - 1;
                r.Add("\"" + s[(i + 1)..e] + "\"");
                i = e + 1;
            }
            else if (char.IsLetterOrDigit(ch) || ch is '_' or '@' or '#')
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '@' or '#' or '$' || char.IsDigit(ch) && s[i] == '.')) i++;
                r.Add(s[st..i]);
            }
            else if (i + 1 < s.Length && s.Substring(i, 2) is "<>" or "<=" or ">=" or "!=" or "||") { r.Add(s.Substring(i, 2)); i += 2; }
            else { r.Add(ch.ToString()); i++; }
        }
        return r;
    }
}
