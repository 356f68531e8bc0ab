// Stand-in for Microsoft SQL Server (not the real thing).
//
// It listens on 127.0.0.1 (port from settings.json), speaks enough TDS 7.x for the managed
// System.Data.SqlClient of Mono, and hands all the work to PostgreSQL through Npgsql. The database is
// the Initial Catalog named at login; any user and password are accepted. It holds no logic of the
// project: the tables, procedures (PostgreSQL functions) and data are the project's own, in db/.
//
// Run: dotnet stubs/SqlServer/bin/SqlServerStandIn.dll path/to/settings.json
//
// Conventions for the project's PostgreSQL functions that stand for stored procedures:
//  (1) A function returning `setof refcursor` (or one refcursor) yields one result set per cursor, in
//      order: it runs in a transaction, each cursor is read with FETCH ALL, then the transaction is
//      committed. Any other function's result rows are one result set; a function returning void
//      yields no result set.
//  (2) A function whose single result column is named `rows_affected` sends no result set: its value
//      is the changed-row count that the client's ExecuteNonQuery returns. For plain SQL statements
//      the count is Npgsql's RecordsAffected.
//
// Stored procedure calls (RPC by name; brackets and a schema prefix such as `dbo.` dropped) run the
// PostgreSQL function of that name in named notation, fn(a => $1, b => $2): parameter names lose
// their '@' and match the function's argument names case-insensitively; parameters the function does
// not have are dropped; arguments the caller leaves out take the function's defaults.
// Every parameter value is bound as text of type "unknown" (Npgsql's NpgsqlDbType.Unknown), so
// PostgreSQL infers its type from where it is used: bit => '1'/'0', DateTime => 'yyyy-MM-dd
// HH:mm:ss.fff', numbers in invariant culture. The parameter types read are those the pages send:
// int and bigint, bit, decimal, datetime, varchar and nvarchar.
//
// An attention (cancel) packet is answered with a DONE carrying the attention bit; one that arrives
// while a request runs also cancels the PostgreSQL command. A reset-connection flag on a pooled
// connection's request is a no-op. Not supported: encryption, MARS, parameters of other types,
// output parameters (sent values are used as inputs), bulk load, explicit
// transactions of the client (transaction-manager requests get a bare DONE).
//
// tsql.sql (ISNULL, GETDATE, STUFF, text + text) is loaded into the database by the
// start script after the schema. The small T-SQL text rewrite is in TSql.cs.
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.Json;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

static class Program
{
    public static string PgConn;

    static void Main(string[] args)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var js = JsonDocument.Parse(File.ReadAllText(args[0])).RootElement;
        int port = js.GetProperty("Port").GetInt32();
        PgConn = js.GetProperty("Postgres").GetString();
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, PostgreSQL: {PgConn}");
        while (true)
        {
            var c = listener.AcceptTcpClient();
            c.NoDelay = true;
            new Thread(new Session(c).Run) { IsBackground = true }.Start();
        }
    }
}

sealed class Session(TcpClient tcp)
{
    PacketStream ps;
    NpgsqlConnection pg;
    static readonly Encoding Ansi = Encoding.GetEncoding(1252);

    public void Run()
    {
        try
        {
            ps = new PacketStream(tcp.GetStream());
            while (true)
            {
                var (type, status, data) = ps.Read();
                // status 0x08/0x10 (reset connection) from a pooled connection: nothing to reset here.
                switch (type)
                {
                    case Pkt.PreLogin: PreLogin(); break;
                    case Pkt.Login7: if (!Login(data)) return; break;
                    case Pkt.SqlBatch: Execute(() => Batch(data)); break;
                    case Pkt.Rpc: Execute(() => Rpc(data)); break;
                    default: // attention (arriving between requests), transaction manager, anything else: a bare DONE
                        var o = new Out();
                        o.Done(Out.TokDone, type == Pkt.Attention ? Out.Attn : (ushort)0, 0, 0);
                        Send(o); break;
                }
            }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine("session: " + e); }
        finally { pg?.Dispose(); tcp.Dispose(); }
    }

