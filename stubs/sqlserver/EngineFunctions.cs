// SQL Server stand-in, T-SQL engine: the T-SQL functions SQLite lacks, written in C# and registered on each
// session's SQLite connection (names tsql_*), and the date/number conversions with SQL Server's rules.
// Datetime values live in SQLite as ISO text 'yyyy-MM-dd HH:mm:ss.fff'; text dates are read day first,
// as the production server's Turkish login language read them.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

internal static class Tsql
{
    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public static readonly CultureInfo Tr = MakeTr();
    static CultureInfo MakeTr() { try { return CultureInfo.GetCultureInfo("tr-TR"); } catch { return Inv; } }
    public const string IsoFormat = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly DateTime Base = new(1900, 1, 1);
    public const int DateFirst = 1; // Turkish: the week starts on Monday

    public static string Iso(DateTime d) => d.ToString(IsoFormat, Inv);
    static object? N(object? o) => o is DBNull ? null : o;
    static SqlError Err(int n, string m) => new(n, "§" + n + "§" + m);

    // ---- text <-> datetime ----
    static readonly Regex DateRx = new(@"^(\d{1,4})([./-])(\d{1,2})\2(\d{1,4})(?:(?:\s+|T)(.*))?$", RegexOptions.Compiled);
    static readonly Regex CompactRx = new(@"^(\d{4})(\d{2})(\d{2})(?:(?:\s+|T)(.*))?$", RegexOptions.Compiled);
    static readonly Regex TimeRx = new(@"^(\d{1,2}):(\d{1,2})(?::(\d{1,2})(?:[.:,](\d{1,7}))?)?\s*([AaPp][Mm])?$", RegexOptions.Compiled);

    static bool MonthFirst(int style) => style is 1 or 101 or 10 or 110 or 7 or 107 or 9 or 109 or 22;

