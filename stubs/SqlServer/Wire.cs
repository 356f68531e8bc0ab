// Stand-in for Microsoft SQL Server (not the real thing): TDS packet framing, a reader for the
// client's messages and a writer for the server's token stream (MS-TDS 7.x, only what the
// managed SqlClient of Mono needs).
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

static class Pkt
{
    public const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, Login7 = 16, PreLogin = 18;
}

// Reads whole messages (one or more packets up to the EOM bit) and writes replies split into
// packets of the negotiated size.
sealed class PacketStream(NetworkStream s)
{
    public int PacketSize = 4096;
    byte packetId;

    void ReadExactly(byte[] buf, int n)
    {
        int got = 0;
        while (got < n)
        {
            int r = s.Read(buf, got, n - got);
            if (r <= 0) throw new EndOfStreamException();
            got += r;
        }
    }

    // Returns the message type, the status of its first packet, and the payload.
    public (byte type, byte status, byte[] data) Read()
    {
        var ms = new MemoryStream();
        var hdr = new byte[8];
        byte type = 0, status = 0;
        bool first = true;
        while (true)
        {
            ReadExactly(hdr, 8);
            int len = (hdr[2] << 8) | hdr[3];
            if (first) { type = hdr[0]; status = hdr[1]; first = false; }
            var body = new byte[len - 8];
            ReadExactly(body, body.Length);
            ms.Write(body);
            if ((hdr[1] & 0x01) != 0) break;
        }
        return (type, status, ms.ToArray());
    }

    public void Write(byte type, byte[] data)
    {
        int max = PacketSize - 8, off = 0;
        do
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            var p = new byte[n + 8];
            p[0] = type; p[1] = (byte)(last ? 1 : 0);
            p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
            // Bytes 4-5 (SPID) and byte 7 (window) stay zero here, whereas SQL Server puts the
            // session's SPID in bytes 4-5 of each reply packet.
            p[6] = ++packetId;
            Buffer.BlockCopy(data, off, p, 8, n);
            s.Write(p, 0, p.Length);
            off += n;
        } while (off < data.Length);
        s.Flush();
    }
}

// Little-endian reader over a message payload.
sealed class In(byte[] b, int pos = 0)
{
    public int Pos = pos;
    public bool End => Pos >= b.Length;
    public byte U8() => b[Pos++];
    public ushort U16() { var v = BitConverter.ToUInt16(b, Pos); Pos += 2; return v; }
    public int I32() { var v = BitConverter.ToInt32(b, Pos); Pos += 4; return v; }
    public uint U32() { var v = BitConverter.ToUInt32(b, Pos); Pos += 4; return v; }
    public ulong U64() { var v = BitConverter.ToUInt64(b, Pos); Pos += 8; return v; }
    public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(b, Pos, r, 0, n); Pos += n; return r; }
    public string Ucs2(int chars) { var v = Encoding.Unicode.GetString(b, Pos, chars * 2); Pos += chars * 2; return v; }
    public string BVarChar() => Ucs2(U8());
    public void SkipAllHeaders() { int total = BitConverter.ToInt32(b, Pos); Pos += total; }

    // Partially length-prefixed value (varchar(max), nvarchar(max)); null => null.
    public byte[] Plp()
    {
        ulong total = U64();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true)
        {
            uint n = U32();
            if (n == 0) break;
            ms.Write(b, Pos, (int)n); Pos += (int)n;
        }
        return ms.ToArray();
    }
}

// Kinds of column the stand-in sends in COLMETADATA.
enum Col { NVarChar, NVarCharMax, Int, BigInt, Decimal, Float, Bit, DateTime }

// Token stream writer.
sealed class Out
{
    public readonly MemoryStream Ms = new();
    readonly BinaryWriter w;
    public Out() { w = new BinaryWriter(Ms, Encoding.Unicode); }
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS

    public const ushort More = 0x01, Error = 0x02, Count = 0x10, Attn = 0x20;
    public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;
    public const byte TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF;

