// SQL Server stand-in, T-SQL engine: the T-SQL types the translator tracks for every expression, and
// SQL Server's rules that depend on them (result type of arithmetic, precedence for implicit conversion).
using System.Globalization;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

/// <summary>Kinds of T-SQL values. Null is the type of a bare NULL (or of an unknown value).</summary>
internal enum K { Null, Str, Guid, Bit, Int, BigInt, Decimal, Float, Date }

/// <summary>A T-SQL type: kind, precision/scale for decimals, length for strings (0 = unspecified), DateOnly for date.</summary>
internal readonly record struct TT(K K, byte P = 18, byte S = 0, int Len = 0, bool DateOnly = false)
{
    public static readonly TT Null = new(K.Null), Str = new(K.Str), Int = new(K.Int), BigInt = new(K.BigInt),
        Float = new(K.Float), Date = new(K.Date), Bit = new(K.Bit), Guid = new(K.Guid);
    public static TT Dec(int p, int s) => new(K.Decimal, (byte)Math.Clamp(p, 1, 38), (byte)Math.Clamp(s, 0, 38));

    public bool IsNum => K is K.Bit or K.Int or K.BigInt or K.Decimal or K.Float;
    public bool IsText => K is K.Str or K.Guid;

    /// <summary>SQL Server data type precedence (higher wins an implicit conversion).</summary>
    public int Precedence => K switch
    {
        K.Date => 9, K.Float => 8, K.Decimal => 7, K.BigInt => 6, K.Int => 5, K.Bit => 4, K.Guid => 3, K.Str => 2, _ => 0
    };

    /// <summary>A decimal view of an exact numeric type (int is decimal(10,0) and so on).</summary>
    public TT AsDec() => K switch
    {
        K.Decimal => this, K.BigInt => Dec(19, 0), K.Bit => Dec(1, 0), _ => Dec(10, 0)
    };

    public Col ToCol(string name) => K switch
    {
        K.Int or K.Null => new Col(name, ColType.Int),
        K.BigInt => new Col(name, ColType.BigInt),
        K.Decimal => new Col(name, ColType.Decimal, P, S),
        K.Float => new Col(name, ColType.Float),
        K.Date => new Col(name, ColType.DateTime),
        K.Bit => new Col(name, ColType.Bit),
        _ => new Col(name, ColType.NVarChar),
    };

    /// <summary>The higher of two types by precedence (NULL yields to anything).</summary>
    public static TT Higher(TT a, TT b)
    {
        if (a.K == K.Null) return b;
        if (b.K == K.Null) return a;
        if (a.K == K.Decimal && b.K == K.Decimal) return Dec(Math.Max(a.P - a.S, b.P - b.S) + Math.Max(a.S, b.S), Math.Max(a.S, b.S));
        if (a.K == b.K && a.K == K.Str) return a.Len == 0 || b.Len == 0 ? Str : a with { Len = Math.Max(a.Len, b.Len) };
        return a.Precedence >= b.Precedence ? a : b;
    }

    /// <summary>Result type of a numeric operator, by SQL Server's rules for decimal precision and scale.</summary>
    public static TT Arith(TT a, TT b, BinaryExpressionType op)
    {
        if (a.K == K.Null && b.K == K.Null) return Int;
        if (a.K == K.Null) a = b;
        if (b.K == K.Null) b = a;
        if (a.K == K.Float || b.K == K.Float) return Float;
        if (a.K == K.Decimal || b.K == K.Decimal)
        {
            TT x = a.AsDec(), y = b.AsDec();
            int p, s;
            switch (op)
            {
                case BinaryExpressionType.Multiply: p = x.P + y.P + 1; s = x.S + y.S; break;
                case BinaryExpressionType.Divide: s = Math.Max(6, x.S + y.P + 1); p = x.P - x.S + y.S + s; break;
                default: s = Math.Max(x.S, y.S); p = Math.Max(x.P - x.S, y.P - y.S) + s + 1; break;
            }
            if (p > 38) { int whole = p - s; s = Math.Max(Math.Min(s, 38 - whole), Math.Min(s, 6)); p = 38; }
            return Dec(p, s);
        }
        if (a.K == K.BigInt || b.K == K.BigInt) return BigInt;
        return Int;
    }

    /// <summary>The type named by a T-SQL data type reference (CAST/CONVERT targets, DECLARE, CREATE TABLE).</summary>
    public static TT FromDataType(DataTypeReference dt)
    {
        string name = dt.Name.BaseIdentifier.Value.ToLowerInvariant();
        var args = (dt as ParameterizedDataTypeReference)?.Parameters ?? new List<Literal>();
        int Arg(int i, int dflt) => args.Count > i ? (args[i] is MaxLiteral ? 0 : int.TryParse(args[i].Value, out int v) ? v : dflt) : dflt;
        return FromName(name, Arg(0, -1), Arg(1, -1));
    }

    /// <summary>The type for a type name and its optional arguments (-1 when absent).</summary>
    public static TT FromName(string name, int a1 = -1, int a2 = -1)
    {
        name = name.ToLowerInvariant().Trim();
        switch (name)
        {
            case "int": case "smallint": case "tinyint": case "integer": return Int;
            case "bigint": return BigInt;
            case "decimal": case "numeric": case "dec": return Dec(a1 < 0 ? 18 : a1, a2 < 0 ? 0 : a2);
            case "money": return Dec(19, 4);
            case "smallmoney": return Dec(10, 4);
            case "float": case "real": case "double": return Float;
            case "bit": return Bit;
            case "datetime": case "datetime2": case "smalldatetime": case "datetimeoffset": return Date;
            case "date": return new TT(K.Date, DateOnly: true);
            case "uniqueidentifier": return Guid;
            case "nvarchar": case "varchar": case "nchar": case "char": case "sysname":
                return new TT(K.Str, Len: a1 > 0 ? a1 : (name.EndsWith("char") && a1 < 0 ? 30 : 0));
            default: return Str; // text, ntext, xml, time and the rest travel as text
        }
    }

    /// <summary>The type for a column's declared type as SQLite keeps it ("decimal(18,2)", "nvarchar(50)", "INTEGER"...).</summary>
    public static TT FromDeclared(string decl)
    {
        var m = System.Text.RegularExpressions.Regex.Match(decl, @"^\s*([A-Za-z_0-9]+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?");
        if (!m.Success) return Str;
        int a1 = m.Groups[2].Success && int.TryParse(m.Groups[2].Value, out int x) ? x : -1;
        int a2 = m.Groups[3].Success ? int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) : -1;
        var t = FromName(m.Groups[1].Value, a1, a2);
        return t.K == K.Str && a1 < 0 ? Str : t;
    }

    /// <summary>The column type SELECT ... INTO gives a new table, as CREATE TABLE would declare it.</summary>
    public string Declared => K switch
    {
        K.Int or K.Null => "int", K.BigInt => "bigint", K.Decimal => $"decimal({P},{S})", K.Float => "float", K.Bit => "bit",
        K.Date => DateOnly ? "date" : "datetime", K.Guid => "uniqueidentifier COLLATE NOCASE", _ => "nvarchar COLLATE NOCASE"
    };

    public string SqlName => K switch
    {
        K.Int => "int", K.BigInt => "bigint", K.Decimal => $"numeric", K.Float => "float", K.Bit => "bit",
        K.Date => "datetime", K.Guid => "uniqueidentifier", _ => "nvarchar"
    };
}

/// <summary>A T-SQL error with SQL Server's number; it ends the batch as a Failure.</summary>
internal sealed class SqlError(int number, string message) : Exception(message)
{
    public int Number { get; } = number;
    /// <summary>Already written to stderr (an error inside dynamic SQL passes through the EXEC too).</summary>
    public bool Logged { get; set; }
}
