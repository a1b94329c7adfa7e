// Stand-in for SQL Server used by the warehouse dispatch program for tries and tests: it speaks
// TDS on 127.0.0.1 and hands storage and queries to one SQLite file per database (see Sql.cs).
// Usage: SqlServer --port 14330 --data <folder>
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

int port = 14330;
string data = "data";
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    if (args[i] == "--data") data = args[i + 1];
}
Directory.CreateDirectory(data);
// Binds only to the loopback address, so only clients on this machine can connect; SQL Server can
// also take connections from other hosts.
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"listening on 127.0.0.1:{port}");
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new Session(client, data).Run()) { IsBackground = true }.Start();
}

// One client connection: reads TDS messages, answers with token streams.
class Session
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly TcpClient client;
    readonly NetworkStream net;
    readonly string dataDir;
    readonly MemoryStream o = new();
    Db db;
    int packetSize = 4096;
    byte packetId;
    long tran, tranCount;

    public Session(TcpClient c, string dir) { client = c; net = c.GetStream(); dataDir = dir; }

    public void Run()
    {
        try
        {
            while (true)
            {
                var head = new byte[8];
                var msg = new MemoryStream();
                byte type = 0, status = 0, first = 0;
                do
                {
                    net.ReadExactly(head);
                    type = head[0]; status = head[1];
                    if (msg.Length == 0) first = status;
                    var body = new byte[(head[2] << 8 | head[3]) - 8];
                    net.ReadExactly(body);
                    msg.Write(body);
                } while ((status & 1) == 0);
                Handle(type, first, msg.ToArray());
            }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { db?.Dispose(); client.Close(); }
    }

    void Handle(byte type, byte status, byte[] m)
    {
        // A reset here only rolls back an open transaction; SQL Server's session reset also clears
        // other session state such as temporary tables and SET options.
        if ((status & 0x18) != 0 && type is 1 or 3 or 14)
        {
            // Connection pool reset: drop an open transaction and acknowledge.
            if (tran != 0) { db.Sql("ROLLBACK"); tran = 0; }
            U8(0xE3); U16(3); U8(18); U8(0); U8(0);
        }
        switch (type)
        {
            case 0x12: PreLogin(); break;
            case 0x10: Login(m); break;
            case 0x01: Batch(Encoding.Unicode.GetString(m, Headers(m), m.Length - Headers(m))); break;
            case 0x03: Rpc(m); break;
            case 0x0E: Tm(m); break;
            case 0x06: Done(0xFD, 0x20, 0, 0); break;
            default: Error("Unsupported TDS message type " + type); Done(0xFD, 2, 0, 0); break;
        }
        Send();
    }

    static int Headers(byte[] m) => m.Length >= 4 && BitConverter.ToInt32(m, 0) is int n && n >= 4 && n <= m.Length ? n : 0;

    void PreLogin()
    {
        // VERSION, ENCRYPTION (NOT_SUP), INSTOPT, MARS, then terminator and data.
        byte[] opts = { 0, 1, 2, 4 };
        int[] lens = { 6, 1, 1, 1 };
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++) { U8(opts[i]); U8((byte)(off >> 8)); U8((byte)off); U8(0); U8((byte)lens[i]); off += lens[i]; }
        U8(0xFF);
        // The ENCRYPTION answer is NOT_SUP, so a client that requires encryption cannot connect,
        // whereas SQL Server can offer TLS.
        o.Write(new byte[] { 13, 0, 0x13, 0x88, 0, 0, 2, 0, 0 });
    }

    void Login(byte[] m)
    {
        // The login's user name and password are never checked; only the requested packet size and
        // database name are read, where SQL Server authenticates the login.
        int want = BitConverter.ToInt32(m, 8);
        string name = Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, 68), BitConverter.ToUInt16(m, 70) * 2);
        if (name == "") name = "master";
        try { db = Db.Open(dataDir, name); }
        catch (Exception e) { Error("Cannot open database \"" + name + "\" requested by the login. " + e.Message, 4060, 11); Done(0xFD, 2, 0, 0); return; }
        EnvString(1, name, "master");
        U8(0xE3); U16(8); U8(7); U8(5); o.Write(Collation); U8(0);
        U8(0xAD); U16((ushort)(1 + 4 + 1 + 2 * 20 + 4)); U8(1); o.Write(new byte[] { 0x74, 0, 0, 4 });
        BVar("Microsoft SQL Server"); o.Write(new byte[] { 13, 0, 0x13, 0x88 });
        // Packets are limited to 4096 bytes even when the client asks for more; SQL Server accepts
        // sizes up to 32767.
        if (want >= 512) packetSize = Math.Min(want, 4096);
        EnvString(4, want.ToString(), "4096");
        Done(0xFD, 0, 0, 0);
    }

    void Batch(string sql)
    {
        try { db.Execute(sql, new Dictionary<string, object>(), r => Emit(r, 0xFD)); Done(0xFD, 0, 0, 0); }
        catch (Exception e) { Error(e.Message); Done(0xFD, 2, 0, 0); }
    }

    void Rpc(byte[] m)
    {
        int p = Headers(m);
        int nl = BitConverter.ToUInt16(m, p); p += 2;
        string proc;
        // Only the procedure ID of sp_executesql is known; other built-in procedure IDs, such as
        // that of sp_prepare, become names that no stored procedure matches, while SQL Server runs
        // them.
        if (nl == 0xFFFF) { int id = BitConverter.ToUInt16(m, p); p += 2; proc = id == 10 ? "SP_EXECUTESQL" : "#" + id; }
        else { proc = Encoding.Unicode.GetString(m, p, nl * 2).ToUpperInvariant(); p += nl * 2; }
        p += 2;
        var prms = new List<(string, object)>();
        try
        {
            while (p < m.Length && m[p] != 0x80 && m[p] != 0xFF)
            {
                string name = Encoding.Unicode.GetString(m, p + 1, m[p] * 2).ToUpperInvariant();
                p += 1 + m[p] * 2 + 1;
                prms.Add((name, Value(m, ref p)));
            }
            proc = proc.Replace("[", "").Replace("]", "");
            if (proc.StartsWith("DBO.")) proc = proc[4..];
            if (proc == "SP_EXECUTESQL")
            {
                var d = new Dictionary<string, object>();
                foreach (var (n, v) in prms.Skip(2)) d[n] = v;
                db.Execute((string)prms[0].Item2, d, r => Emit(r, 0xFF));
            }
            else db.ExecProc(proc, prms, r => Emit(r, 0xFF));
            U8(0x79); U32(0);
            Done(0xFE, 0, 0, 0);
        }
        catch (Exception e) { Error(e.Message); Done(0xFE, 2, 0, 0); }
    }

    // Reads one RPC parameter value (TYPE_INFO followed by the data).
    static object Value(byte[] m, ref int p)
    {
        byte t = m[p++];
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6A: case 0x6C: case 0x6F: case 0x6E:
                {
                    p++;
                    int scale = 0;
                    if (t is 0x6A or 0x6C) { scale = m[p + 1]; p += 2; }
                    int len = m[p++];
                    if (len == 0) return null;
                    var v = m.AsSpan(p, len);
                    p += len;
                    switch (t)
                    {
                        case 0x26: return len switch { 1 => (long)v[0], 2 => BitConverter.ToInt16(v), 4 => BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) };
                        case 0x68: return v[0] != 0;
                        case 0x6D: return len == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v);
                        case 0x6E: return len == 4 ? BitConverter.ToInt32(v) / 10000m : ((long)BitConverter.ToInt32(v) << 32 | BitConverter.ToUInt32(v[4..])) / 10000m;
                        case 0x6F:
                            return len == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v[2..]))
                                : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v[4..]) / 0.3));
                        default:
                            var d = (decimal)new BigInteger(v[1..], true) / (decimal)Math.Pow(10, scale);
                            return v[0] == 0 ? -d : d;
                    }
                }
            case 0xE7: case 0xA7: case 0xEF: case 0xAF:
                {
                    int max = BitConverter.ToUInt16(m, p); p += 7;
                    byte[] b;
                    if (max == 0xFFFF)
                    {
                        if (BitConverter.ToUInt64(m, p) == ulong.MaxValue) { p += 8; return null; }
                        p += 8;
                        var ms = new MemoryStream();
                        for (int n; (n = BitConverter.ToInt32(m, p)) != 0; p += n) { p += 4; ms.Write(m, p, n); }
                        p += 4;
                        b = ms.ToArray();
                    }
                    else
                    {
                        int len = BitConverter.ToUInt16(m, p); p += 2;
                        if (len == 0xFFFF) return null;
                        b = m[p..(p + len)]; p += len;
                    }
                    return t is 0xE7 or 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                }
            case 0x63: case 0x23:
                {
                    p += 9;
                    int len = BitConverter.ToInt32(m, p); p += 4;
                    if (len == -1) return null;
                    var s = t == 0x63 ? Encoding.Unicode.GetString(m, p, len) : Encoding.Latin1.GetString(m, p, len);
                    p += len;
                    return s;
                }
            default: throw new Exception($"The stand-in does not read parameters of TDS type 0x{t:X2}.");
        }
    }

    // Transaction manager request: begin (5), commit (7), rollback (8).
    void Tm(byte[] m)
    {
        int p = Headers(m);
        int req = BitConverter.ToUInt16(m, p); p += 2;
        try
        {
            if (req == 5) Begin();
            else if (req is 7 or 8)
            {
                p += 1 + m[p] * 2;
                if (tran != 0) { try { db.Sql(req == 7 ? "COMMIT" : "ROLLBACK"); } catch when (req == 8) { } }
                EnvTran((byte)(req == 7 ? 9 : 10), 0, tran);
                tran = 0;
                if (p < m.Length && (m[p] & 1) != 0) Begin();
            }
            else throw new Exception("Unsupported transaction request " + req);
            Done(0xFD, 0, 0, 0);
        }
        catch (Exception e) { Error(e.Message); Done(0xFD, 2, 0, 0); }
    }

    void Begin()
    {
        db.Sql("BEGIN");
        tran = ++tranCount;
        EnvTran(8, tran, 0);
    }

    void EnvTran(byte type, long nw, long old)
    {
        U8(0xE3); U16((ushort)(3 + (nw != 0 ? 8 : 0) + (old != 0 ? 8 : 0))); U8(type);
        if (nw != 0) { U8(8); U64(nw); } else U8(0);
        if (old != 0) { U8(8); U64(old); } else U8(0);
    }

    // Writes one statement's outcome: a result set, a row count, or nothing.
    void Emit(object r, byte doneToken)
    {
        if (r is long n) { Done(doneToken, 0x11, 0xC3, n); return; }
        if (r is not Result res) return;
        U8(0x81); U16((ushort)res.Names.Length);
        var plp = new bool[res.Names.Length];
        for (int i = 0; i < res.Names.Length; i++)
        {
            U32(0); U16(1);
            switch (res.Types[i])
            {
                case 'L': U8(0x26); U8(8); break;
                case 'I': U8(0x26); U8(4); break;
                case 'B': U8(0x68); U8(1); break;
                // Every decimal column is described as decimal(38,8) and its values are rounded to
                // 8 places, rather than carrying the declared precision and scale as SQL Server
                // does.
                case 'D': U8(0x6A); U8(17); U8(38); U8(8); break;
                case 'T': U8(0x6F); U8(8); break;
                default:
                    plp[i] = res.Rows.Any(row => row[i] is string s && s.Length > 4000);
                    U8(0xE7); U16(plp[i] ? (ushort)0xFFFF : (ushort)8000); o.Write(Collation);
                    break;
            }
            BVar(res.Names[i]);
        }
        foreach (var row in res.Rows)
        {
            U8(0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                object v = row[i];
                switch (res.Types[i])
                {
                    case 'L': if (v == null) U8(0); else { U8(8); U64((long)v); } break;
                    case 'I': if (v == null) U8(0); else { U8(4); U32((uint)(int)v); } break;
                    case 'B': if (v == null) U8(0); else { U8(1); U8((bool)v ? (byte)1 : (byte)0); } break;
                    case 'D':
                        if (v == null) { U8(0); break; }
                        var d = Math.Round((decimal)v, 8);
                        var mag = new BigInteger(Math.Abs(d) * 100000000m).ToByteArray(true);
                        U8(17); U8(d < 0 ? (byte)0 : (byte)1); o.Write(mag); o.Write(new byte[16 - mag.Length]);
                        break;
                    case 'T':
                        if (v == null) { U8(0); break; }
                        var t = (DateTime)v;
                        U8(8); U32((uint)(t.Date - new DateTime(1900, 1, 1)).Days);
                        U32((uint)Math.Min(25919999, Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3)));
                        break;
                    default:
                        var b = v == null ? null : Encoding.Unicode.GetBytes((string)v);
                        if (!plp[i]) { if (b == null) U16(0xFFFF); else { U16((ushort)b.Length); o.Write(b); } }
                        else if (b == null) U64(ulong.MaxValue);
                        else { U64((ulong)b.Length); if (b.Length > 0) { U32((uint)b.Length); o.Write(b); } U32(0); }
                        break;
                }
            }
        }
        Done(doneToken, 0x11, 0xC1, res.Rows.Count);
    }

    void Error(string msg, int number = 50000, byte cls = 16)
    {
        U8(0xAA); U16((ushort)(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + 1 + 4));
        U32((uint)number); U8(1); U8(cls);
        U16((ushort)msg.Length); o.Write(Encoding.Unicode.GetBytes(msg));
        BVar(""); BVar(""); U32(1);
    }

    void Done(byte token, ushort status, ushort cmd, long count) { U8(token); U16(status); U16(cmd); U64((ulong)count); }
    void EnvString(byte type, string nw, string old) { U8(0xE3); U16((ushort)(3 + 2 * (nw.Length + old.Length))); U8(type); BVar(nw); BVar(old); }
    void BVar(string s) { U8((byte)s.Length); o.Write(Encoding.Unicode.GetBytes(s)); }
    void U8(byte b) => o.WriteByte(b);
    void U16(ushort v) => o.Write(BitConverter.GetBytes(v));
    void U32(uint v) => o.Write(BitConverter.GetBytes(v));
    void U64(ulong v) => o.Write(BitConverter.GetBytes(v));
    void U64(long v) => o.Write(BitConverter.GetBytes(v));

    // Sends the token buffer as tabular-result packets no larger than the packet size.
    void Send()
    {
        var all = o.ToArray();
        o.SetLength(0);
        int max = packetSize - 8, pos = 0;
        do
        {
            int n = Math.Min(max, all.Length - pos);
            var pk = new byte[n + 8];
            pk[0] = 4; pk[1] = (byte)(pos + n >= all.Length ? 1 : 0);
            pk[2] = (byte)((n + 8) >> 8); pk[3] = (byte)(n + 8); pk[5] = 0x33; pk[6] = ++packetId;
            Array.Copy(all, pos, pk, 8, n);
            net.Write(pk);
            pos += n;
        } while (pos < all.Length);
    }
}
