// SQL Server stand-in for this project's tests and runs: the TDS front. It speaks as much TDS 7.4 as
// Mono 6.8's System.Data.SqlClient and Microsoft.Data.SqlClient (Encrypt=false) use: PRELOGIN (no TLS),
// LOGIN7, SQL batches, RPC sp_executesql, transaction manager requests, attention and connection reset.
// Each batch goes to the engine's Session; the Outcomes it gives back go out as TDS tokens.
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

public sealed class TdsConnection(Stream stream, string dataFolder, string schemaPath) : IDisposable
{
    const byte PktBatch = 0x01, PktRpc = 0x03, PktReply = 0x04, PktAttention = 0x06, PktTransaction = 0x0E,
        PktLogin7 = 0x10, PktPrelogin = 0x12;
    const byte TokColMetadata = 0x81, TokRow = 0xD1, TokError = 0xAA, TokLoginAck = 0xAD, TokEnvChange = 0xE3,
        TokReturnStatus = 0x79, TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF;
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
    const ushort CmdSelect = 0xC1, CmdInsert = 0xC3;
    // SQL_Latin1_General_CP1_CI_AS (LCID 0x0409, sort id 52, code page 1252); strings travel as UCS-2 anyway.
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    static readonly byte[] ServerVersion = [16, 0, 0x03, 0xE8]; // 16.0.1000
    static int lastSpid = 50;

    readonly ushort spid = (ushort)Interlocked.Increment(ref lastSpid);
    Session? session;
    string loginDatabase = "master";
    int packetSize = 4096;
    byte packetId;
    long transactionId;
    bool inTransaction;

    static TdsConnection() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    public void Run()
    {
        try
        {
            while (ReadMessage() is { } m)
            {
                if (m.Type == PktPrelogin) { Send(PreloginReply()); continue; }
                if (m.Type == PktLogin7) { if (!Login(m.Data)) return; continue; }
                if (m.Type == PktAttention) { Send(Tokens(w => Done(w, TokDone, DoneAttn, 0, 0))); continue; }
                if (session == null) return; // nothing but PRELOGIN/LOGIN7 before a login
                // A pooled connection's first request carries a reset flag: 0x08 reset; 0x10 reset unless in a transaction.
                if ((m.Status & 0x08) != 0 || ((m.Status & 0x10) != 0 && !inTransaction)) Reset();
                Send(Tokens(w =>
                {
                    try
                    {
                        switch (m.Type)
                        {
                            case PktBatch: Batch(w, m.Data); break;
                            case PktRpc: Rpc(w, m.Data); break;
                            case PktTransaction: TransactionRequest(w, m.Data); break;
                            default: throw new NotSupportedException($"TDS message type 0x{m.Type:X2}");
                        }
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine($"[sqlserver] request failed: {e}");
                        w.BaseStream.SetLength(0);
                        Error(w, 50000, "SQL Server stand-in: " + e.Message);
                        Done(w, TokDone, DoneError, 0, 0);
                    }
                }));
            }
        }
        catch (Exception e) when (e is IOException or EndOfStreamException or ObjectDisposedException) { }
    }

    public void Dispose() { session?.Dispose(); stream.Dispose(); }

    // ---- packets ----

