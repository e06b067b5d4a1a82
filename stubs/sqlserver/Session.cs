// SQL Server stand-in, T-SQL engine: one client connection on one database. Parses each batch with
// ScriptDom, interprets the control flow (DECLARE/SET, IF/ELSE, BEGIN..END, WHILE, EXEC sp_executesql,
// transactions, TRY/CATCH) and runs every data statement, translated by Translator, on the session's own
// SQLite connection (so #temp tables live as long as the session).
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

/// <summary>A T-SQL variable: its declared type and its value as SQLite keeps it.</summary>
internal sealed class Var(TT t, object? value)
{
    public TT T { get; set; } = t;
    public object? Value { get; set; } = value;
}

/// <summary>The variables of one batch (a dynamic SQL batch has its own).</summary>
internal sealed class Env
{
    public Dictionary<string, Var> Vars { get; } = new(StringComparer.OrdinalIgnoreCase);
}

public sealed class Session : IDisposable
{
    static readonly object CreateLock = new();
    readonly SqliteConnection conn;
    readonly Dictionary<string, TableInfo> tables = new(StringComparer.OrdinalIgnoreCase);

    public string Database { get; }
    internal long? LastIdentity { get; private set; }
    internal long RowCount { get; private set; }
    internal long LastErrorNumber { get; private set; }
    internal string? LastErrorMessage { get; private set; }
    internal int TranCount { get; private set; }
    internal HashSet<string> IdentityInsert { get; } = new(StringComparer.OrdinalIgnoreCase);

    sealed class Break : Exception;
    sealed class Continue : Exception;
    sealed class Return : Exception;

