using Microsoft.Data.SqlClient;

namespace Tests;

/// <summary>Plain T-SQL on the SQL Server stand-in, for a test to put in its rows and read what a call wrote.</summary>
public static class Db
{
    static readonly string Port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";

    static SqlConnection Open(string database)
    {
        var c = new SqlConnection($"Data Source=127.0.0.1,{Port};Database={database};User Id=sa;Password=standin;Encrypt=false;Pooling=false");
        c.Open();
        return c;
    }

    public static int Exec(string database, string sql)
    {
        using var c = Open(database);
        using var cmd = new SqlCommand(sql, c);
        return cmd.ExecuteNonQuery();
    }

    /// <summary>The rows of a select, each value as text (null as null).</summary>
    public static List<string?[]> Rows(string database, string sql)
    {
        using var c = Open(database);
        using var cmd = new SqlCommand(sql, c);
        using var r = cmd.ExecuteReader();
        var rows = new List<string?[]>();
        while (r.Read())
            rows.Add(Enumerable.Range(0, r.FieldCount).Select(i => r.IsDBNull(i) ? null : Convert.ToString(r.GetValue(i), System.Globalization.CultureInfo.InvariantCulture)).ToArray());
        return rows;
    }

    /// <summary>The rows of a select, each as its values joined by spaces.</summary>
    public static List<string> Lines(string database, string sql) => Rows(database, sql).Select(r => string.Join(" ", r)).ToList();

    public static string? Scalar(string database, string sql) => Rows(database, sql).FirstOrDefault()?[0];
}