    public byte[] ToArray() => Ms.ToArray();
    public void U8(byte v) => w.Write(v);
    public void U16(ushort v) => w.Write(v);
    public void I32(int v) => w.Write(v);
    public void BVarChar(string s) { s ??= ""; if (s.Length > 255) s = s[..255]; w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { s ??= ""; if (s.Length > 65535) s = s[..65535]; w.Write((ushort)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

    // Offset of the status of the last DONE-type token written, so the caller can clear DONE_MORE on it.
    public long LastDoneStatusPos = -1;

    public void Done(byte token, ushort status, ushort cmd, long count)
    {
        w.Write(token); w.Flush();
        LastDoneStatusPos = Ms.Position;
        w.Write(status); w.Write(cmd); w.Write(count);
    }

    public void ClearMoreOnLastDone()
    {
        if (LastDoneStatusPos < 0) return;
        w.Flush();
        var buf = Ms.GetBuffer();
        buf[LastDoneStatusPos] &= unchecked((byte)~More);
    }

    public void EnvChange(byte type, string newV, string oldV)
    {
        var b = new Out(); b.U8(type); b.BVarChar(newV); b.BVarChar(oldV);
        var body = b.ToArray();
        w.Write((byte)0xE3); w.Write((ushort)body.Length); w.Write(body);
    }

    public void EnvCollation()
    {
        w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
    }

    public void LoginAck(uint tdsVersion)
    {
        var b = new Out();
        b.U8(1);
        b.U8((byte)(tdsVersion >> 24)); b.U8((byte)(tdsVersion >> 16)); b.U8((byte)(tdsVersion >> 8)); b.U8((byte)tdsVersion);
        b.BVarChar("Microsoft SQL Server");
        b.U8(11); b.U8(0); b.U8(0); b.U8(0);
        var body = b.ToArray();
        w.Write((byte)0xAD); w.Write((ushort)body.Length); w.Write(body);
    }

    // ERROR (0xAA) or INFO (0xAB) token.
    public void Message(byte token, int number, byte cls, string text, string proc = "")
    {
        var b = new Out();
        // The server name is always "standin" and the line number always 1 here, whereas SQL
        // Server sends its own server name and the line in the batch that raised the message.
        b.I32(number); b.U8(1); b.U8(cls); b.UsVarChar(text); b.BVarChar("standin"); b.BVarChar(proc); b.I32(1);
        var body = b.ToArray();
        w.Write(token); w.Write((ushort)body.Length); w.Write(body);
    }

    public void ReturnStatus(int v) { w.Write((byte)0x79); w.Write(v); }

    // One result set: COLMETADATA then ROW tokens.
    public void ResultSet(string[] names, Col[] kinds, int[] scales, List<object[]> rows)
    {
        w.Write((byte)0x81); w.Write((ushort)names.Length);
        for (int i = 0; i < names.Length; i++)
        {
            // Every column is sent with user type 0 and marked nullable here, whereas SQL Server
            // reports each column's actual nullability.
            w.Write(0); w.Write((ushort)0x0001); // user type, flags: nullable
            switch (kinds[i])
            {
                // Every non-max nvarchar column is declared 8000 bytes long here, whereas SQL
                // Server sends the column's declared length.
                case Col.NVarChar: w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); break;
                case Col.NVarCharMax: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
                case Col.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                case Col.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
                // Decimal columns are always declared with precision 38 here, whereas SQL Server
                // sends the column's own precision.
                case Col.Decimal: w.Write((byte)0x6A); w.Write((byte)17); w.Write((byte)38); w.Write((byte)scales[i]); break;
                case Col.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                case Col.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                case Col.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
            }
            BVarChar(names[i]);
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < names.Length; i++) Value(kinds[i], scales[i], row[i]);
        }
    }

    void Value(Col k, int scale, object v)
    {
        bool isNull = v == null || v is DBNull;
        switch (k)
        {
            case Col.NVarChar:
                if (isNull) { w.Write((ushort)0xFFFF); break; }
                var sb = Encoding.Unicode.GetBytes((string)v); w.Write((ushort)sb.Length); w.Write(sb); break;
            case Col.NVarCharMax:
                if (isNull) { w.Write(ulong.MaxValue); break; }
                var pb = Encoding.Unicode.GetBytes((string)v);
                w.Write((ulong)pb.Length);
                if (pb.Length > 0) { w.Write(pb.Length); w.Write(pb); }
                w.Write(0); break;
            case Col.Int: if (isNull) w.Write((byte)0); else { w.Write((byte)4); w.Write(Convert.ToInt32(v)); } break;
            case Col.BigInt: if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToInt64(v)); } break;
            case Col.Float: if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToDouble(v)); } break;
            case Col.Bit: if (isNull) w.Write((byte)0); else { w.Write((byte)1); w.Write((byte)((bool)v ? 1 : 0)); } break;
            case Col.DateTime:
                if (isNull) { w.Write((byte)0); break; }
                var dt = (DateTime)v;
                if (dt.Kind == DateTimeKind.Utc) dt = dt.ToLocalTime();
                int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
                long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                if (ticks >= 25920000) { days++; ticks = 0; }
                w.Write((byte)8); w.Write(days); w.Write((uint)ticks); break;
            case Col.Decimal:
                if (isNull) { w.Write((byte)0); break; }
                var d = (decimal)v;
                int[] bits = decimal.GetBits(d);
                int sc = (bits[3] >> 16) & 0xFF;
                var mant = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
                mant = sc <= scale ? mant * BigInteger.Pow(10, scale - sc) : mant / BigInteger.Pow(10, sc - scale);
                var mb = mant.ToByteArray(isUnsigned: true);
                var m16 = new byte[16]; Buffer.BlockCopy(mb, 0, m16, 0, Math.Min(16, mb.Length));
                w.Write((byte)17); w.Write((byte)(d < 0 ? 0 : 1)); w.Write(m16); break;
        }
    }
}