    void Send(Out o) => ps.Write(Pkt.Reply, o.ToArray());

    volatile NpgsqlCommand current; // the PostgreSQL command now running, for an attention to cancel

    // Runs a request while watching the socket: an attention (cancel) packet that arrives meanwhile
    // cancels the PostgreSQL command; the reply is then only a DONE with the attention bit.
    void Execute(Func<Out> work)
    {
        var task = Task.Run(work);
        while (Task.WaitAny(new Task[] { task }, 20) < 0)
        {
            if (!tcp.GetStream().DataAvailable) continue;
            var (type, _, _) = ps.Read();
            if (type != Pkt.Attention) continue;
            try { current?.Cancel(); } catch { }
            try { task.Wait(); } catch { }
            var o = new Out();
            o.Done(Out.TokDone, Out.Attn, 0, 0);
            Send(o);
            return;
        }
        Out reply;
        try { reply = task.Result; }
        catch (Exception e)
        {   // e.g. a parameter type the stand-in does not read
            reply = new Out();
            Fail(reply, e.InnerException ?? e, Out.TokDone, null);
        }
        Send(reply);
    }

    void PreLogin()
    {
        // options VERSION, ENCRYPTION (2 = ENCRYPT_NOT_SUP), INSTOPT, MARS; then their data
        byte[] ids = { 0, 1, 2, 4 }, lens = { 6, 1, 1, 1 };
        var b = new List<byte>();
        int off = ids.Length * 5 + 1;
        for (int i = 0; i < ids.Length; i++) { b.Add(ids[i]); b.Add((byte)(off >> 8)); b.Add((byte)off); b.Add(0); b.Add(lens[i]); off += lens[i]; }
        b.Add(0xFF);
        b.AddRange(new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }); // version 11.0.3128
        b.Add(2); b.Add(0); b.Add(0);
        ps.Write(Pkt.Reply, b.ToArray());
    }

    bool Login(byte[] d)
    {
        uint ver = BitConverter.ToUInt32(d, 4);
        int packetSize = BitConverter.ToInt32(d, 8);
        string Field(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
        string db = Field(68);
        if (db == "") db = "postgres";
        if (ver is not (0x74000004 or 0x730B0003 or 0x730A0003 or 0x72090002 or 0x71000001)) ver = 0x74000004;
        var o = new Out();
        try
        {
            pg = new NpgsqlConnection(Program.PgConn + ";Database=" + db);
            pg.Open();
        }
        catch (Exception e)
        {
            o.Message(0xAA, 4060, 11, $"Cannot open database \"{db}\" requested by the login. {e.Message}");
            o.Done(Out.TokDone, Out.Error, 0, 0);
            Send(o);
            return false;
        }
        if (packetSize < 512 || packetSize > 32767) packetSize = 4096;
        o.EnvChange(1, db, "master");
        o.EnvCollation();
        o.EnvChange(2, "us_english", "");
        o.LoginAck(ver);
        o.EnvChange(4, packetSize.ToString(), "4096");
        o.Done(Out.TokDone, 0, 0, 0);
        Send(o);
        ps.PacketSize = packetSize;
        return true;
    }

    // ---- SQL batch ----

    Out Batch(byte[] data)
    {
        var r = new In(data);
        r.SkipAllHeaders();
        string text = Encoding.Unicode.GetString(data, r.Pos, data.Length - r.Pos);
        var o = new Out();
        ExecText(o, text, null, Out.TokDone);
        if (o.LastDoneStatusPos < 0) o.Done(Out.TokDone, 0, 0, 0); else o.ClearMoreOnLastDone();
        return o;
    }

    // Runs each statement of a batch; stops at the first error. Returns false on error.
    bool ExecText(Out o, string text, Dictionary<string, object> prm, byte doneTok)
    {
        foreach (var part in TSql.Split(text))
        {
            var stmt = TSql.SkipSetLines(part);
            if (stmt.Trim().Length == 0) { o.Done(doneTok, Out.More, 0xC0, 0); continue; } // SET ...: ignored
            string sql = null;
            try
            {
                var used = new List<string>();
                sql = TSql.Params(TSql.Rewrite(stmt), used);
                using var cmd = new NpgsqlCommand(sql, pg) { CommandTimeout = 0 };
                foreach (var n in used) cmd.Parameters.Add(Param(prm != null && prm.TryGetValue(n, out var v) ? v : null));
                current = cmd;
                ushort kind = TSql.CommandOf(stmt);
                bool sent = false;
                int affected;
                using (var rd = cmd.ExecuteReader())
                {
                    do { if (rd.FieldCount > 0) { SendRows(o, rd, doneTok); sent = true; } } while (rd.NextResult());
                    rd.Close();
                    affected = rd.RecordsAffected;
                }
                if (kind != Out.CmdSelect && affected >= 0) o.Done(doneTok, Out.More | Out.Count, kind, affected);
                else if (!sent) o.Done(doneTok, Out.More, kind, 0);
            }
            catch (Exception e) { Fail(o, e, doneTok, sql); return false; }
        }
        return true;
    }

    void Fail(Out o, Exception e, byte doneTok, string sql)
    {
        string msg = e is PostgresException pe ? pe.MessageText : e.Message;
        Console.Error.WriteLine($"error: {msg}" + (sql != null ? $"\n  in: {sql}" : ""));
        try { if (pg.State == System.Data.ConnectionState.Open) new NpgsqlCommand("rollback", pg).ExecuteNonQuery(); } catch { }
        o.Message(0xAA, e is ProcNotFound ? 2812 : 50000, 16, msg);
        o.Done(doneTok, (ushort)(Out.Error | (doneTok == Out.TokDone ? 0 : Out.More)), 0, 0);
    }

    sealed class ProcNotFound(string m) : Exception(m);

    static NpgsqlParameter Param(object v) => new() { NpgsqlDbType = NpgsqlDbType.Unknown, Value = v == null ? DBNull.Value : Text(v) };

    static string Text(object v) => v switch
    {
        string s => s,
        bool b => b ? "1" : "0",
        DateTime dt => dt.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
        _ => v.ToString(),
    };

    // ---- result sets ----

    static void SendRows(Out o, NpgsqlDataReader rd, byte doneTok)
    {
        int n = rd.FieldCount;
        var names = new string[n];
        var kinds = new Col[n];
        var scales = new int[n];
        var intDigits = new int[n]; // decimal: digits before the point, so that the scale sent keeps values within 28 digits
        for (int i = 0; i < n; i++)
        {
            names[i] = rd.GetName(i) == "?column?" ? "" : rd.GetName(i); // unnamed, as SQL Server sends it
            var t = rd.GetFieldType(i);
            kinds[i] = t == typeof(int) || t == typeof(short) || t == typeof(byte) ? Col.Int
                : t == typeof(long) || t == typeof(uint) ? Col.BigInt
                : t == typeof(decimal) ? Col.Decimal
                : t == typeof(double) || t == typeof(float) ? Col.Float
                : t == typeof(bool) ? Col.Bit
                : t == typeof(DateTime) || t == typeof(DateOnly) || t == typeof(DateTimeOffset) ? Col.DateTime
                : Col.NVarChar;
        }
        var rows = new List<object[]>();
        while (rd.Read())
        {
            var row = new object[n];
            for (int i = 0; i < n; i++)
            {
                if (rd.IsDBNull(i)) continue;
                object v;
                try { v = rd.GetValue(i); } catch { v = rd.GetFieldValue<string>(i); }
                switch (kinds[i])
                {
                    case Col.NVarChar:
                        var s = v as string ?? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
                        if (s.Length > 4000) kinds[i] = Col.NVarCharMax;
                        v = s; break;
                    case Col.DateTime:
                        v = v switch { DateOnly d => d.ToDateTime(TimeOnly.MinValue), DateTimeOffset x => x.LocalDateTime, _ => v };
                        break;
                    case Col.Decimal:
                        scales[i] = Math.Max(scales[i], (decimal.GetBits((decimal)v)[3] >> 16) & 0xFF);
                        intDigits[i] = Math.Max(intDigits[i], Math.Truncate(Math.Abs((decimal)v)).ToString(System.Globalization.CultureInfo.InvariantCulture).TrimStart('0').Length);
                        break;
                }
                row[i] = v;
            }
            rows.Add(row);
        }
        for (int i = 0; i < n; i++) scales[i] = Math.Max(0, Math.Min(scales[i], 28 - intDigits[i]));
        o.ResultSet(names, kinds, scales, rows);
        o.Done(doneTok, Out.More | Out.Count, Out.CmdSelect, rows.Count);
    }

    // ---- RPC: sp_executesql and stored procedures ----

    Out Rpc(byte[] data)
    {
        var r = new In(data);
        r.SkipAllHeaders();
        ushort nl = r.U16();
        string name = nl == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "#proc") : r.Ucs2(nl);
        r.U16(); // option flags
        var prms = new List<(string name, object value)>();
        while (!r.End && data[r.Pos] != 0x80 && data[r.Pos] != 0xFF)
        {
            string pn = r.BVarChar();
            r.U8(); // status (output flag): ignored
            prms.Add((pn.TrimStart('@'), ReadValue(r)));
        }
        var o = new Out();
        bool ok;
        if (string.Equals(name, "sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var named = new Dictionary<string, object>();
            for (int i = 2; i < prms.Count; i++) named[prms[i].name.ToLowerInvariant()] = prms[i].value;
            ok = ExecText(o, prms.Count > 0 ? prms[0].value as string ?? "" : "", named, Out.TokDoneInProc);
        }
        else
        {
            try { CallProc(o, name, prms); ok = true; }
            catch (Exception e) { Fail(o, e, Out.TokDoneInProc, null); ok = false; }
        }
        o.ReturnStatus(ok ? 0 : -6);
        o.Done(Out.TokDoneProc, ok ? (ushort)0 : Out.Error, 0, 0);
        return o;
    }

    void CallProc(Out o, string name, List<(string name, object value)> prms)
    {
        name = name.Replace("[", "").Replace("]", "").Trim();
        if (name.Contains('.')) name = name[(name.LastIndexOf('.') + 1)..];
        string proname; string[] argNames, modes; int nargs; uint ret;
        using (var q = new NpgsqlCommand("select proname, proargnames, proargmodes::text[], pronargs, prorettype::int8 from pg_proc " +
                   "where lower(proname) = lower($1) and pg_function_is_visible(oid) and prokind = 'f' order by pronargs desc limit 1", pg))
        {
            q.Parameters.Add(new NpgsqlParameter { Value = name });
            using var rd = q.ExecuteReader();
            if (!rd.Read()) throw new ProcNotFound($"Could not find stored procedure '{name}'.");
            proname = rd.GetString(0);
            argNames = rd.IsDBNull(1) ? Array.Empty<string>() : rd.GetFieldValue<string[]>(1);
            modes = rd.IsDBNull(2) ? null : rd.GetFieldValue<string[]>(2);
            nargs = rd.GetInt16(3);
            ret = (uint)rd.GetInt64(4);
        }
        var inputs = new List<string>();
        for (int i = 0; i < argNames.Length; i++)
            if (modes == null ? i < nargs : modes[i] is "i" or "b" or "v") inputs.Add(argNames[i]);
        var parts = new List<string>();
        var cmd = new NpgsqlCommand { Connection = pg, CommandTimeout = 0 };
        current = cmd;
        foreach (var (pn, v) in prms)
        {
            var arg = inputs.FirstOrDefault(a => string.Equals(a, pn, StringComparison.OrdinalIgnoreCase));
            if (arg == null || parts.Any(p => p.StartsWith("\"" + arg + "\" =>"))) continue;
            cmd.Parameters.Add(Param(v));
            parts.Add($"\"{arg.Replace("\"", "\"\"")}\" => ${cmd.Parameters.Count}");
        }
        string call = $"\"{proname.Replace("\"", "\"\"")}\"({string.Join(", ", parts)})";
        const uint Void = 2278, RefCursor = 1790;
        using (cmd)
        {
            if (ret == Void)
            {
                cmd.CommandText = "select " + call;
                cmd.ExecuteNonQuery();
            }
            else if (ret == RefCursor)
            {
                using var tx = pg.BeginTransaction();
                cmd.CommandText = "select * from " + call;
                var cursors = new List<string>();
                using (var rd = cmd.ExecuteReader()) while (rd.Read()) if (!rd.IsDBNull(0)) cursors.Add(rd.GetString(0));
                foreach (var c in cursors)
                {
                    using var f = new NpgsqlCommand($"fetch all from \"{c.Replace("\"", "\"\"")}\"", pg, tx) { CommandTimeout = 0 };
                    current = f;
                    using var rd = f.ExecuteReader();
                    SendRows(o, rd, Out.TokDoneInProc);
                }
                tx.Commit();
            }
            else
            {
                cmd.CommandText = "select * from " + call;
                using var rd = cmd.ExecuteReader();
                if (rd.FieldCount == 1 && rd.GetName(0) == "rows_affected")
                {
                    long n = rd.Read() && !rd.IsDBNull(0) ? Convert.ToInt64(rd.GetValue(0)) : 0;
                    o.Done(Out.TokDoneInProc, Out.More | Out.Count, Out.CmdUpdate, n);
                }
                else SendRows(o, rd, Out.TokDoneInProc);
            }
        }
    }

    static object ReadValue(In r)
    {
        byte t = r.U8();
        switch (t)
        {
            case 0x26: case 0x68: case 0x6F: // INTN BITN DATETIMN
            {
                r.U8();
                int n = r.U8();
                return n == 0 ? null : Fixed(t, r.Bytes(n));
            }
            case 0x6A: case 0x6C: // DECIMALN NUMERICN
            {
                r.U8(); r.U8();
                int scale = r.U8(), n = r.U8();
                if (n == 0) return null;
                bool pos = r.U8() == 1;
                var mag = new BigInteger(r.Bytes(n - 1), isUnsigned: true);
                var s = BigInteger.Abs(mag).ToString().PadLeft(scale + 1, '0');
                if (scale > 0) s = s[..^scale] + "." + s[^scale..];
                return decimal.TryParse((pos ? "" : "-") + s, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : (pos ? "" : "-") + s;
            }
            case 0xE7: case 0xA7: // NVARCHAR VARCHAR
            {
                ushort max = r.U16();
                r.Bytes(5);
                byte[] b;
                if (max == 0xFFFF) b = r.Plp();
                else { ushort n = r.U16(); b = n == 0xFFFF ? null : r.Bytes(n); }
                return b == null ? null : (t == 0xE7 ? Encoding.Unicode.GetString(b) : Ansi.GetString(b));
            }
            default: throw new NotSupportedException($"TDS parameter type 0x{t:X2} is not supported by the stand-in");
        }
    }

    static object Fixed(byte t, byte[] b)
    {
        switch (t)
        {
            case 0x26: return b.Length == 4 ? BitConverter.ToInt32(b) : BitConverter.ToInt64(b);
            case 0x68: return b[0] != 0;
            default: // DATETIMN
                return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
        }
    }
}