    /// <summary>Reads a text date as SQL Server with a Turkish login does: day first unless the year comes first.</summary>
    public static bool TryParseDate(string s, int style, out DateTime d)
    {
        d = Base;
        s = s.Trim();
        if (s.Length == 0) return true;
        if (TryTime(s, out var t0)) { d = Base + t0; return true; }
        int y, mo, day; string? rest;
        var m = DateRx.Match(s);
        if (m.Success)
        {
            string a = m.Groups[1].Value, b = m.Groups[3].Value, c = m.Groups[4].Value;
            // A four-digit year first is always read as year-month-day here. SQL Server's datetime
            // under a day-first language such as Turkish reads '2024-01-02' as year-day-month, 1
            // February, unless an ISO style is given.
            if (a.Length == 4) { y = int.Parse(a, Inv); mo = int.Parse(b, Inv); day = int.Parse(c, Inv); }
            else if (c.Length == 3) return false;
            else
            {
                y = int.Parse(c, Inv);
                if (MonthFirst(style)) { mo = int.Parse(a, Inv); day = int.Parse(b, Inv); }
                else { day = int.Parse(a, Inv); mo = int.Parse(b, Inv); }
                if (c.Length <= 2) y += y < 50 ? 2000 : 1900;
            }
            rest = m.Groups[5].Success ? m.Groups[5].Value : null;
        }
        else if ((m = CompactRx.Match(s)).Success)
        {
            y = int.Parse(m.Groups[1].Value, Inv); mo = int.Parse(m.Groups[2].Value, Inv); day = int.Parse(m.Groups[3].Value, Inv);
            rest = m.Groups[4].Success ? m.Groups[4].Value : null;
        }
        else
        {
            return (DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out d) || DateTime.TryParse(s, Tr, DateTimeStyles.AllowWhiteSpaces, out d))
                && d.Year >= 1753;
        }
        if (y < 1753 || y > 9999 || mo < 1 || mo > 12 || day < 1 || day > DateTime.DaysInMonth(y, mo)) return false;
        var t = TimeSpan.Zero;
        if (!string.IsNullOrWhiteSpace(rest) && !TryTime(rest.Trim(), out t)) return false;
        d = new DateTime(y, mo, day) + t;
        return true;
    }

    static bool TryTime(string s, out TimeSpan t)
    {
        t = TimeSpan.Zero;
        var m = TimeRx.Match(s);
        if (!m.Success) return false;
        int h = int.Parse(m.Groups[1].Value, Inv), mi = int.Parse(m.Groups[2].Value, Inv);
        int sec = m.Groups[3].Success ? int.Parse(m.Groups[3].Value, Inv) : 0;
        double frac = m.Groups[4].Success ? double.Parse("0." + m.Groups[4].Value, Inv) : 0;
        if (m.Groups[5].Success)
        {
            bool pm = char.ToUpperInvariant(m.Groups[5].Value[0]) == 'P';
            if (h > 12) return false;
            h = h % 12 + (pm ? 12 : 0);
        }
        if (h > 23 || mi > 59 || sec > 59) return false;
        // Milliseconds are kept as given; SQL Server's datetime rounds them to steps of .000, .003
        // or .007 seconds.
        t = new TimeSpan(0, h, mi, sec) + TimeSpan.FromMilliseconds(Math.Round(frac * 1000));
        return true;
    }

    /// <summary>A stored value read as a datetime: ISO (or any) text, or a day count from 1900-01-01.</summary>
    public static DateTime ToDateTime(object v, int style = 0) => v switch
    {
        string s => TryParseDate(s, style, out var d) ? d
            : throw Err(241, "Conversion failed when converting date and/or time from character string."),
        long l => Base.AddDays(l),
        double x => Base.AddDays(x),
        _ => throw Err(241, "Conversion failed when converting date and/or time from character string."),
    };

    static readonly string[] Mon = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames;

    /// <summary>CONVERT(nvarchar, datetime, style).</summary>
    public static string FormatDate(DateTime d, int style)
    {
        string F(string f) => d.ToString(f, Inv);
        string Ampm(bool secs) => $"{Mon[d.Month - 1]} {d.Day,2} {d.Year} {(d.Hour % 12 == 0 ? 12 : d.Hour % 12),2}:{d.Minute:00}"
            + (secs ? $":{d.Second:00}:{d.Millisecond:000}" : "") + (d.Hour < 12 ? "AM" : "PM");
        return style switch
        {
            1 => F("MM/dd/yy"), 101 => F("MM/dd/yyyy"), 2 => F("yy.MM.dd"), 102 => F("yyyy.MM.dd"),
            3 => F("dd/MM/yy"), 103 => F("dd/MM/yyyy"), 4 => F("dd.MM.yy"), 104 => F("dd.MM.yyyy"),
            5 => F("dd-MM-yy"), 105 => F("dd-MM-yyyy"), 6 => F("dd MMM yy"), 106 => F("dd MMM yyyy"),
            7 => F("MMM dd, yy"), 107 => F("MMM dd, yyyy"), 8 or 108 or 24 => F("HH:mm:ss"),
            9 or 109 => Ampm(true), 10 => F("MM-dd-yy"), 110 => F("MM-dd-yyyy"), 11 => F("yy/MM/dd"),
            111 => F("yyyy/MM/dd"), 12 => F("yyMMdd"), 112 => F("yyyyMMdd"), 13 or 113 => F("dd MMM yyyy HH:mm:ss:fff"),
            14 or 114 => F("HH:mm:ss:fff"), 20 or 120 => F("yyyy-MM-dd HH:mm:ss"), 21 or 121 or 25 => F("yyyy-MM-dd HH:mm:ss.fff"),
            23 => F("yyyy-MM-dd"), 126 or 127 => d.Millisecond == 0 ? F("yyyy-MM-ddTHH:mm:ss") : F("yyyy-MM-ddTHH:mm:ss.fff"),
            _ => Ampm(false),
        };
    }

    // ---- text <-> numbers ----
    public static long ToLong(object v)
    {
        switch (v)
        {
            case long l: return l;
            case double d: return (long)Math.Truncate(d);
            case string s:
                var t = s.Trim();
                if (t.Length == 0) return 0;
                if (long.TryParse(t, NumberStyles.AllowLeadingSign, Inv, out long r)) return r;
                throw Err(245, $"Conversion failed when converting the nvarchar value '{s}' to data type int.");
            default: throw Err(245, "Conversion failed when converting to data type int.");
        }
    }

    public static double ToDouble(object v, bool forDecimal)
    {
        switch (v)
        {
            case long l: return l;
            case double d: return d;
            case string s:
                var t = s.Trim();
                if (t.Length == 0 && !forDecimal) return 0;
                var st = forDecimal ? NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint : NumberStyles.Float;
                if (double.TryParse(t, st, Inv, out double r)) return r;
                throw Err(8114, $"Error converting data type nvarchar to {(forDecimal ? "numeric" : "float")}.");
            default: throw Err(8114, "Error converting data type to numeric.");
        }
    }

    /// <summary>A number from text for a comparison: NULL when the text is no number.</summary>
    public static object? TryNumber(object? v)
    {
        if (v is not string s) return v;
        s = s.Trim();
        if (s.Length == 0) return 0L;
        if (long.TryParse(s, NumberStyles.AllowLeadingSign, Inv, out long l)) return l;
        if (double.TryParse(s, NumberStyles.Float, Inv, out double d)) return d;
        return null;
    }

    public static string DecStr(object v, int scale)
    {
        decimal m = v switch { long l => l, double d => (decimal)d, string s => decimal.Parse(s.Trim(), NumberStyles.Float, Inv), _ => 0 };
        return Math.Round(m, scale, MidpointRounding.AwayFromZero).ToString("F" + scale, Inv);
    }

    /// <summary>float to text as CONVERT(nvarchar, float) does: at most six significant digits.</summary>
    public static string FloatStr(double d)
    {
        if (d == 0) return "0";
        double a = Math.Abs(d);
        if (a >= 1e-4 && a < 1e6) return Math.Round(d, Math.Max(0, 5 - (int)Math.Floor(Math.Log10(a))), MidpointRounding.AwayFromZero).ToString("0.#####", Inv);
        // The exponent comes out as e+6 here; SQL Server's CONVERT writes three exponent digits,
        // as in 1.23457e+006.
        return d.ToString("0.#####e+0", Inv);
    }

    public static string ValueText(object v) => v switch
    {
        long l => l.ToString(Inv), double d => FloatStr(d), string s => s, _ => Convert.ToString(v, Inv) ?? ""
    };

    // ---- date arithmetic ----
    static string Part(string p) => p.ToLowerInvariant() switch
    {
        "yy" or "yyyy" or "year" => "year", "qq" or "q" or "quarter" => "quarter", "mm" or "m" or "month" => "month",
        "dy" or "y" or "dayofyear" => "dayofyear", "dd" or "d" or "day" => "day", "wk" or "ww" or "week" => "week",
        "dw" or "w" or "weekday" => "weekday", "hh" or "hour" => "hour", "mi" or "n" or "minute" => "minute",
        "ss" or "s" or "second" => "second", "ms" or "millisecond" => "millisecond",
        "isowk" or "isoww" or "iso_week" => "iso_week",
        var x => throw Err(155, $"'{x}' is not a recognized datepart option."),
    };

    public static DateTime DateAdd(string part, double n, DateTime d)
    {
        int i = (int)Math.Truncate(n);
        return Part(part) switch
        {
            "year" => d.AddYears(i), "quarter" => d.AddMonths(3 * i), "month" => d.AddMonths(i),
            "week" => d.AddDays(7 * i), "hour" => d.AddHours(i), "minute" => d.AddMinutes(i),
            "second" => d.AddSeconds(i), "millisecond" => d.AddMilliseconds(i), _ => d.AddDays(i),
        };
    }

    /// <summary>DATEDIFF counts the boundaries crossed between the two dates.</summary>
    public static long DateDiff(string part, DateTime a, DateTime b)
    {
        long T(DateTime d, long unit) => d.Ticks / unit;
        return Part(part) switch
        {
            "year" => b.Year - a.Year,
            "quarter" => (b.Year * 4 + (b.Month - 1) / 3) - (a.Year * 4 + (a.Month - 1) / 3),
            "month" => (b.Year * 12 + b.Month) - (a.Year * 12 + a.Month),
            "week" => (long)Math.Floor((b.Date - Base.AddDays(-1)).TotalDays / 7) - (long)Math.Floor((a.Date - Base.AddDays(-1)).TotalDays / 7),
            "hour" => T(b, TimeSpan.TicksPerHour) - T(a, TimeSpan.TicksPerHour),
            "minute" => T(b, TimeSpan.TicksPerMinute) - T(a, TimeSpan.TicksPerMinute),
            "second" => T(b, TimeSpan.TicksPerSecond) - T(a, TimeSpan.TicksPerSecond),
            "millisecond" => T(b, TimeSpan.TicksPerMillisecond) - T(a, TimeSpan.TicksPerMillisecond),
            _ => (long)(b.Date - a.Date).TotalDays,
        };
    }

    /// <summary>DATEPART(weekday): 1 for the first day of the week (DATEFIRST), Monday being day 1 of the ISO numbering.</summary>
    static int Weekday(DateTime d) => (((int)d.DayOfWeek + 6) % 7 + 1 - DateFirst + 7) % 7 + 1;

    public static long DatePart(string part, DateTime d) => Part(part) switch
    {
        "year" => d.Year, "quarter" => (d.Month - 1) / 3 + 1, "month" => d.Month, "dayofyear" => d.DayOfYear,
        "day" => d.Day, "weekday" => Weekday(d), "hour" => d.Hour, "minute" => d.Minute, "second" => d.Second,
        "millisecond" => d.Millisecond, "iso_week" => ISOWeek.GetWeekOfYear(d),
        "week" => (d.DayOfYear - 1 + Weekday(new DateTime(d.Year, 1, 1)) - 1) / 7 + 1,
        _ => 0,
    };

    public static string DateName(string part, DateTime d) => Part(part) switch
    {
        "month" => Tr.DateTimeFormat.GetMonthName(d.Month),
        "weekday" => Tr.DateTimeFormat.GetDayName(d.DayOfWeek),
        var p => DatePart(p, d).ToString(Inv),
    };

    // ---- strings, with SQL Server's case-insensitive collation ----
    public static string Substring(string s, long start, long len)
    {
        if (len < 0) throw Err(537, "Invalid length parameter passed to the LEFT or SUBSTRING function.");
        long from = Math.Max(start, 1), to = start + len; // exclusive end, 1-based
        if (to <= from || from > s.Length) return "";
        return s.Substring((int)from - 1, (int)Math.Min(to - from, s.Length - from + 1));
    }

    public static string Replace(string s, string find, string with) =>
        find.Length == 0 ? s : s.Replace(find, with, StringComparison.OrdinalIgnoreCase);

    public static long CharIndex(string find, string s, long start)
    {
        if (find.Length == 0) return 0;
        int from = (int)Math.Clamp(start - 1, 0, s.Length);
        return s.IndexOf(find, from, StringComparison.OrdinalIgnoreCase) + 1;
    }

    static string? S(object? v) => v switch { null or DBNull => null, string s => s, _ => ValueText(v) };

    /// <summary>FORMAT(value, format[, culture]) with .NET format strings; Turkish culture by default.</summary>
    public static string? Format(object? v, string? fmt, string? culture, bool isDate)
    {
        if (v is null or DBNull || fmt is null) return null;
        var ci = culture is null ? Tr : CultureInfo.GetCultureInfo(culture);
        if (isDate) return ToDateTime(v).ToString(fmt, ci);
        return v switch
        {
            long l => l.ToString(fmt, ci),
            double d => ((decimal)d).ToString(fmt, ci),
            string s => s,
            _ => null,
        };
    }

    /// <summary>Registers the tsql_* functions on a session's connection.</summary>
    public static void Register(SqliteConnection c)
    {
        void F1(string name, Func<object?, object?> f, bool det = true) => c.CreateFunction(name, (object? a) => f(N(a)), det);
        void F2(string name, Func<object?, object?, object?> f) => c.CreateFunction(name, (object? a, object? b) => f(N(a), N(b)), true);
        void F3(string name, Func<object?, object?, object?, object?> f) => c.CreateFunction(name, (object? a, object? b, object? x) => f(N(a), N(b), N(x)), true);
        void F4(string name, Func<object?, object?, object?, object?, object?> f) =>
            c.CreateFunction(name, (object? a, object? b, object? x, object? y) => f(N(a), N(b), N(x), N(y)), true);
        long L(object? v) => ToLong(v!);

        c.CreateFunction("tsql_now", () => Iso(DateTime.Now), false);
        c.CreateFunction("tsql_utcnow", () => Iso(DateTime.UtcNow), false);
        c.CreateFunction("tsql_newid", () => System.Guid.NewGuid().ToString().ToUpperInvariant(), false);
        // conversions (strict: a bad value is SQL Server's conversion error)
        F1("tsql_int", v => v is null ? null : ToLong(v));
        F2("tsql_dec", (v, s) => v is null ? null : (double)Math.Round((decimal)ToDouble(v, true), (int)L(s), MidpointRounding.AwayFromZero));
        F1("tsql_float", v => v is null ? null : ToDouble(v, false));
        F1("tsql_num", TryNumber);
        F1("tsql_bit", v => v switch
        {
            null => null,
            string s when s.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) => 1L,
            string s when s.Trim().Equals("false", StringComparison.OrdinalIgnoreCase) => 0L,
            _ => ToDouble(v, false) != 0 ? 1L : 0L,
        });
        F2("tsql_date", (v, st) => v is null ? null : Iso(ToDateTime(v, st is null ? 0 : (int)L(st))));
        F1("tsql_dateonly", v => v is null ? null : Iso(ToDateTime(v).Date));
        F2("tsql_decstr", (v, s) => v is null ? null : DecStr(v, (int)L(s)));
        F1("tsql_floatstr", v => v is null ? null : FloatStr(ToDouble(v, false)));
        F2("tsql_datestr", (v, st) => v is null ? null : FormatDate(ToDateTime(v), (int)L(st)));
        F1("tsql_isdate", v => v is string s && s.Trim().Length > 0 && TryParseDate(s, 0, out _) ? 1L : 0L);
        // Only text that parses as a plain integer or float counts here; SQL Server's ISNUMERIC
        // also gives 1 for text such as '$' or '1,000'.
        F1("tsql_isnumeric", v => v switch { null => 0L, long or double => 1L, _ => TryNumber(v) is long or double && S(v)!.Trim().Length > 0 ? 1L : 0L });
        // dates
        F3("tsql_dateadd", (p, n, d) => p is null || n is null || d is null ? null : Iso(DateAdd((string)p, ToDouble(n, false), ToDateTime(d))));
        F2("tsql_adddays", (d, n) => d is null || n is null ? null : Iso(ToDateTime(d).AddDays(ToDouble(n, false))));
        F3("tsql_datediff", (p, a, b) => p is null || a is null || b is null ? null : DateDiff((string)p, ToDateTime(a), ToDateTime(b)));
        F2("tsql_datepart", (p, d) => p is null || d is null ? null : DatePart((string)p, ToDateTime(d)));
        F2("tsql_datename", (p, d) => p is null || d is null ? null : DateName((string)p, ToDateTime(d)));
        F4("tsql_format", (v, f, cu, isDate) => Format(v, S(f), S(cu), L(isDate) != 0));
        // strings
        F3("tsql_substring", (s, a, n) => s is null || a is null || n is null ? null : Substring(S(s)!, L(a), L(n)));
        F2("tsql_left", (s, n) => s is null || n is null ? null : Substring(S(s)!, 1, L(n)));
        // A negative length reaches string.Substring and throws its exception, where SQL Server
        // raises an invalid-length error for RIGHT.
        F2("tsql_right", (s, n) => s is null || n is null ? null : S(s)!.Length <= L(n) ? S(s) : S(s)!.Substring(S(s)!.Length - (int)L(n)));
        F1("tsql_len", s => s is null ? null : (long)S(s)!.TrimEnd(' ').Length);
        F3("tsql_replace", (s, a, b) => s is null || a is null || b is null ? null : Replace(S(s)!, S(a)!, S(b)!));
        F3("tsql_charindex", (a, s, st) => a is null || s is null ? null : CharIndex(S(a)!, S(s)!, st is null ? 1 : L(st)));
        F1("tsql_upper", s => S(s)?.ToUpper(Tr));
        F1("tsql_lower", s => S(s)?.ToLower(Tr));
        F2("tsql_replicate", (s, n) => s is null || n is null ? null : new StringBuilder().Insert(0, S(s)!, (int)Math.Max(0, L(n))).ToString());
        F3("tsql_round", (v, n, trunc) =>
        {
            if (v is null) return null;
            decimal x = (decimal)ToDouble(v, false), f = (decimal)Math.Pow(10, L(n));
            decimal r = L(trunc) != 0 ? Math.Truncate(x * f) / f : Math.Round(x * f, MidpointRounding.AwayFromZero) / f;
            return v is long ? (long)r : (double)r;
        });
        F1("tsql_floor", v => v switch { null => null, long l => l, _ => Math.Floor(ToDouble(v, false)) });
        F1("tsql_ceiling", v => v switch { null => null, long l => l, _ => Math.Ceiling(ToDouble(v, false)) });
        F3("tsql_str", (v, len, dec) =>
        {
            if (v is null) return null;
            string s = Math.Round(ToDouble(v, false), (int)(dec is null ? 0 : L(dec)), MidpointRounding.AwayFromZero).ToString("F" + (dec is null ? 0 : L(dec)), Inv);
            int n = len is null ? 10 : (int)L(len);
            return s.Length > n ? new string('*', n) : s.PadLeft(n);
        });
        F3("tsql_div", (a, b, isInt) =>
        {
            if (a is null || b is null) return null;
            if (L(isInt) != 0) { long y = ToLong(b); if (y == 0) throw Err(8134, "Divide by zero error encountered."); return ToLong(a) / y; }
            double q = ToDouble(b, false);
            if (q == 0) throw Err(8134, "Divide by zero error encountered.");
            return ToDouble(a, false) / q;
        });
        F1("tsql_error", m => throw Err(50000, S(m) ?? ""));
        c.CreateFunction("tsql_concat", (object?[] args) => string.Concat(args.Select(a => S(N(a)) ?? "")), true);
    }

    /// <summary>A C# value from the client as SQLite keeps it (datetime as ISO text, bool as 0/1, decimal as REAL).</summary>
    public static object? ToStorage(object? v) => v switch
    {
        null or DBNull => null,
        int i => (long)i, long l => l, short s => (long)s, byte b => (long)b, bool b => b ? 1L : 0L,
        decimal m => (double)m, double d => d, float f => (double)f,
        DateTime d => Iso(d), Guid g => g.ToString().ToUpperInvariant(), string s => s,
        _ => Convert.ToString(v, Inv),
    };

    /// <summary>The T-SQL type of a client value.</summary>
    public static TT TypeOf(object? v) => v switch
    {
        null or DBNull => TT.Null,
        int or short or byte => TT.Int, long => TT.BigInt, bool => TT.Bit,
        decimal m => TT.Dec(Math.Max(18, (int)m.Scale + 1), m.Scale), double or float => TT.Float,
        DateTime => TT.Date, Guid => TT.Guid, _ => TT.Str,
    };

    /// <summary>A value read from SQLite, as the C# object the client receives for a column of type t.</summary>
    public static object? FromStorage(object? v, TT t)
    {
        if (v is null or DBNull) return null;
        switch (t.K)
        {
            case K.Int: case K.Null:
                long l = ToLong(v);
                if (l is < int.MinValue or > int.MaxValue) throw Err(8115, "Arithmetic overflow error converting expression to data type int.");
                return (int)l;
            case K.BigInt: return ToLong(v);
            case K.Bit: return v is string bs ? bs.Trim() is "1" or "true" or "True" : ToDouble(v, false) != 0;
            case K.Float: return ToDouble(v, false);
            case K.Decimal:
                decimal m = v switch { long x => x, double d => (decimal)d, string s => decimal.Parse(s.Trim(), NumberStyles.Float, Inv), _ => 0 };
                return decimal.Parse(Math.Round(m, t.S, MidpointRounding.AwayFromZero).ToString("F" + t.S, Inv), Inv);
            case K.Date: return ToDateTime(v);
            case K.Guid: return v is string g ? g.ToLowerInvariant() : ValueText(v);
            default: return v is string str ? str : ValueText(v);
        }
    }
}