    (byte Type, byte Status, byte[] Data)? ReadMessage()
    {
        var data = new MemoryStream();
        var header = new byte[8];
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            int got = stream.ReadAtLeast(header, 8, throwOnEndOfStream: false);
            if (got < 8) return null;
            if (first) (type, status) = (header[0], header[1]);
            var payload = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(payload);
            data.Write(payload);
            if ((header[1] & 0x01) != 0) return (type, status, data.ToArray()); // EOM
        }
    }

    void Send(byte[] data)
    {
        int max = packetSize - 8, offset = 0;
        do
        {
            int n = Math.Min(max, data.Length - offset);
            bool last = offset + n == data.Length;
            var packet = new byte[n + 8];
            packet[0] = PktReply; packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((n + 8) >> 8); packet[3] = (byte)(n + 8);
            packet[4] = (byte)(spid >> 8); packet[5] = (byte)spid;
            packet[6] = ++packetId;
            Buffer.BlockCopy(data, offset, packet, 8, n);
            stream.Write(packet);
            offset += n;
        } while (offset < data.Length);
        stream.Flush();
    }

    static byte[] Tokens(Action<BinaryWriter> write)
    {
        var ms = new MemoryStream();
        using (var w = new BinaryWriter(ms, Encoding.Unicode, leaveOpen: true)) write(w);
        return ms.ToArray();
    }

    // ---- PRELOGIN and LOGIN7 ----

    static byte[] PreloginReply()
    {
        // Options VERSION, ENCRYPTION (0x02 = NOT_SUP: no TLS), INSTOPT, MARS: 4 x 5 bytes + terminator, then data.
        (byte Token, byte[] Value)[] options = [(0, [.. ServerVersion, 0, 0]), (1, [0x02]), (2, [0]), (4, [0])];
        var ms = new MemoryStream();
        int offset = options.Length * 5 + 1;
        foreach (var (token, value) in options)
        {
            ms.Write([token, (byte)(offset >> 8), (byte)offset, 0, (byte)value.Length]);
            offset += value.Length;
        }
        ms.WriteByte(0xFF);
        foreach (var (_, value) in options) ms.Write(value);
        return ms.ToArray();
    }

    /// <summary>
    /// Any user name and password are accepted and never read here; SQL Server checks them and
    /// refuses a bad login with error 18456.
    /// </summary>
    bool Login(byte[] d)
    {
        string Text(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
        int requested = BitConverter.ToInt32(d, 8);
        byte[] tdsVersion = [d[7], d[6], d[5], d[4]]; // LOGIN7 has it little-endian, LOGINACK big-endian
        string database = Text(68);
        loginDatabase = database.Length > 0 ? database : "master";
        try { session = new Session(dataFolder, schemaPath, loginDatabase); }
        catch (Exception e)
        {
            Console.Error.WriteLine($"[sqlserver] cannot open database '{loginDatabase}': {e}");
            Send(Tokens(w =>
            {
                Error(w, 4060, $"Cannot open database \"{loginDatabase}\" requested by the login. {e.Message}", 11);
                Done(w, TokDone, DoneError, 0, 0);
            }));
            return false;
        }
        int newSize = requested == 0 ? 4096 : Math.Clamp(requested, 512, 32767);
        Send(Tokens(w =>
        {
            EnvChange(w, 1, BVarChar(session!.Database), BVarChar("master"));
            EnvChange(w, 7, [5, .. Collation], [0]);
            const string prog = "Microsoft SQL Server";
            w.Write(TokLoginAck); w.Write((ushort)(1 + 4 + 1 + prog.Length * 2 + 4));
            w.Write((byte)1); w.Write(tdsVersion); w.Write(BVarChar(prog)); w.Write(ServerVersion);
            EnvChange(w, 4, BVarChar(newSize.ToString(CultureInfo.InvariantCulture)), BVarChar("4096"));
            Done(w, TokDone, 0, 0, 0);
        }));
        packetSize = newSize;
        return true;
    }

    // A pooled connection handed out again: start from a fresh session on the login database.
    void Reset()
    {
        session?.Dispose();
        session = null;
        inTransaction = false;
        session = new Session(dataFolder, schemaPath, loginDatabase);
    }

    // ---- requests ----

    void Batch(BinaryWriter w, byte[] d)
    {
        int headers = BitConverter.ToInt32(d, 0); // ALL_HEADERS, then the UCS-2 text
        string sql = Encoding.Unicode.GetString(d, headers, d.Length - headers);
        WriteOutcomes(w, sql, [], Execute(sql, []), inProc: false);
    }

    void Rpc(BinaryWriter w, byte[] d)
    {
        var r = new Reader(d, BitConverter.ToInt32(d, 0));
        var calls = new List<(string Proc, List<Param> Params)>();
        while (r.More)
        {
            if (calls.Count > 0) r.U8(); // batch separator between RPCs (0x80 / 0xFF)
            ushort nameLength = r.U16();
            // Of the procedure ids only 10 (sp_executesql) is run; ids such as sp_prepare or
            // sp_execute end in error 2812 here, while SQL Server runs them.
            string proc = nameLength == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "proc id") : r.Chars(nameLength);
            r.U16(); // option flags
            var ps = new List<Param>();
            while (r.More && r.Peek is not (0x80 or 0xFF or 0xFE))
            {
                string name = r.Chars(r.U8());
                r.U8(); // status flags (by-ref, default)
                ps.Add(new Param(name.Length == 0 || name[0] == '@' ? name : "@" + name, ReadValue(r)));
            }
            calls.Add((proc, ps));
        }
        for (int i = 0; i < calls.Count; i++)
        {
            var (proc, ps) = calls[i];
            string name = proc.ToLowerInvariant();
            name = name[(name.LastIndexOf('.') + 1)..];
            bool failed = false;
            if (name == "sp_executesql" && ps.Count > 0 && ps[0].Value is string sql)
            {
                var values = ps.Skip(2).ToList(); // @stmt, @params declaration, then the values
                failed = WriteOutcomes(w, sql, values, Execute(sql, values), inProc: true);
            }
            else if (name == "sp_reset_connection") Reset();
            else
            {
                Console.Error.WriteLine($"[sqlserver] unsupported RPC '{proc}'");
                Error(w, 2812, $"Could not find stored procedure '{proc}'.");
                failed = true;
            }
            w.Write(TokReturnStatus); w.Write(0);
            Done(w, TokDoneProc, (ushort)((failed ? DoneError : 0) | (i < calls.Count - 1 ? DoneMore : 0)), 0, 0);
        }
    }

    void TransactionRequest(BinaryWriter w, byte[] d)
    {
        var r = new Reader(d, BitConverter.ToInt32(d, 0));
        ushort kind = r.U16();
        if (kind == 5) BeginOrEnd(w, "BEGIN TRANSACTION"); // TM_BEGIN_XACT: isolation level, name
        else if (kind is 7 or 8 && r.Peek == 0) // TM_COMMIT_XACT / TM_ROLLBACK_XACT: no name, flags (1: begin anew)
        {
            r.U8();
            bool again = r.More && (r.U8() & 1) != 0;
            if (BeginOrEnd(w, kind == 7 ? "COMMIT TRANSACTION" : "ROLLBACK TRANSACTION") && again)
                BeginOrEnd(w, "BEGIN TRANSACTION");
        }
        else throw new NotSupportedException("this transaction manager request (savepoints, distributed transactions)");
        Done(w, TokDone, 0, 0, 0);
    }

    bool BeginOrEnd(BinaryWriter w, string sql)
    {
        var failure = Execute(sql, []).OfType<Failure>().FirstOrDefault();
        if (failure != null)
        {
            Log(sql, [], failure);
            Error(w, failure.Number, failure.Message);
            return false;
        }
        if (sql.StartsWith("BEGIN"))
        {
            EnvChange(w, 8, [8, .. BitConverter.GetBytes(++transactionId)], [0]);
            inTransaction = true;
        }
        else
        {
            EnvChange(w, (byte)(sql.StartsWith("COMMIT") ? 9 : 10), [0], [8, .. BitConverter.GetBytes(transactionId)]);
            inTransaction = false;
        }
        return true;
    }

    IReadOnlyList<Outcome> Execute(string sql, IReadOnlyList<Param> ps)
    {
        try { return session!.Execute(sql, ps); }
        catch (Exception e)
        {
            Console.Error.WriteLine($"[sqlserver] engine threw on: {sql}\n{e}");
            return [new Failure(50000, "SQL Server stand-in: " + e.Message)];
        }
    }

    static void Log(string sql, IReadOnlyList<Param> ps, Failure f) =>
        Console.Error.WriteLine($"[sqlserver] error {f.Number}: {f.Message}\n  in: {sql}" +
            (ps.Count == 0 ? "" : "\n  with: " + string.Join(", ", ps.Select(p => $"{p.Name}={p.Value ?? "NULL"}"))));

    // Writes each outcome with its DONE (DONEINPROC inside an RPC); stops at a failure. True if one failed.
    static bool WriteOutcomes(BinaryWriter w, string sql, IReadOnlyList<Param> ps, IReadOnlyList<Outcome> outcomes, bool inProc)
    {
        byte done = inProc ? TokDoneInProc : TokDone;
        for (int i = 0; i < outcomes.Count; i++)
        {
            bool last = i == outcomes.Count - 1 || outcomes[i] is Failure;
            ushort more = last && !inProc ? (ushort)0 : DoneMore;
            switch (outcomes[i])
            {
                case Rows rows:
                    WriteRows(w, rows);
                    Done(w, done, (ushort)(DoneCount | more), CmdSelect, rows.Data.Count);
                    break;
                case Count count:
                    // Every row count goes out under the INSERT command code, also for UPDATE or
                    // DELETE; SQL Server reports the command that actually ran.
                    Done(w, done, (ushort)(DoneCount | more), CmdInsert, count.RowsAffected);
                    break;
                case Failure f:
                    Log(sql, ps, f);
                    Error(w, f.Number, f.Message);
                    Done(w, done, (ushort)(DoneError | more), 0, 0);
                    return true;
            }
        }
        if (outcomes.Count == 0 && !inProc) Done(w, TokDone, 0, 0, 0);
        return false;
    }

    // ---- result sets ----

    static void WriteRows(BinaryWriter w, Rows rows)
    {
        var cols = rows.Columns;
        // Decimal values go out exactly at the column's scale; a value with more digits widens the precision.
        var precision = new byte[cols.Count];
        var scale = new byte[cols.Count];
        for (int c = 0; c < cols.Count; c++)
        {
            scale[c] = Math.Min(cols[c].Scale, (byte)38);
            int p = Math.Max(cols[c].Precision, scale[c]);
            if (cols[c].Type == ColType.Decimal)
                foreach (var row in rows.Data)
                    if (row[c] is { } v) p = Math.Max(p, BigInteger.Abs(Unscaled(v, scale[c])).ToString().Length);
            precision[c] = (byte)Math.Clamp(p, 1, 38);
        }
        w.Write(TokColMetadata);
        w.Write((ushort)cols.Count);
        for (int c = 0; c < cols.Count; c++)
        {
            // Every column is marked nullable and every string column is sent as nvarchar(max),
            // whatever the table declares; SQL Server sends each column's own nullability and
            // length.
            w.Write(0u); // user type
            w.Write((ushort)0x0001); // nullable
            switch (cols[c].Type)
            {
                case ColType.Int: w.Write([0x26, 4]); break;
                case ColType.BigInt: w.Write([0x26, 8]); break;
                case ColType.Decimal: w.Write([0x6A, DecimalLength(precision[c]), precision[c], scale[c]]); break;
                case ColType.NVarChar: w.Write([0xE7, 0xFF, 0xFF, .. Collation]); break; // nvarchar(max)
                case ColType.DateTime: w.Write([0x6F, 8]); break;
                case ColType.Bit: w.Write([0x68, 1]); break;
                case ColType.Float: w.Write([0x6D, 8]); break;
            }
            w.Write(BVarChar(cols[c].Name));
        }
        var inv = CultureInfo.InvariantCulture;
        foreach (var row in rows.Data)
        {
            w.Write(TokRow);
            for (int c = 0; c < cols.Count; c++)
            {
                object? v = c < row.Length && row[c] is not DBNull ? row[c] : null;
                var type = cols[c].Type;
                if (v == null) { if (type == ColType.NVarChar) w.Write(ulong.MaxValue); else w.Write((byte)0); continue; }
                switch (type)
                {
                    case ColType.Int: w.Write((byte)4); w.Write(Convert.ToInt32(v, inv)); break;
                    case ColType.BigInt: w.Write((byte)8); w.Write(Convert.ToInt64(v, inv)); break;
                    case ColType.Bit: w.Write((byte)1); w.Write(Convert.ToBoolean(v, inv)); break;
                    case ColType.Float: w.Write((byte)8); w.Write(Convert.ToDouble(v, inv)); break;
                    case ColType.Decimal:
                        var n = Unscaled(v, scale[c]);
                        byte length = DecimalLength(precision[c]);
                        var magnitude = new byte[length - 1];
                        BigInteger.Abs(n).TryWriteBytes(magnitude, out _, isUnsigned: true);
                        w.Write(length); w.Write((byte)(n.Sign < 0 ? 0 : 1)); w.Write(magnitude);
                        break;
                    case ColType.DateTime:
                        var t = v is DateTime dt ? dt : Convert.ToDateTime(v, inv);
                        int days = (t.Date - new DateTime(1900, 1, 1)).Days;
                        long ticks = (long)Math.Round(t.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                        if (ticks >= 300L * 86400) { days++; ticks -= 300L * 86400; }
                        w.Write((byte)8); w.Write(days); w.Write((uint)ticks);
                        break;
                    case ColType.NVarChar: // PLP: total length, one chunk, terminator
                        var bytes = Encoding.Unicode.GetBytes(Convert.ToString(v, inv) ?? "");
                        w.Write((ulong)bytes.Length);
                        if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
                        w.Write(0);
                        break;
                }
            }
        }
    }

    static byte DecimalLength(byte precision) => precision <= 9 ? (byte)5 : precision <= 19 ? (byte)9 : precision <= 28 ? (byte)13 : (byte)17;

    // The value times 10^scale, rounded half away from zero.
    static BigInteger Unscaled(object value, int scale)
    {
        decimal v = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        int[] bits = decimal.GetBits(v);
        var n = new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64;
        int have = (bits[3] >> 16) & 0xFF;
        if (have <= scale) n *= BigInteger.Pow(10, scale - have);
        else
        {
            var divisor = BigInteger.Pow(10, have - scale);
            n = BigInteger.DivRem(n, divisor, out var rest);
            if (rest * 2 >= divisor) n++;
        }
        return bits[3] < 0 ? -n : n;
    }

    // ---- tokens ----

    static byte[] BVarChar(string s) => [(byte)s.Length, .. Encoding.Unicode.GetBytes(s)];

    static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
    {
        w.Write(TokEnvChange); w.Write((ushort)(1 + newValue.Length + oldValue.Length));
        w.Write(type); w.Write(newValue); w.Write(oldValue);
    }

    static void Done(BinaryWriter w, byte token, ushort status, ushort command, long count)
    {
        w.Write(token); w.Write(status); w.Write(command); w.Write(count);
    }

    static void Error(BinaryWriter w, int number, string message, byte severity = 16)
    {
        if (message.Length > 20000) message = message[..20000];
        const string server = "sqlserver-stand-in";
        w.Write(TokError);
        w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        w.Write(number); w.Write((byte)1); w.Write(severity);
        w.Write((ushort)message.Length); w.Write(Encoding.Unicode.GetBytes(message));
        w.Write(BVarChar(server)); w.Write((byte)0); // procedure name: none
        w.Write(1); // line
    }

    // ---- RPC parameter values ----

    static object? ReadValue(Reader r)
    {
        byte type = r.U8();
        switch (type)
        {
            case 0x1F: return null; // NULL
            case 0x30: return (int)r.U8(); // tinyint
            case 0x32: return r.U8() != 0; // bit
            case 0x34: return (int)BitConverter.ToInt16(r.Bytes(2)); // smallint
            case 0x38: return r.I32(); // int
            case 0x7F: return r.I64(); // bigint
            case 0x3B: return (double)BitConverter.ToSingle(r.Bytes(4)); // real
            case 0x3E: return BitConverter.ToDouble(r.Bytes(8)); // float
            case 0x3C: return ReadMoney(r, 8);
            case 0x7A: return ReadMoney(r, 4);
            case 0x3D: return ReadDateTime(r, 8);
            case 0x3A: return ReadDateTime(r, 4);
            case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24: // INTN BITN FLTN MONEYN DATETIMN GUID
            {
                r.U8(); // max length
                int n = r.U8();
                if (n == 0) return null;
                return type switch
                {
                    0x26 => n switch { 1 => (int)r.U8(), 2 => (int)BitConverter.ToInt16(r.Bytes(2)), 4 => r.I32(), _ => (object)r.I64() },
                    0x68 => r.U8() != 0,
                    0x6D => n == 4 ? BitConverter.ToSingle(r.Bytes(4)) : BitConverter.ToDouble(r.Bytes(8)),
                    0x6E => ReadMoney(r, n),
                    0x6F => ReadDateTime(r, n),
                    _ => new Guid(r.Bytes(16)).ToString().ToUpperInvariant(),
                };
            }
            case 0x6A or 0x6C: // DECIMALN NUMERICN
            {
                r.U8(); r.U8(); // max length, precision
                byte scale = r.U8();
                int n = r.U8();
                if (n == 0) return null;
                bool negative = r.U8() == 0;
                var m = new BigInteger(r.Bytes(n - 1), isUnsigned: true);
                var bytes = new byte[12];
                if (m.GetByteCount(isUnsigned: true) <= 12 && scale <= 28)
                {
                    m.TryWriteBytes(bytes, out _, isUnsigned: true);
                    return new decimal(BitConverter.ToInt32(bytes, 0), BitConverter.ToInt32(bytes, 4), BitConverter.ToInt32(bytes, 8), negative, scale);
                }
                return decimal.Parse((negative ? "-" : "") + m, CultureInfo.InvariantCulture) / (decimal)Math.Pow(10, scale);
            }
            case 0x28: // DATEN
            {
                int n = r.U8();
                return n == 0 ? null : new DateTime(1, 1, 1).AddDays(r.UInt(3));
            }
            case 0x29 or 0x2A or 0x2B: // TIMEN DATETIME2N DATETIMEOFFSETN: scale, then length-prefixed value
            {
                byte scale = r.U8();
                int n = r.U8();
                if (n == 0) return null;
                int timeLength = n - (type == 0x29 ? 0 : 3) - (type == 0x2B ? 2 : 0);
                var time = new TimeSpan((long)r.UInt(timeLength) * (long)Math.Pow(10, 7 - scale));
                if (type == 0x29) return new DateTime(1900, 1, 1) + time;
                var t = new DateTime(1, 1, 1).AddDays(r.UInt(3)) + time;
                return type == 0x2A ? t : t.AddMinutes(BitConverter.ToInt16(r.Bytes(2))); // offset: UTC to local clock
            }
            case 0xE7 or 0xEF or 0xA7 or 0xAF: // NVARCHAR NCHAR VARCHAR CHAR, maybe (max) as PLP
            {
                ushort max = r.U16();
                var collation = r.Bytes(5);
                byte[]? data;
                if (max == 0xFFFF) data = r.Plp();
                else { ushort n = r.U16(); data = n == 0xFFFF ? null : r.Bytes(n); }
                return data == null ? null : (type >= 0xE7 ? Encoding.Unicode : CodePage(collation)).GetString(data);
            }
            case 0x63 or 0x23: // NTEXT TEXT (Mono sends a long @stmt as ntext)
            {
                r.I32();
                var collation = r.Bytes(5);
                int n = r.I32();
                return n < 0 ? null : (type == 0x63 ? Encoding.Unicode : CodePage(collation)).GetString(r.Bytes(n));
            }
            default: throw new NotSupportedException($"parameter of TDS type 0x{type:X2}");
        }
    }

    static decimal ReadMoney(Reader r, int n) =>
        (n == 4 ? r.I32() : (long)r.I32() << 32 | (uint)r.I32()) / 10000m;

    static DateTime ReadDateTime(Reader r, int n) => n == 4
        ? new DateTime(1900, 1, 1).AddDays(r.U16()).AddMinutes(r.U16())
        : new DateTime(1900, 1, 1).AddDays(r.I32()).AddTicks((long)Math.Round(r.I32() * (TimeSpan.TicksPerSecond / 300.0)));

    static Encoding CodePage(byte[] collation)
    {
        try
        {
            int lcid = collation[0] | collation[1] << 8 | (collation[2] & 0x0F) << 16;
            return Encoding.GetEncoding(collation[4] != 0 ? 1252 : CultureInfo.GetCultureInfo(lcid).TextInfo.ANSICodePage);
        }
        catch (Exception) { return Encoding.Latin1; }
    }

    sealed class Reader(byte[] b, int pos)
    {
        public int Pos = pos;
        public bool More => Pos < b.Length;
        public byte Peek => b[Pos];
        public byte U8() => b[Pos++];
        public ushort U16() => BitConverter.ToUInt16(Bytes(2));
        public int I32() => BitConverter.ToInt32(Bytes(4));
        public long I64() => BitConverter.ToInt64(Bytes(8));
        public long UInt(int n) { long v = 0; for (int i = 0; i < n; i++) v |= (long)U8() << (8 * i); return v; }
        public string Chars(int n) => Encoding.Unicode.GetString(Bytes(n * 2));
        public byte[] Bytes(int n)
        {
            if (n < 0 || Pos + n > b.Length) throw new InvalidDataException("truncated TDS message");
            var r = b.AsSpan(Pos, n).ToArray();
            Pos += n;
            return r;
        }
        public byte[]? Plp()
        {
            if (BitConverter.ToUInt64(Bytes(8)) == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (int n; (n = I32()) != 0;) ms.Write(Bytes(n));
            return ms.ToArray();
        }
    }
}