    public Session(string dataFolder, string schemaPath, string database)
    {
        Database = database;
        Directory.CreateDirectory(dataFolder);
        string file = string.Concat(database.ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) || c is '_' or '-' or '.' ? c : '_')).TrimStart('.');
        string path = Path.Combine(dataFolder, (file == "" ? "_" : file) + ".db");
        lock (CreateLock)
        {
            bool fresh = !File.Exists(path);
            conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false, DefaultTimeout = 60 }.ToString());
            conn.Open();
            Tsql.Register(conn);
            Sql("PRAGMA journal_mode=WAL");
            Sql("PRAGMA busy_timeout=30000");
            if (fresh && File.Exists(schemaPath))
            {
                var fail = Execute(File.ReadAllText(schemaPath), Array.Empty<Param>()).OfType<Failure>().FirstOrDefault();
                if (fail != null)
                {
                    conn.Dispose();
                    SqliteConnection.ClearAllPools();
                    foreach (var f in new[] { path, path + "-wal", path + "-shm" }) File.Delete(f);
                    throw new InvalidOperationException($"schema {schemaPath} failed: error {fail.Number}: {fail.Message}");
                }
            }
            else if (Functions.IsEmpty && File.Exists(schemaPath)) // a database an earlier run made: its functions, from the schema
                foreach (var cf in ((TSqlScript)new TSql160Parser(true).Parse(new StringReader(File.ReadAllText(schemaPath)), out _)).Batches.SelectMany(b => b.Statements).OfType<CreateFunctionStatement>())
                    Functions[cf.Name.BaseIdentifier.Value] = cf;
        }
    }

    public void Dispose() => conn.Dispose();

    void Sql(string sql)
    {
        using var c = conn.CreateCommand();
        c.CommandText = sql;
        c.ExecuteNonQuery();
    }

    // ================= catalog =================

    /// <summary>A table (#temp first, as SQLite looks them up) with its columns' T-SQL types, or null.</summary>
    internal TableInfo? FindTable(string name)
    {
        if (tables.TryGetValue(name, out var t)) return t;
        using var c = conn.CreateCommand();
        c.CommandText = "SELECT name FROM sqlite_temp_master WHERE type='table' AND name=@n COLLATE NOCASE "
            + "UNION ALL SELECT name FROM sqlite_master WHERE type='table' AND name=@n COLLATE NOCASE";
        c.Parameters.AddWithValue("@n", name);
        if (c.ExecuteScalar() is not string actual) return null;
        c.CommandText = $"PRAGMA table_info({Translator.Qi(actual)})";
        var cols = new List<ColInfo>();
        using (var r = c.ExecuteReader())
            while (r.Read())
            {
                string decl = r.GetString(2);
                bool identity = decl == "INTEGER" && r.GetInt64(5) == 1;
                cols.Add(new ColInfo(r.GetString(1), identity ? TT.Int : TT.FromDeclared(decl), identity));
            }
        return tables[name] = new TableInfo(actual, cols);
    }

    internal TableInfo Table(string name) => FindTable(name) ?? throw new SqlError(208, $"Invalid object name '{name}'.");

    // ================= batches =================

    /// <summary>Runs one batch; returns what each statement produced, ending with a Failure if one failed.</summary>
    public IReadOnlyList<Outcome> Execute(string sql, IReadOnlyList<Param> parameters)
    {
        var outs = new List<Outcome>();
        var env = new Env();
        foreach (var p in parameters) env.Vars[p.Name.StartsWith('@') ? p.Name : "@" + p.Name] = new Var(Tsql.TypeOf(p.Value), Tsql.ToStorage(p.Value));
        try { RunBatch(sql, env, outs); }
        catch (Return) { }
        catch (SqlError e) { outs.Add(new Failure(e.Number, e.Message)); }
        catch (Exception e) when (e is not OutOfMemoryException)
        {
            Log(50000, e.ToString(), sql);
            outs.Add(new Failure(50000, e.Message));
        }
        return outs;
    }

    /// <summary>The scalar functions the schema creates (dbo.name(...) calls), by name.</summary>
    internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, CreateFunctionStatement> Functions = new(StringComparer.OrdinalIgnoreCase);

    void RunBatch(string sql, Env env, List<Outcome> outs)
    {
        var parser = new TSql160Parser(true);
        var script = parser.Parse(new StringReader(sql), out IList<ParseError> errors);
        if (errors.Count > 0)
        {
            var e = errors[0];
            Log(102, e.Message, sql);
            throw new SqlError(102, e.Message) { Logged = true };
        }
        var all = ((TSqlScript)script).Batches.SelectMany(b => b.Statements).ToList();
        foreach (var st in all) Predeclare(st, env);
        foreach (var st in all) Run(st, env, outs, sql);
    }

    /// <summary>T-SQL variables belong to the whole batch, whichever block declares them.</summary>
    void Predeclare(TSqlStatement st, Env env)
    {
        switch (st)
        {
            case DeclareVariableStatement d:
                foreach (var v in d.Declarations)
                    if (!env.Vars.ContainsKey(v.VariableName.Value))
                        env.Vars[v.VariableName.Value] = new Var(v.DataType == null ? TT.Null : TT.FromDataType(v.DataType), null);
                break;
            case BeginEndBlockStatement b: foreach (var s in b.StatementList.Statements) Predeclare(s, env); break;
            case IfStatement i: Predeclare(i.ThenStatement, env); if (i.ElseStatement != null) Predeclare(i.ElseStatement, env); break;
            case WhileStatement w: Predeclare(w.Statement, env); break;
            case TryCatchStatement t:
                foreach (var s in t.TryStatements.Statements) Predeclare(s, env);
                foreach (var s in t.CatchStatements.Statements) Predeclare(s, env);
                break;
        }
    }

    void Run(TSqlStatement st, Env env, List<Outcome> outs, string text)
    {
        switch (st)
        {
            case BeginEndBlockStatement b:
                foreach (var s in b.StatementList.Statements) Run(s, env, outs, text);
                return;
            case IfStatement i:
                if (Test(i.Predicate, env, text)) Run(i.ThenStatement, env, outs, text);
                else if (i.ElseStatement != null) Run(i.ElseStatement, env, outs, text);
                return;
            case WhileStatement w:
                for (int n = 0; Test(w.Predicate, env, text); n++)
                {
                    // Loops stop with error 40000 after a million passes here, unlike SQL Server,
                    // which sets no limit on WHILE.
                    if (n > 1_000_000) throw new SqlError(40000, "WHILE loop ran too long in the SQL Server stand-in.");
                    try { Run(w.Statement, env, outs, text); }
                    catch (Break) { break; }
                    catch (Continue) { }
                }
                return;
            case BreakStatement: throw new Break();
            case ContinueStatement: throw new Continue();
            case ReturnStatement: throw new Return();
            case TryCatchStatement t:
                try { foreach (var s in t.TryStatements.Statements) Run(s, env, outs, text); }
                catch (SqlError e)
                {
                    if (outs.Count > 0 && outs[^1] is Failure) outs.RemoveAt(outs.Count - 1);
                    LastErrorNumber = e.Number; LastErrorMessage = e.Message;
                    foreach (var s in t.CatchStatements.Statements) Run(s, env, outs, text);
                }
                return;
        }
        try { RunSimple(st, env, outs, text); }
        catch (Exception e) when (e is SqlError or SqliteException or FormatException or OverflowException or InvalidCastException)
        {
            var err = Map(e);
            LastErrorNumber = err.Number; LastErrorMessage = err.Message;
            if (!err.Logged) Log(err.Number, err.Message, text.Substring(st.StartOffset, Math.Min(st.FragmentLength, text.Length - st.StartOffset)));
            err.Logged = true;
            throw err;
        }
    }

    void Log(int number, string message, string statement) =>
        Console.Error.WriteLine($"[sqlserver {Database}] error {number}: {message}\n    in: {statement.Replace("\n", "\n        ")}");

    /// <summary>An error as SQL Server would number and word it.</summary>
    static SqlError Map(Exception e)
    {
        string m = e.Message;
        var coded = System.Text.RegularExpressions.Regex.Match(m, "§(\\d+)§(.*?)('\\.?)?$", System.Text.RegularExpressions.RegexOptions.Singleline);
        if (coded.Success) return new SqlError(int.Parse(coded.Groups[1].Value), coded.Groups[2].Value.TrimEnd('\'')) { Logged = e is SqlError { Logged: true } };
        if (e is SqlError se) return se;
        if (e is not SqliteException) return new SqlError(8114, m);
        var x = System.Text.RegularExpressions.Regex.Match(m, "NOT NULL constraint failed: ([^.]+)\\.(\\w+)");
        if (x.Success) return new SqlError(515, $"Cannot insert the value NULL into column '{x.Groups[2].Value}', table '{x.Groups[1].Value}'; column does not allow nulls. INSERT fails.");
        // Every uniqueness failure gets number 2627 here, unlike SQL Server, which reports a
        // duplicate in a unique index as 2601.
        if (m.Contains("UNIQUE constraint failed")) return new SqlError(2627, "Violation of PRIMARY KEY or UNIQUE constraint. Cannot insert duplicate key. " + m);
        if ((x = System.Text.RegularExpressions.Regex.Match(m, "no such table: (\\S+?)'?\\.?$")).Success) return new SqlError(208, $"Invalid object name '{x.Groups[1].Value}'.");
        if ((x = System.Text.RegularExpressions.Regex.Match(m, "no such column: (\\S+?)'?\\.?$")).Success) return new SqlError(207, $"Invalid column name '{x.Groups[1].Value}'.");
        if (m.Contains("already exists")) return new SqlError(2714, "There is already an object with that name in the database. " + m);
        return new SqlError(50000, m);
    }

    SqliteCommand Command(string sql, Translator tr)
    {
        var c = conn.CreateCommand();
        c.CommandText = sql;
        foreach (var (k, v) in tr.Params) c.Parameters.AddWithValue(k, v ?? DBNull.Value);
        return c;
    }

    bool Test(BooleanExpression b, Env env, string text)
    {
        try
        {
            var tr = new Translator(this, env);
            using var c = Command($"SELECT CASE WHEN {tr.Bool(b, null)} THEN 1 ELSE 0 END", tr);
            return c.ExecuteScalar() is long l && l == 1;
        }
        catch (Exception e) when (e is SqlError or SqliteException)
        {
            var err = Map(e);
            if (!err.Logged) Log(err.Number, err.Message, text.Substring(b.StartOffset, Math.Min(b.FragmentLength, text.Length - b.StartOffset)));
            err.Logged = true;
            throw err;
        }
    }

    /// <summary>The value of a scalar expression (no tables in scope), as SQLite keeps it.</summary>
    internal object? Eval(ScalarExpression x, Env env, out TT type)
    {
        var tr = new Translator(this, env);
        var e = tr.Scalar(x, null);
        type = e.T;
        using var c = Command("SELECT " + e.Sql, tr);
        var v = c.ExecuteScalar();
        return v is DBNull ? null : v;
    }

    void SetVar(string name, ScalarExpression x, AssignmentKind kind, Env env)
    {
        if (!env.Vars.TryGetValue(name, out var v)) throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");
        var tr = new Translator(this, env);
        var e = tr.Scalar(x, null);
        if (kind != AssignmentKind.Equals)
        {
            var cur = tr.Scalar(new VariableReference { Name = name }, null);
            e = tr.Binary(cur, e, kind switch
            {
                AssignmentKind.AddEquals => BinaryExpressionType.Add, AssignmentKind.SubtractEquals => BinaryExpressionType.Subtract,
                AssignmentKind.MultiplyEquals => BinaryExpressionType.Multiply, AssignmentKind.DivideEquals => BinaryExpressionType.Divide,
                _ => BinaryExpressionType.Modulo,
            });
        }
        if (v.T.K == K.Null) v.T = e.T;
        else e = tr.Convert(e, v.T, 0, true, true);
        using var c = Command("SELECT " + e.Sql, tr);
        var r = c.ExecuteScalar();
        v.Value = r is DBNull ? null : r;
        RowCount = 1;
    }

    /// <summary>The rows a command returns, as SQLite keeps the values.</summary>
    List<object?[]> ReadRaw(SqliteCommand c, int n)
    {
        var data = new List<object?[]>();
        using (var r = c.ExecuteReader())
            while (r.Read())
            {
                var row = new object?[n];
                for (int i = 0; i < n; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                data.Add(row);
            }
        RowCount = data.Count;
        return data;
    }

    Rows Read(SqliteCommand c, List<OutCol> cols) => new(cols.Select(x => x.T.ToCol(x.Name)).ToList(),
        ReadRaw(c, cols.Count).Select(row => row.Select((v, i) => Tsql.FromStorage(v, cols[i].T)).ToArray()).ToList());

    void RunSimple(TSqlStatement st, Env env, List<Outcome> outs, string text)
    {
        var tr = new Translator(this, env);
        switch (st)
        {
            case DeclareVariableStatement d:
                foreach (var v in d.Declarations)
                {
                    if (v.DataType == null) throw new SqlError(40000, "Table variables are not supported by the SQL Server stand-in.");
                    env.Vars[v.VariableName.Value].T = TT.FromDataType(v.DataType);
                    if (v.Value != null) SetVar(v.VariableName.Value, v.Value, AssignmentKind.Equals, env);
                }
                return;
            case SetVariableStatement s:
                if (s.Expression == null) throw new SqlError(40000, "This SET is not supported by the SQL Server stand-in.");
                SetVar(s.Variable.Name, s.Expression, s.AssignmentKind, env);
                return;
            case SelectStatement s when s.Into != null:
            {
                // SELECT ... INTO t: a new table typed from the query, then filled by it
                string name = s.Into.BaseIdentifier.Value;
                s.Into = null;
                var q = tr.Select(s);
                if (FindTable(name) != null) throw new SqlError(2714, $"There is already an object named '{name}' in the database.");
                if (q.Cols.Any(c => c.Name == "")) throw new SqlError(1038, "An object or column name is missing or empty.");
                tables.Clear();
                Sql($"CREATE {(name.StartsWith('#') ? "TEMP " : "")}TABLE {Translator.Qi(name)} ({string.Join(", ", q.Cols.Select(c => Translator.Qi(c.Name) + " " + c.T.Declared))})");
                using var c = Command($"INSERT INTO {Translator.Qi(name)} {q.Sql}", tr);
                outs.Add(new Count(RowCount = c.ExecuteNonQuery()));
                return;
            }
            case SelectStatement s:
            {
                var q = tr.Select(s);
                using var c = Command(q.Sql, tr);
                if (q.Sets == null) { outs.Add(Read(c, q.Cols)); return; }
                // SELECT @v = ...: the last row's values, converted to each variable's type by the translator
                var raw = ReadRaw(c, q.Cols.Count);
                if (raw.Count == 0) return;
                for (int i = 0; i < q.Sets.Count; i++)
                {
                    var v = env.Vars[q.Sets[i]];
                    if (v.T.K == K.Null) v.T = q.Cols[i].T;
                    v.Value = raw[^1][i];
                }
                return;
            }
            case InsertStatement i: Dml(tr.Insert(i), tr, outs, true); return;
            case UpdateStatement u: Dml(tr.Update(u), tr, outs, false); return;
            case DeleteStatement d: Dml(tr.Delete(d), tr, outs, false); return;
            // Functions go into one static map that every session and database shares, unlike SQL
            // Server, where a function belongs to a single database.
            case CreateFunctionStatement cf: Functions[cf.Name.BaseIdentifier.Value] = cf; return; // scalar RETURN <expr> functions, inlined by the translator
            case CreateTableStatement ct:
            {
                string sql = tr.CreateTable(ct);
                tables.Clear();
                using var c = Command(sql, tr);
                c.ExecuteNonQuery();
                return;
            }
            case DropTableStatement dt:
                foreach (var o in dt.Objects)
                {
                    var t = FindTable(o.BaseIdentifier.Value);
                    if (t == null)
                    {
                        if (dt.IsIfExists) continue;
                        throw new SqlError(3701, $"Cannot drop the table '{o.BaseIdentifier.Value}', because it does not exist or you do not have permission.");
                    }
                    tables.Clear();
                    Sql($"DROP TABLE {Translator.Qi(t.Name)}");
                }
                return;
            case TruncateTableStatement tt:
            {
                var t = Table(tt.TableName.BaseIdentifier.Value);
                Sql($"DELETE FROM {Translator.Qi(t.Name)}");
                if (t.Identity != null && !t.Name.StartsWith('#')) Sql($"DELETE FROM sqlite_sequence WHERE name = '{t.Name.Replace("'", "''")}'");
                return;
            }
            case CreateIndexStatement ci:
            {
                var t = Table(ci.OnName.BaseIdentifier.Value);
                string cols = string.Join(", ", ci.Columns.Select(x => Translator.Qi(x.Column.MultiPartIdentifier.Identifiers[^1].Value)));
                // An index that already exists is silently kept here, unlike SQL Server, which
                // fails CREATE INDEX on a duplicate name.
                Sql($"CREATE {(ci.Unique ? "UNIQUE " : "")}INDEX IF NOT EXISTS {Translator.Qi(t.Name + "_" + ci.Name.Value)} ON {Translator.Qi(t.Name)} ({cols})");
                return;
            }
            case ExecuteStatement ex: Exec(ex, env, outs); return;
            case SetIdentityInsertStatement si:
            {
                var t = Table(si.Table.BaseIdentifier.Value);
                // Any number of tables can have IDENTITY_INSERT on at once here, unlike SQL
                // Server, which allows only one table per session and fails on a second.
                if (si.IsOn) IdentityInsert.Add(t.Name); else IdentityInsert.Remove(t.Name);
                return;
            }
            case BeginTransactionStatement:
                if (TranCount++ == 0) Sql("BEGIN");
                return;
            case CommitTransactionStatement:
                if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                if (--TranCount == 0) Sql("COMMIT");
                return;
            case RollbackTransactionStatement:
                if (TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                TranCount = 0;
                Sql("ROLLBACK");
                return;
            case ThrowStatement th:
                if (th.ErrorNumber == null) throw new SqlError((int)LastErrorNumber, LastErrorMessage ?? "");
                // The error number is not checked here, unlike SQL Server, where THROW needs a
                // number of at least 50000.
                throw new SqlError(Convert.ToInt32(Eval(th.ErrorNumber, env, out _)), Tsql.ValueText(Eval(th.Message, env, out _) ?? ""));
            case RaiseErrorStatement re:
                // The message is used as given and further arguments are ignored, unlike SQL
                // Server, which fills printf-style placeholders; severity 10 or less sends nothing
                // here, where SQL Server sends an informational message.
                if (Convert.ToInt32(Eval(re.SecondParameter, env, out _)) > 10)
                    throw new SqlError(50000, Tsql.ValueText(Eval(re.FirstParameter, env, out _) ?? ""));
                return;
            // PRINT sends no message, NOCOUNT still leaves row counts in the results, and ROWCOUNT
            // limits nothing here, unlike SQL Server, which honours all three.
            case PrintStatement: case PredicateSetStatement: case SetCommandStatement: case SetOnOffStatement:
            case SetTransactionIsolationLevelStatement: case UseStatement: case SetRowCountStatement:
                return; // SET NOCOUNT/LANGUAGE/DATEFORMAT/ANSI_*, PRINT, USE: nothing to do here
            default:
                throw new SqlError(40000, $"The SQL Server stand-in does not support {st.GetType().Name}.");
        }
    }

    void Dml((string Sql, List<OutCol>? Ret, TableInfo Table) t, Translator tr, List<Outcome> outs, bool insert)
    {
        using var c = Command(t.Sql, tr);
        if (t.Ret != null) outs.Add(Read(c, t.Ret));
        else outs.Add(new Count(RowCount = c.ExecuteNonQuery()));
        if (insert && t.Table.Identity != null && RowCount > 0)
        {
            using var id = conn.CreateCommand();
            id.CommandText = "SELECT last_insert_rowid()";
            LastIdentity = (long?)id.ExecuteScalar();
        }
    }

    /// <summary>EXEC sp_executesql @sql [, N'@a int, ...', @a = value ...] and EXEC (@sql): a nested batch with its own variables.</summary>
    void Exec(ExecuteStatement ex, Env env, List<Outcome> outs)
    {
        var ent = ex.ExecuteSpecification.ExecutableEntity;
        if (ent is ExecutableStringList sl)
        {
            string sql = string.Concat(sl.Strings.Select(s => Tsql.ValueText(Eval(s, env, out _) ?? "")));
            try { RunBatch(sql, new Env(), outs); }
            catch (Return) { }
            return;
        }
        var pr = ent as ExecutableProcedureReference;
        string? name = pr?.ProcedureReference?.ProcedureReference?.Name?.BaseIdentifier?.Value;
        if (pr == null || !Translator.Eq(name, "sp_executesql"))
            throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
        var ps = pr.Parameters;
        if (ps.Count == 0) throw new SqlError(201, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
        string text = Tsql.ValueText(Eval(ps[0].ParameterValue, env, out _) ?? "");
        var inner = new Env();
        if (ps.Count > 1)
        {
            string decls = Tsql.ValueText(Eval(ps[1].ParameterValue, env, out _) ?? "");
            var names = new List<string>();
            if (decls.Trim().Length > 0)
            {
                var f = new TSql160Parser(true).Parse(new StringReader("DECLARE " + decls), out var errs);
                if (errs.Count > 0) throw new SqlError(102, errs[0].Message);
                foreach (var d in ((TSqlScript)f).Batches[0].Statements.OfType<DeclareVariableStatement>().SelectMany(d => d.Declarations))
                {
                    inner.Vars[d.VariableName.Value] = new Var(TT.FromDataType(d.DataType), null);
                    names.Add(d.VariableName.Value);
                }
            }
            for (int i = 2; i < ps.Count; i++)
            {
                string target = ps[i].Variable?.Name ?? (i - 2 < names.Count ? names[i - 2] : throw new SqlError(8144, "Procedure or function sp_executesql has too many arguments specified."));
                if (!inner.Vars.TryGetValue(target, out var v)) throw new SqlError(8145, $"{target} is not a parameter for procedure sp_executesql.");
                var tr = new Translator(this, env);
                var e = tr.Convert(tr.Scalar(ps[i].ParameterValue, null), v.T, 0, true);
                using var c = Command("SELECT " + e.Sql, tr);
                var r = c.ExecuteScalar();
                v.Value = r is DBNull ? null : r;
            }
        }
        try { RunBatch(text, inner, outs); }
        catch (Return) { }
    }
}
