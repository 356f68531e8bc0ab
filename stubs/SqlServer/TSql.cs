// Stand-in for Microsoft SQL Server (not the real thing): the small text rewrite that lets the
// T-SQL the project's code sends run on PostgreSQL. Not a T-SQL translator: it only handles
// TOP n, CONVERT(varchar, date[, style]), splitting a batch on ';' and @name parameters. ISNULL,
// GETDATE, STUFF and text + text come from tsql.sql.
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

static class TSql
{
    // true for characters that are SQL code (not inside a string literal, quoted name or comment).
    static bool[] CodeMask(string s)
    {
        var m = new bool[s.Length];
        for (int i = 0; i < s.Length;)
        {
            char c = s[i];
            if (c == '\'' || c == '"')
            {
                int j = i + 1;
                while (j < s.Length) { if (s[j] == c) { if (j + 1 < s.Length && s[j + 1] == c) j += 2; else break; } else j++; }
                i = Math.Min(j + 1, s.Length);
            }
            else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; }
            else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*') { int j = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = j < 0 ? s.Length : j + 2; }
            else { m[i] = true; i++; }
        }
        return m;
    }

    // Splits a batch into statements at ';' outside literals and comments.
    public static List<string> Split(string sql)
    {
        var list = new List<string>();
        var m = CodeMask(sql);
        int start = 0;
        for (int i = 0; i <= sql.Length; i++)
            if (i == sql.Length || (sql[i] == ';' && m[i]))
            {
                var part = sql[start..i];
                if (part.Trim().Length > 0) list.Add(part);
                start = i + 1;
            }
        return list;
    }

    // Drops leading SET ... lines (SET NOCOUNT ON, SET ANSI_..., SET TEXTSIZE ...): they are ignored.
    public static string SkipSetLines(string stmt)
    {
        var m = Regex.Match(stmt, @"^\s*set\s[^\n]*(\n|$)", RegexOptions.IgnoreCase);
        return m.Success ? SkipSetLines(stmt[m.Length..]) : stmt;
    }

    public static string Rewrite(string sql)
    {
        sql = Converts(sql);
        sql = Tops(sql);
        return sql;
    }

    // Index just past the parenthesis that closes the scope starting at 'from' (an unmatched ')'),
    // or the end of the text; returns the index of that ')' (or the length).
    static int ScopeEnd(string s, bool[] m, int from)
    {
        int depth = 0;
        for (int i = from; i < s.Length; i++)
        {
            if (!m[i]) continue;
            if (s[i] == '(') depth++;
            else if (s[i] == ')') { if (depth == 0) return i; depth--; }
        }
        return s.Length;
    }

    // SELECT [DISTINCT] TOP n ... => SELECT [DISTINCT] ... LIMIT n, at the end of that (sub)query.
    static string Tops(string sql)
    {
        var re = new Regex(@"\bselect\s+(distinct\s+)?top\s*(\(\s*(\d+)\s*\)|(\d+))\s*", RegexOptions.IgnoreCase);
        while (true)
        {
            var m = CodeMask(sql);
            Match last = null;
            for (var x = re.Match(sql); x.Success; x = x.NextMatch()) if (m[x.Index]) last = x;
            if (last == null) return sql;
            string n = last.Groups[3].Success ? last.Groups[3].Value : last.Groups[4].Value;
            int end = ScopeEnd(sql, m, last.Index + last.Length);
            string body = sql[(last.Index + last.Length)..end].TrimEnd();
            sql = sql[..last.Index] + "select " + last.Groups[1].Value + body + " limit " + n + sql[end..];
        }
    }

    // The styles the pages' SQL uses (100 is written out in Converts).
    static readonly Dictionary<int, string> DateStyles = new()
    {
        [105] = "DD-MM-YYYY", [106] = "DD Mon YYYY", [113] = "DD Mon YYYY HH24:MI:SS:MS", [121] = "YYYY-MM-DD HH24:MI:SS.MS",
    };

    static string MapType(string t)
    {
        t = Regex.Replace(t.Trim().ToLowerInvariant(), @"\s+", "");
        var m = Regex.Match(t, @"^(n?varchar|n?char)(\((\d+|max)\))?$");
        if (m.Success) return m.Groups[3].Success && m.Groups[3].Value != "max" ? "varchar(" + m.Groups[3].Value + ")" : "varchar";
        return t;
    }

    // CONVERT(type, expr[, style]) => to_char / cast.
    static string Converts(string sql)
    {
        var re = new Regex(@"\bconvert\s*\(", RegexOptions.IgnoreCase);
        while (true)
        {
            var m = CodeMask(sql);
            Match last = null;
            for (var x = re.Match(sql); x.Success; x = x.NextMatch()) if (m[x.Index]) last = x;
            if (last == null) return sql;
            int open = last.Index + last.Length, close = ScopeEnd(sql, m, open);
            if (close >= sql.Length) return sql;
            // split args at top-level commas
            var args = new List<string>();
            int depth = 0, st = open;
            for (int i = open; i < close; i++)
            {
                if (!m[i]) continue;
                if (sql[i] == '(') depth++; else if (sql[i] == ')') depth--;
                else if (sql[i] == ',' && depth == 0) { args.Add(sql[st..i]); st = i + 1; }
            }
            args.Add(sql[st..close]);
            string type = MapType(args[0]), expr = args.Count > 1 ? args[1].Trim() : "null", rep;
            int style = args.Count > 2 && int.TryParse(args[2].Trim(), out var sv) ? sv : -1;
            if (type.StartsWith("varchar") && style is 0 or 100)
            {
                string e = "(" + expr + ")::timestamp";
                rep = $"(to_char({e},'Mon')||' '||lpad(to_char({e},'FMDD'),2)||' '||to_char({e},'YYYY')||' '||lpad(to_char({e},'FMHH12'),2)||':'||to_char({e},'MIAM'))";
                if (type != "varchar") rep += "::" + type;
            }
            else if (type.StartsWith("varchar") && DateStyles.TryGetValue(style, out var f))
            {
                rep = $"(to_char(({expr})::timestamp,'{f}'))";
                if (type != "varchar") rep += "::" + type;
            }
            else
                rep = $"cast(({expr}) as {type})";
            sql = sql[..last.Index] + rep + sql[(close + 1)..];
        }
    }

    static readonly Regex ParamRe = new(@"(?<![@\w])@([A-Za-z_][A-Za-z0-9_$#@]*)", RegexOptions.Compiled);

    // @name => $k (k = position in 'used', which lists the names, lower case, in the order of first use).
    public static string Params(string sql, List<string> used)
    {
        var m = CodeMask(sql);
        return ParamRe.Replace(sql, x =>
        {
            if (!m[x.Index]) return x.Value;
            var n = x.Groups[1].Value.ToLowerInvariant();
            int k = used.IndexOf(n);
            if (k < 0) { used.Add(n); k = used.Count - 1; }
            return "$" + (k + 1);
        });
    }

    public static ushort CommandOf(string stmt)
    {
        var w = Regex.Match(stmt, @"^\s*(\w+)").Groups[1].Value.ToLowerInvariant();
        return w switch { "insert" => Out.CmdInsert, "delete" => Out.CmdDelete, "update" => Out.CmdUpdate, "select" => Out.CmdSelect, _ => (ushort)0xC0 };
    }
}
