// SQL Server stand-in: the contract between the TDS front (Tds.cs) and the T-SQL engine (Engine*.cs).
// A Session is one client connection on one database; Execute runs one batch (or one RPC sp_executesql)
// and gives back, in order, what each statement produced.
using System.Collections.Generic;

namespace SqlServerStandIn;

public enum ColType { Int, BigInt, Decimal, NVarChar, DateTime, Bit, Float }

/// <summary>A column of a result set. Precision/Scale for Decimal; NVarChar is sent as nvarchar(max)-safe text.</summary>
public sealed record Col(string Name, ColType Type, byte Precision = 18, byte Scale = 2);

/// <summary>A parameter from an RPC call: name with its '@', value as int, long, decimal, string, DateTime, bool, double or null.</summary>
public sealed record Param(string Name, object? Value);

public abstract record Outcome;
/// <summary>A result set. Each row holds, per column, null or a value of the column's type
/// (int, long, decimal, string, DateTime, bool, double).</summary>
public sealed record Rows(IReadOnlyList<Col> Columns, IReadOnlyList<object?[]> Data) : Outcome;
/// <summary>An INSERT/UPDATE/DELETE without OUTPUT: the rows it touched.</summary>
public sealed record Count(long RowsAffected) : Outcome;
/// <summary>A failed statement: sent as a TDS ERROR token (number, message); the batch stops there.</summary>
public sealed record Failure(int Number, string Message) : Outcome;
