// SQL Server stand-in, T-SQL engine: translates one T-SQL data statement (a ScriptDom tree) into SQLite SQL,
// tracking the T-SQL type of every expression so that SQL Server's semantics hold: '+' adds or joins,
// text compared with numbers or dates is converted, text comparisons ignore case, decimals keep their
// scale, datetimes are ISO text. T-SQL variables become SQLite parameters (@p0, @p1...).
using System.Globalization;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

/// <summary>A translated expression: SQLite text and T-SQL type.</summary>
internal readonly record struct E(string Sql, TT T);
/// <summary>A result column: name as SQL Server names it, and type.</summary>
internal sealed record OutCol(string Name, TT T);
/// <summary>A translated query: SQLite text and result columns; Sets names the variables of SELECT @v = ...</summary>
internal sealed record Q(string Sql, List<OutCol> Cols, List<string>? Sets = null);

internal sealed record ColInfo(string Name, TT T, bool Identity);
internal sealed record TableInfo(string Name, List<ColInfo> Cols)
{
    public ColInfo? Col(string name) => Cols.FirstOrDefault(c => Translator.Eq(c.Name, name));
    public ColInfo? Identity => Cols.FirstOrDefault(c => c.Identity);
}

/// <summary>A table source in a FROM clause: the name it is referred to by, and its columns.</summary>
sealed record Source(string Name, string Prefix, List<OutCol> Cols, string? Table);

sealed class Scope(Scope? parent)
{
    public Scope? Parent { get; } = parent;
    public List<Source> Sources { get; } = new();
}

internal sealed class Translator(Session session, Env env)
{
    public Dictionary<string, object?> Params { get; } = new();
    readonly Dictionary<string, string> varParams = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, List<OutCol>> ctes = new(StringComparer.OrdinalIgnoreCase);

    public static bool Eq(string? a, string? b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    public static string Qi(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    static string Lit(string s) => "'" + s.Replace("'", "''") + "'";
    static SqlError Err(int n, string m) => new(n, m);
    static SqlError Unsupported(TSqlFragment f) => Err(40000, $"The SQL Server stand-in does not support {f.GetType().Name}.");

    string Param(object? value)
    {
        string n = "@p" + Params.Count;
        Params[n] = value;
        return n;
    }

    string? now;
    /// <summary>GETDATE(): one value for the whole statement, as on SQL Server (tsql_now() in a column default).</summary>
    E Now() => new(inDefault ? "tsql_now()" : now ??= Param(Tsql.Iso(DateTime.Now)), TT.Date);
    bool inDefault;

    Dictionary<string, E>? udfArgs; // a scalar user function's parameters while its RETURN expression is inlined

    E Var(string name)
    {
        if (udfArgs != null && udfArgs.TryGetValue(name, out var arg)) return arg;
        if (!env.Vars.TryGetValue(name, out var v)) throw Err(137, $"Must declare the scalar variable \"{name}\".");
        if (!varParams.TryGetValue(name, out var p)) varParams[name] = p = Param(v.Value);
        return new E(p, v.T);
    }

    // ================= statements =================

    public Q Select(SelectStatement s)
    {
        string with = With(s.WithCtesAndXmlNamespaces);
        var q = Query(s.QueryExpression, null, false);
        return q with { Sql = with + q.Sql };
    }

    string With(WithCtesAndXmlNamespaces? w)
    {
        if (w == null || w.CommonTableExpressions.Count == 0) return "";
        var parts = new List<string>();
        foreach (var cte in w.CommonTableExpressions)
        {
            string name = cte.ExpressionName.Value;
            // the anchor member first, so that a recursive member can refer to the CTE's columns
            var anchor = cte.QueryExpression is BinaryQueryExpression b ? b.FirstQueryExpression : cte.QueryExpression;
            var a = Query(anchor, null, true);
            var names = cte.Columns.Count > 0 ? cte.Columns.Select(c => c.Value).ToList() : a.Cols.Select(c => c.Name).ToList();
            ctes[name] = a.Cols.Select((c, i) => new OutCol(names[i], c.T)).ToList();
            var q = Query(cte.QueryExpression, null, true);
            parts.Add($"{Qi(name)}({string.Join(", ", names.Select(Qi))}) AS ({q.Sql})");
        }
        return "WITH RECURSIVE " + string.Join(", ", parts) + " ";
    }

    public (string Sql, List<OutCol>? Ret, TableInfo Table) Insert(InsertStatement st)
    {
        var spec = st.InsertSpecification;
        if (spec.Target is not NamedTableReference target) throw Unsupported(spec.Target);
        var ti = session.Table(target.SchemaObject.BaseIdentifier.Value);
        bool listed = spec.Columns.Count > 0;
        var cols = listed
            ? spec.Columns.Select(c => ti.Col(c.MultiPartIdentifier.Identifiers[^1].Value)
                ?? throw Err(207, $"Invalid column name '{c.MultiPartIdentifier.Identifiers[^1].Value}'.")).ToList()
            : ti.Cols.Where(c => !c.Identity).ToList();
        if (cols.FirstOrDefault(c => c.Identity) is { } idc && !session.IdentityInsert.Contains(ti.Name))
            throw Err(544, $"Cannot insert explicit value for identity column in table '{ti.Name}' when IDENTITY_INSERT is set to OFF.");
        void CheckCount(int n, bool values)
        {
            if (n == cols.Count) return;
            if (!listed) throw Err(213, "Column name or number of supplied values does not match table definition.");
            if (values) throw n > cols.Count
                ? Err(110, "There are fewer columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.")
                : Err(109, "There are more columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.");
            throw n > cols.Count
                ? Err(121, "The select list for the INSERT statement contains more items than the insert list. The number of SELECT values must match the number of INSERT columns.")
                : Err(120, "The select list for the INSERT statement contains fewer items than the insert list. The number of SELECT values must match the number of INSERT columns.");
        }
        string head = $"INSERT INTO {Qi(ti.Name)} ({string.Join(", ", cols.Select(c => Qi(c.Name)))}) ";
        string body;
        switch (spec.InsertSource)
        {
            case ValuesInsertSource v when v.IsDefaultValues:
                head = $"INSERT INTO {Qi(ti.Name)} "; body = "DEFAULT VALUES"; break;
            case ValuesInsertSource v:
                var rows = new List<string>();
                foreach (var row in v.RowValues)
                {
                    CheckCount(row.ColumnValues.Count, true);
                    rows.Add("(" + string.Join(", ", row.ColumnValues.Select((x, i) => Assign(Scalar(x, new Scope(null)), cols[i].T).Sql)) + ")");
                }
                body = "VALUES " + string.Join(", ", rows);
                break;
            case SelectInsertSource s:
                string with = With(st.WithCtesAndXmlNamespaces);
                var q = Query(s.Select, null, true);
                CheckCount(q.Cols.Count, false);
                var conv = q.Cols.Select((c, i) => Assign(new E(Qi("__c" + i), c.T), cols[i].T).Sql).ToList();
                body = conv.Select((c, i) => c == Qi("__c" + i)).All(x => x)
                    ? with + q.Sql
                    : $"{with}SELECT {string.Join(", ", conv)} FROM ({q.Sql}) AS \"__s\"";
                break;
            default: throw Unsupported(spec.InsertSource);
        }
        var (ret, rcols) = Output(spec.OutputClause, ti);
        return (head + body + ret, rcols, ti);
    }

    public (string Sql, List<OutCol>? Ret, TableInfo Table) Update(UpdateStatement st)
    {
        var spec = st.UpdateSpecification;
        if (spec.TopRowFilter != null) throw Unsupported(spec.TopRowFilter);
        var (ti, alias, sc, from, conds) = DmlTarget(spec.Target, spec.FromClause);
        var sets = new List<string>();
        foreach (var sc0 in spec.SetClauses)
        {
            if (sc0 is not AssignmentSetClause a || a.Column == null || a.Variable != null) throw Unsupported(sc0);
            string cname = a.Column.MultiPartIdentifier.Identifiers[^1].Value;
            var col = ti.Col(cname) ?? throw Err(207, $"Invalid column name '{cname}'.");
            var val = Scalar(a.NewValue, sc);
            if (a.AssignmentKind != AssignmentKind.Equals)
                val = Binary(new E($"{Qi(alias)}.{Qi(col.Name)}", col.T), val, Compound(a.AssignmentKind));
            sets.Add($"{Qi(col.Name)} = {Assign(val, col.T).Sql}");
        }
        if (spec.WhereClause?.SearchCondition is { } w) conds.Add(Bool(w, sc));
        else if (spec.WhereClause != null) throw Unsupported(spec.WhereClause);
        var (ret, rcols) = Output(spec.OutputClause, ti);
        string sql = $"UPDATE {Qi(ti.Name)}{(Eq(alias, ti.Name) ? "" : " AS " + Qi(alias))} SET {string.Join(", ", sets)}"
            + (from.Count > 0 ? " FROM " + string.Join(", ", from) : "")
            + (conds.Count > 0 ? " WHERE " + string.Join(" AND ", conds) : "") + ret;
        return (sql, rcols, ti);
    }

    public (string Sql, List<OutCol>? Ret, TableInfo Table) Delete(DeleteStatement st)
    {
        var spec = st.DeleteSpecification;
        if (spec.TopRowFilter != null) throw Unsupported(spec.TopRowFilter);
        var (ti, alias, sc, from, conds) = DmlTarget(spec.Target, spec.FromClause);
        if (spec.WhereClause?.SearchCondition is { } w) conds.Add(Bool(w, sc));
        else if (spec.WhereClause != null) throw Unsupported(spec.WhereClause);
        string where = conds.Count == 0 ? "" : string.Join(" AND ", conds);
        if (from.Count > 0) // DELETE t FROM t JOIN ...: SQLite's DELETE has no FROM
            where = $"rowid IN (SELECT {Qi(alias)}.rowid FROM {Qi(ti.Name)} AS {Qi(alias)}, {string.Join(", ", from)}{(where == "" ? "" : " WHERE " + where)})";
        var (ret, rcols) = Output(spec.OutputClause, ti);
        string sql = $"DELETE FROM {Qi(ti.Name)}{(Eq(alias, ti.Name) || from.Count > 0 ? "" : " AS " + Qi(alias))}"
            + (where == "" ? "" : " WHERE " + where) + ret;
        return (sql, rcols, ti);
    }

    static BinaryExpressionType Compound(AssignmentKind k) => k switch
    {
        AssignmentKind.AddEquals => BinaryExpressionType.Add, AssignmentKind.SubtractEquals => BinaryExpressionType.Subtract,
        AssignmentKind.MultiplyEquals => BinaryExpressionType.Multiply, AssignmentKind.DivideEquals => BinaryExpressionType.Divide,
        AssignmentKind.ModEquals => BinaryExpressionType.Modulo, AssignmentKind.BitwiseAndEquals => BinaryExpressionType.BitwiseAnd,
        AssignmentKind.BitwiseOrEquals => BinaryExpressionType.BitwiseOr, _ => BinaryExpressionType.BitwiseXor,
    };

    /// <summary>The table an UPDATE/DELETE changes, and the rest of its FROM clause with the target taken out
    /// (SQL Server names the target in FROM; SQLite must not, or it would join the table with itself).</summary>
    (TableInfo, string Alias, Scope, List<string> From, List<string> Conds) DmlTarget(TableReference target, FromClause? fromClause)
    {
        if (target is not NamedTableReference t) throw Unsupported(target);
        string tname = t.SchemaObject.BaseIdentifier.Value;
        var sc = new Scope(null);
        var from = new List<string>();
        var conds = new List<BooleanExpression>();
        var rest = new List<TableReference>();
        NamedTableReference? found = null;
        bool IsTarget(TableReference r) => r is NamedTableReference n
            && (Eq(n.Alias?.Value, tname) || Eq(n.SchemaObject.BaseIdentifier.Value, tname));
        TableReference? Strip(TableReference r) // takes the target out of an inner-join chain
        {
            if (IsTarget(r)) { found = (NamedTableReference)r; return null; }
            if (r is QualifiedJoin j && j.QualifiedJoinType == QualifiedJoinType.Inner && found == null)
            {
                var left = Strip(j.FirstTableReference);
                if (found != null && left == null) { conds.Add(j.SearchCondition); return j.SecondTableReference; }
                if (found != null) { j.FirstTableReference = left; return j; }
            }
            return r;
        }
        foreach (var r in fromClause?.TableReferences ?? (IList<TableReference>)Array.Empty<TableReference>())
            if (found == null) { if (Strip(r) is { } x) rest.Add(x); } else rest.Add(r);
        var ti = session.Table(found?.SchemaObject.BaseIdentifier.Value ?? tname);
        string alias = found?.Alias?.Value ?? ti.Name;
        sc.Sources.Add(new Source(alias, Qi(alias) + ".", ti.Cols.Select(c => new OutCol(c.Name, c.T)).ToList(), ti.Name));
        foreach (var r in rest) from.Add(TableRef(r, sc));
        return (ti, alias, sc, from, conds.Select(c => Bool(c, sc)).ToList());
    }

    /// <summary>OUTPUT inserted.x / deleted.x / constants / variables, as SQLite's RETURNING.</summary>
    (string, List<OutCol>?) Output(OutputClause? o, TableInfo ti)
    {
        if (o == null) return ("", null);
        var sc = new Scope(null);
        var cols = ti.Cols.Select(c => new OutCol(c.Name, c.T)).ToList();
        sc.Sources.Add(new Source("inserted", "", cols, null));
        // Both prefixes point at the same RETURNING columns, so in an UPDATE deleted.x gives the
        // value after the change here, unlike SQL Server, which gives the value before it.
        sc.Sources.Add(new Source("deleted", "", cols, null));
        var items = new List<string>();
        var outs = new List<OutCol>();
        foreach (var el in o.SelectColumns)
        {
            if (el is SelectStarExpression)
            {
                foreach (var c in cols) { items.Add(Qi(c.Name)); outs.Add(c); }
                continue;
            }
            if (el is not SelectScalarExpression s) throw Unsupported(el);
            var e = Scalar(s.Expression, sc);
            items.Add(e.Sql);
            outs.Add(new OutCol(ColName(s), e.T));
        }
        return (" RETURNING " + string.Join(", ", items), outs);
    }

    public string CreateTable(CreateTableStatement st)
    {
        inDefault = true;
        string name = st.SchemaObjectName.BaseIdentifier.Value;
        var def = st.Definition;
        var parts = new List<string>();
        bool hasIdentity = def.ColumnDefinitions.Any(c => c.IdentityOptions != null);
        foreach (var cd in def.ColumnDefinitions)
        {
            if (cd.ComputedColumnExpression != null || cd.DataType == null) throw Unsupported(cd);
            var t = TT.FromDataType(cd.DataType);
            string decl = cd.DataType.Name.BaseIdentifier.Value.ToLowerInvariant()
                + (cd.DataType is ParameterizedDataTypeReference p && p.Parameters.Count > 0 && p.Parameters.All(x => x is IntegerLiteral)
                    ? "(" + string.Join(",", p.Parameters.Select(x => x.Value)) + ")" : "");
            var sb = new System.Text.StringBuilder(Qi(cd.ColumnIdentifier.Value) + " ");
            // An IDENTITY column always becomes SQLite's key here, so its seed and increment are
            // ignored (IDENTITY(100,5) still counts 1, 2, 3...) and it is always unique, unlike
            // SQL Server, where IDENTITY makes no key and starts and steps as declared.
            sb.Append(cd.IdentityOptions != null ? "INTEGER PRIMARY KEY AUTOINCREMENT" : decl);
            // Only NOT NULL, PRIMARY KEY, UNIQUE and DEFAULT are carried over. CHECK and FOREIGN
            // KEY constraints are dropped without an error, unlike SQL Server, which enforces
            // them.
            foreach (var c in cd.Constraints)
                switch (c)
                {
                    case NullableConstraintDefinition n when !n.Nullable: sb.Append(" NOT NULL"); break;
                    case UniqueConstraintDefinition u when cd.IdentityOptions == null: sb.Append(u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE"); break;
                    case DefaultConstraintDefinition d: sb.Append(" DEFAULT (" + Assign(Scalar(d.Expression, new Scope(null)), t).Sql + ")"); break;
                }
            if (cd.DefaultConstraint != null)
                sb.Append(" DEFAULT (" + Assign(Scalar(cd.DefaultConstraint.Expression, new Scope(null)), t).Sql + ")");
            if (t.IsText) sb.Append(" COLLATE NOCASE");
            parts.Add(sb.ToString());
        }
        // Table-level CHECK and FOREIGN KEY constraints are skipped here too, whereas SQL Server
        // enforces them.
        foreach (var c in def.TableConstraints)
            if (c is UniqueConstraintDefinition u && !(u.IsPrimaryKey && hasIdentity))
                parts.Add((u.IsPrimaryKey ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", u.Columns.Select(x => Qi(x.Column.MultiPartIdentifier.Identifiers[^1].Value))) + ")");
        if (Params.Count > 0) throw Err(40000, "A column default cannot use variables.");
        return $"CREATE {(name.StartsWith('#') ? "TEMP " : "")}TABLE {Qi(name)} ({string.Join(", ", parts)})";
    }

    // ================= queries =================

    /// <summary>Translates a query. positional: every result column is named __c0, __c1... in the SQLite text
    /// (for INSERT ... SELECT and CTEs); otherwise by its T-SQL name, so that an outer query can refer to it.</summary>
    public Q Query(QueryExpression qe, Scope? parent, bool positional) => qe switch
    {
        QuerySpecification qs => Spec(qs, parent, positional),
        QueryParenthesisExpression p => Query(p.QueryExpression, parent, positional),
        BinaryQueryExpression b => Compound(b, parent, positional),
        _ => throw Unsupported(qe),
    };

    Q Compound(BinaryQueryExpression b, Scope? parent, bool positional)
    {
        string Member(QueryExpression m, bool pos, out Q q)
        {
            q = Query(m, parent, pos);
            bool wrap = m is QueryParenthesisExpression || (m is QuerySpecification s && (s.TopRowFilter != null || s.OrderByClause != null || s.OffsetClause != null));
            return wrap ? $"SELECT * FROM ({q.Sql})" : q.Sql;
        }
        string l = Member(b.FirstQueryExpression, positional, out var lq), r = Member(b.SecondQueryExpression, true, out var rq);
        if (lq.Cols.Count != rq.Cols.Count)
            throw Err(205, "All queries combined using a UNION, INTERSECT or EXCEPT operator must have an equal number of expressions in their target lists.");
        string op = b.BinaryQueryExpressionType switch
        {
            BinaryQueryExpressionType.Union => b.All ? "UNION ALL" : "UNION",
            BinaryQueryExpressionType.Except => "EXCEPT",
            _ => "INTERSECT",
        };
        var cols = lq.Cols.Select((c, i) => c.T.K == K.Null ? c with { T = rq.Cols[i].T } : c).ToList();
        string sql = $"{l} {op} {r}";
        if (b.OrderByClause != null)
            sql += " ORDER BY " + string.Join(", ", b.OrderByClause.OrderByElements.Select(o =>
            {
                int i = AliasIndex(o.Expression, cols);
                if (i < 0 && o.Expression is IntegerLiteral il) i = int.Parse(il.Value, CultureInfo.InvariantCulture) - 1;
                if (i < 0 || i >= cols.Count) throw Err(104, "ORDER BY items must appear in the select list if the statement contains a UNION, INTERSECT or EXCEPT operator.");
                return $"{i + 1}{(cols[i].T.IsText ? " COLLATE NOCASE" : "")}{(o.SortOrder == SortOrder.Descending ? " DESC" : "")}";
            }));
        return new Q(sql, cols);
    }

    /// <summary>The select-list position an ORDER BY item names: an alias, also written as 'alias'.</summary>
    static int AliasIndex(ScalarExpression e, List<OutCol> cols)
    {
        string? name = e switch
        {
            StringLiteral s => s.Value,
            ColumnReferenceExpression c when c.MultiPartIdentifier?.Identifiers.Count == 1 => c.MultiPartIdentifier.Identifiers[0].Value,
            _ => null,
        };
        return name == null ? -1 : cols.FindIndex(c => Eq(c.Name, name));
    }

    static string ColName(SelectScalarExpression s) =>
        s.ColumnName?.Value ?? (s.Expression is ColumnReferenceExpression c && c.MultiPartIdentifier != null ? c.MultiPartIdentifier.Identifiers[^1].Value : "");

    Q Spec(QuerySpecification q, Scope? parent, bool positional)
    {
        var sc = new Scope(parent);
        string from = q.FromClause == null ? "" : " FROM " + string.Join(", ", q.FromClause.TableReferences.Select(r => TableRef(r, sc)));
        var items = new List<string>();
        var cols = new List<OutCol>();
        List<string>? sets = null;
        void Add(string sql, OutCol c)
        {
            string alias = positional || c.Name == "" ? "__c" + cols.Count : c.Name;
            items.Add($"{sql} AS {Qi(alias)}");
            cols.Add(c);
        }
        foreach (var el in q.SelectElements)
        {
            switch (el)
            {
                case SelectStarExpression star:
                    var srcs = star.Qualifier == null ? sc.Sources
                        : sc.Sources.Where(s => Eq(s.Name, star.Qualifier.Identifiers[^1].Value) || Eq(s.Table, star.Qualifier.Identifiers[^1].Value)).Take(1).ToList();
                    if (srcs.Count == 0) throw Err(star.Qualifier == null ? 263 : 107, star.Qualifier == null
                        ? "Must specify table to select from."
                        : $"The column prefix '{star.Qualifier.Identifiers[^1].Value}' does not match with a table name or alias name used in the query.");
                    foreach (var s in srcs) foreach (var c in s.Cols) Add(s.Prefix + Qi(c.Name), c);
                    break;
                case SelectScalarExpression s:
                    var e = Scalar(s.Expression, sc);
                    Add(e.Sql, new OutCol(ColName(s), e.T));
                    break;
                case SelectSetVariable v:
                    (sets ??= new()).Add(v.Variable.Name);
                    var cur = Var(v.Variable.Name);
                    var val = Scalar(v.Expression, sc);
                    if (v.AssignmentKind != AssignmentKind.Equals) val = Binary(cur, val, Compound(v.AssignmentKind));
                    var conv = cur.T.K == K.Null ? val : Convert(val, cur.T, 0, true, true);
                    Add(conv.Sql, new OutCol(v.Variable.Name, conv.T));
                    break;
                default: throw Unsupported(el);
            }
        }
        if (sets != null && sets.Count != cols.Count)
            throw Err(141, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
        var sb = new System.Text.StringBuilder("SELECT ");
        if (q.UniqueRowFilter == UniqueRowFilter.Distinct) sb.Append("DISTINCT ");
        sb.Append(string.Join(", ", items)).Append(from);
        if (q.WhereClause != null)
            sb.Append(" WHERE ").Append(Bool(q.WhereClause.SearchCondition ?? throw Unsupported(q.WhereClause), sc));
        if (q.GroupByClause != null)
            sb.Append(" GROUP BY ").Append(string.Join(", ", q.GroupByClause.GroupingSpecifications.Select(g =>
                g is ExpressionGroupingSpecification x ? Scalar(x.Expression, sc).Sql : throw Unsupported(g))));
        if (q.HavingClause != null) sb.Append(" HAVING ").Append(Bool(q.HavingClause.SearchCondition, sc));
        if (q.OrderByClause != null)
            sb.Append(" ORDER BY ").Append(string.Join(", ", q.OrderByClause.OrderByElements.Select(o =>
            {
                int i = AliasIndex(o.Expression, cols);
                E e = i >= 0 ? new E((i + 1).ToString(CultureInfo.InvariantCulture), cols[i].T)
                    : o.Expression is IntegerLiteral il ? new E(il.Value, cols[Math.Clamp(int.Parse(il.Value, CultureInfo.InvariantCulture) - 1, 0, cols.Count - 1)].T)
                    : Scalar(o.Expression, sc);
                return e.Sql + (e.T.IsText ? " COLLATE NOCASE" : "") + (o.SortOrder == SortOrder.Descending ? " DESC" : "");
            })));
        if (q.TopRowFilter is { } top)
        {
            if (top.Percent) throw Unsupported(top);
            sb.Append(" LIMIT ").Append(Scalar(top.Expression, new Scope(null)).Sql);
        }
        else if (q.OffsetClause is { } off)
            sb.Append(" LIMIT ").Append(off.FetchExpression == null ? "-1" : Scalar(off.FetchExpression, new Scope(null)).Sql)
              .Append(" OFFSET ").Append(Scalar(off.OffsetExpression, new Scope(null)).Sql);
        return new Q(sb.ToString(), cols, sets);
    }

    string TableRef(TableReference r, Scope sc)
    {
        switch (r)
        {
            case NamedTableReference n:
            {
                string name = n.SchemaObject.BaseIdentifier.Value, alias = n.Alias?.Value ?? name;
                if (n.SchemaObject.SchemaIdentifier == null && ctes.TryGetValue(name, out var cc))
                {
                    sc.Sources.Add(new Source(alias, Qi(alias) + ".", cc, name));
                    return $"{Qi(name)} AS {Qi(alias)}";
                }
                var ti = session.Table(name);
                if (n.Alias == null) alias = ti.Name;
                sc.Sources.Add(new Source(alias, Qi(alias) + ".", ti.Cols.Select(c => new OutCol(c.Name, c.T)).ToList(), ti.Name));
                return $"{Qi(ti.Name)} AS {Qi(alias)}";
            }
            case QueryDerivedTable d:
            {
                string alias = d.Alias?.Value ?? throw Err(102, "A derived table needs an alias.");
                var q = Query(d.QueryExpression, sc.Parent, d.Columns.Count > 0);
                var cols = q.Cols.Select((c, i) => new OutCol(d.Columns.Count > 0 ? d.Columns[i].Value : c.Name == "" ? "__c" + i : c.Name, c.T)).ToList();
                string sql = d.Columns.Count > 0
                    ? $"SELECT {string.Join(", ", cols.Select((c, i) => $"\"__c{i}\" AS {Qi(c.Name)}"))} FROM ({q.Sql})"
                    : q.Sql;
                sc.Sources.Add(new Source(alias, Qi(alias) + ".", cols, null));
                return $"({sql}) AS {Qi(alias)}";
            }
            case QualifiedJoin j:
            {
                string l = TableRef(j.FirstTableReference, sc), rr = TableRef(j.SecondTableReference, sc);
                string kind = j.QualifiedJoinType switch
                {
                    QualifiedJoinType.Inner => "JOIN", QualifiedJoinType.LeftOuter => "LEFT JOIN",
                    QualifiedJoinType.RightOuter => "RIGHT JOIN", _ => "FULL JOIN",
                };
                return $"{l} {kind} {rr} ON {Bool(j.SearchCondition, sc)}";
            }
            case UnqualifiedJoin u when u.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin:
                return $"{TableRef(u.FirstTableReference, sc)} CROSS JOIN {TableRef(u.SecondTableReference, sc)}";
            case JoinParenthesisTableReference p:
                return "(" + TableRef(p.Join, sc) + ")";
            default: throw Unsupported(r);
        }
    }

    E Column(ColumnReferenceExpression c, Scope? sc)
    {
        if (c.ColumnType != ColumnType.Regular || c.MultiPartIdentifier == null) throw Unsupported(c);
        var ids = c.MultiPartIdentifier.Identifiers;
        string col = ids[^1].Value;
        string? qual = ids.Count >= 2 ? ids[^2].Value : null;
        for (var s = sc; s != null; s = s.Parent)
        {
            if (qual != null)
            {
                var src = s.Sources.FirstOrDefault(x => Eq(x.Name, qual)) ?? s.Sources.FirstOrDefault(x => Eq(x.Table, qual));
                if (src == null) continue;
                var oc = src.Cols.FirstOrDefault(x => Eq(x.Name, col)) ?? throw Err(207, $"Invalid column name '{col}'.");
                return new E(src.Prefix + Qi(oc.Name), oc.T);
            }
            var hits = s.Sources.SelectMany(x => x.Cols.Where(y => Eq(y.Name, col)).Select(y => (x, y))).ToList();
            if (hits.Count > 1) throw Err(209, $"Ambiguous column name '{col}'.");
            if (hits.Count == 1) return new E(hits[0].x.Prefix + Qi(hits[0].y.Name), hits[0].y.T);
        }
        if (qual != null) throw Err(4104, $"The multi-part identifier \"{string.Join(".", ids.Select(i => i.Value))}\" could not be bound.");
        throw Err(207, $"Invalid column name '{col}'.");
    }

    // ================= expressions =================

    public E Scalar(ScalarExpression x, Scope? sc)
    {
        switch (x)
        {
            case IntegerLiteral i:
                return long.TryParse(i.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)
                    ? new E(i.Value, l is >= int.MinValue and <= int.MaxValue ? TT.Int : TT.BigInt)
                    : new E(i.Value, TT.Dec(38, 0));
            case NumericLiteral n:
            {
                int dot = n.Value.IndexOf('.'), s = dot < 0 ? 0 : n.Value.Length - dot - 1;
                int p = Math.Max(n.Value.Count(char.IsDigit), 1);
                return new E(n.Value.StartsWith('.') ? "0" + n.Value : n.Value.EndsWith('.') ? n.Value + "0" : n.Value, TT.Dec(Math.Max(p, s), s));
            }
            case RealLiteral r: return new E(r.Value, TT.Float);
            case MoneyLiteral m: return new E(m.Value.TrimStart('$'), TT.Dec(19, 4));
            case StringLiteral s: return new E(Lit(s.Value), new TT(K.Str, Len: s.Value.Length));
            case NullLiteral: return new E("NULL", TT.Null);
            case VariableReference v: return Var(v.Name);
            case GlobalVariableExpression g:
                // @@SPID and @@VERSION are fixed values in this stub, while SQL Server reports the
                // real session id and server version.
                return g.Name.ToUpperInvariant() switch
                {
                    "@@ROWCOUNT" => new E(Param(session.RowCount), TT.Int),
                    "@@IDENTITY" => new E(Param(session.LastIdentity), TT.Dec(38, 0)),
                    "@@ERROR" => new E(Param(session.LastErrorNumber), TT.Int),
                    "@@TRANCOUNT" => new E(Param((long)session.TranCount), TT.Int),
                    "@@SPID" => new E("51", TT.Int),
                    "@@VERSION" => new E(Lit("Microsoft SQL Server (SQLite stand-in)"), TT.Str),
                    "@@DATEFIRST" => new E(Tsql.DateFirst.ToString(CultureInfo.InvariantCulture), TT.Int),
                    _ => throw Err(137, $"Must declare the scalar variable \"{g.Name}\"."),
                };
            case ColumnReferenceExpression c: return Column(c, sc);
            case ParenthesisExpression p: { var e = Scalar(p.Expression, sc); return new E($"({e.Sql})", e.T); }
            case UnaryExpression u:
            {
                var e = Scalar(u.Expression, sc);
                if (e.T.IsText) e = Convert(e, TT.Int, 0, true);
                return u.UnaryExpressionType switch
                {
                    UnaryExpressionType.Negative => new E($"(-{e.Sql})", e.T),
                    UnaryExpressionType.BitwiseNot => new E($"(~{e.Sql})", e.T),
                    _ => e,
                };
            }
            case BinaryExpression b: return Binary(Scalar(b.FirstExpression, sc), Scalar(b.SecondExpression, sc), b.BinaryExpressionType);
            case FunctionCall f: return Function(f, sc);
            case LeftFunctionCall lf: return StrFn("tsql_left", lf.Parameters, sc, 1);
            case RightFunctionCall rf: return StrFn("tsql_right", rf.Parameters, sc, 1);
            case CastCall c: return Convert(Scalar(c.Parameter, sc), TT.FromDataType(c.DataType), 0, true, true);
            case ConvertCall c: return Convert(Scalar(c.Parameter, sc), TT.FromDataType(c.DataType), Style(c.Style), true, true);
            case TryCastCall c: return Convert(Scalar(c.Parameter, sc), TT.FromDataType(c.DataType), 0, true, true);
            case TryConvertCall c: return Convert(Scalar(c.Parameter, sc), TT.FromDataType(c.DataType), Style(c.Style), true, true);
            case SearchedCaseExpression c:
                return Case(c.WhenClauses.Select(w => (Bool(w.WhenExpression, sc), Scalar(w.ThenExpression, sc))).ToList(),
                    c.ElseExpression == null ? null : Scalar(c.ElseExpression, sc));
            case SimpleCaseExpression c:
            {
                var input = Scalar(c.InputExpression, sc);
                return Case(c.WhenClauses.Select(w => (Compare(input, Scalar(w.WhenExpression, sc), "="), Scalar(w.ThenExpression, sc))).ToList(),
                    c.ElseExpression == null ? null : Scalar(c.ElseExpression, sc));
            }
            case IIfCall i: return Case(new() { (Bool(i.Predicate, sc), Scalar(i.ThenExpression, sc)) }, Scalar(i.ElseExpression, sc));
            case CoalesceExpression c:
            {
                var args = c.Expressions.Select(a => Scalar(a, sc)).ToList();
                var t = args.Aggregate(TT.Null, (acc, a) => TT.Higher(acc, a.T));
                return new E($"coalesce({string.Join(", ", args.Select(a => Convert(a, t, 0, true).Sql))})", t);
            }
            case NullIfExpression n:
            {
                var a = Scalar(n.FirstExpression, sc);
                return new E($"(CASE WHEN {Compare(a, Scalar(n.SecondExpression, sc), "=")} THEN NULL ELSE {a.Sql} END)", a.T);
            }
            case ScalarSubquery s:
            {
                var q = Query(s.QueryExpression, sc, false);
                if (q.Cols.Count != 1) throw Err(116, "Only one expression can be specified in the select list when the subquery is not introduced with EXISTS.");
                return new E($"({q.Sql})", q.Cols[0].T);
            }
            case ParameterlessCall p:
                // CURRENT_USER, SESSION_USER, SYSTEM_USER and USER all give the fixed 'dbo' here,
                // while SQL Server gives the name of the connected user or login.
                return p.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp
                    ? Now() : new E("'dbo'", TT.Str);
            default: throw Unsupported(x);
        }
    }

    int Style(ScalarExpression? s) => s == null ? 0
        : System.Convert.ToInt32(session.Eval(s, env, out _) ?? 0L, CultureInfo.InvariantCulture);

    /// <summary>+ - * / % and bitwise operators with SQL Server's typing.</summary>
    public E Binary(E l, E r, BinaryExpressionType op)
    {
        bool textual(E e) => e.T.IsText || e.T.K == K.Null;
        if (op == BinaryExpressionType.Add && textual(l) && textual(r) && (l.T.IsText || r.T.IsText))
            return new E($"({l.Sql} || {r.Sql})", l.T.K == K.Str && r.T.K == K.Str && l.T.Len > 0 && r.T.Len > 0 ? new TT(K.Str, Len: l.T.Len + r.T.Len) : TT.Str);
        if (l.T.K == K.Date || r.T.K == K.Date)
        {
            if (l.T.K == K.Date && r.T.K == K.Date && op == BinaryExpressionType.Subtract)
                return new E($"tsql_adddays('1900-01-01 00:00:00.000', julianday({l.Sql}) - julianday({r.Sql}))", TT.Date);
            var (d, n) = l.T.K == K.Date ? (l, r) : (r, l);
            if (n.T.IsText) n = Convert(n, TT.Date, 0, true);
            if (n.T.K == K.Date) n = new E($"(julianday({n.Sql}) - julianday('1900-01-01'))", TT.Float);
            if (op == BinaryExpressionType.Add || (op == BinaryExpressionType.Subtract && d.Equals(l)))
                return new E($"tsql_adddays({d.Sql}, {(op == BinaryExpressionType.Subtract ? "-" : "")}({n.Sql}))", TT.Date);
            throw Err(8117, $"Operand data type datetime is invalid for {op.ToString().ToLowerInvariant()} operator.");
        }
        if (l.T.IsText && r.T.IsText) throw Err(8117, $"Operand data type nvarchar is invalid for {op.ToString().ToLowerInvariant()} operator.");
        if (l.T.IsText) l = Convert(l, r.T.K == K.Null ? TT.Int : r.T, 0, true);
        if (r.T.IsText) r = Convert(r, l.T.K == K.Null ? TT.Int : l.T, 0, true);
        var t = TT.Arith(l.T, r.T, op);
        bool exact = t.K is K.Int or K.BigInt or K.Bit;
        return op switch
        {
            BinaryExpressionType.Add => new E($"({l.Sql} + {r.Sql})", t),
            BinaryExpressionType.Subtract => new E($"({l.Sql} - {r.Sql})", t),
            BinaryExpressionType.Multiply => new E($"({l.Sql} * {r.Sql})", t),
            BinaryExpressionType.Divide => new E($"tsql_div({l.Sql}, {r.Sql}, {(exact ? 1 : 0)})", t),
            BinaryExpressionType.Modulo => new E($"({l.Sql} % {r.Sql})", t),
            BinaryExpressionType.BitwiseAnd => new E($"({l.Sql} & {r.Sql})", t),
            BinaryExpressionType.BitwiseOr => new E($"({l.Sql} | {r.Sql})", t),
            _ => new E($"(({l.Sql} | {r.Sql}) - ({l.Sql} & {r.Sql}))", t),
        };
    }

    E Case(List<(string Cond, E Val)> whens, E? els)
    {
        var t = whens.Select(w => w.Val.T).Aggregate(els?.T ?? TT.Null, TT.Higher);
        return new E("(CASE" + string.Concat(whens.Select(w => $" WHEN {w.Cond} THEN {Convert(w.Val, t, 0, true).Sql}"))
            + (els is { } e ? $" ELSE {Convert(e, t, 0, true).Sql}" : "") + " END)", t);
    }

    /// <summary>CAST/CONVERT, and every implicit conversion. strict: a bad value is an error (else NULL, for comparisons).
    /// explicit: CAST/CONVERT to a sized string cuts the text to that size.</summary>
    public E Convert(E x, TT to, int style, bool strict, bool @explicit = false)
    {
        if (x.T.K == K.Null) return new E(x.Sql, to);
        string s = x.Sql;
        switch (to.K)
        {
            case K.Str:
                string str = x.T.K switch
                {
                    K.Str or K.Guid => s,
                    K.Int or K.BigInt or K.Bit => $"CAST({s} AS TEXT)",
                    K.Decimal => $"tsql_decstr({s}, {x.T.S})",
                    K.Float => $"tsql_floatstr({s})",
                    _ => $"tsql_datestr({s}, {(style == 0 && x.T.DateOnly ? 23 : style)})",
                };
                return new E(@explicit && to.Len > 0 && (x.T.IsText) ? $"substr({str}, 1, {to.Len})" : str, to);
            case K.Guid: return new E(s, to);
            case K.Int: case K.BigInt:
                return x.T.K switch
                {
                    K.Int or K.BigInt or K.Bit => new E(s, to),
                    K.Decimal or K.Float => new E($"CAST({s} AS INTEGER)", to),
                    K.Date => new E($"CAST(julianday({s}) - julianday('1900-01-01') AS INTEGER)", to),
                    _ => new E(strict ? $"tsql_int({s})" : $"tsql_num({s})", to),
                };
            case K.Decimal:
                return x.T.K switch
                {
                    K.Str or K.Guid => new E(strict ? $"tsql_dec({s}, {to.S})" : $"tsql_num({s})", to),
                    K.Date => throw Err(529, "Explicit conversion from data type datetime to numeric is not allowed."),
                    K.Decimal when x.T.S <= to.S => new E(s, to),
                    _ => new E($"round({s}, {to.S})", to),
                };
            case K.Float:
                return x.T.K switch
                {
                    K.Str or K.Guid => new E(strict ? $"tsql_float({s})" : $"tsql_num({s})", to),
                    K.Date => new E($"(julianday({s}) - julianday('1900-01-01'))", to),
                    _ => new E($"CAST({s} AS REAL)", to),
                };
            case K.Bit:
                return x.T.IsText ? new E($"tsql_bit({s})", to)
                    : new E($"(CASE WHEN {s} IS NULL THEN NULL WHEN {s} <> 0 THEN 1 ELSE 0 END)", to);
            case K.Date:
                string d = x.T.K switch
                {
                    K.Date => s,
                    K.Str or K.Guid => $"tsql_date({s}, {style})",
                    _ => $"tsql_adddays('1900-01-01 00:00:00.000', {s})",
                };
                return new E(to.DateOnly && !x.T.DateOnly ? $"tsql_dateonly({d})" : d, to);
            default: return new E(s, to);
        }
    }

    /// <summary>A value stored into a column or variable of type t.</summary>
    public E Assign(E x, TT t) => x.T.K == t.K && (t.K != K.Decimal || x.T.S <= t.S) && !(t.DateOnly && !x.T.DateOnly) ? x : Convert(x, t, 0, true);

    /// <summary>Brings two operands of a comparison to one type, as SQL Server's implicit conversion does.</summary>
    (E, E) Unify(E l, E r)
    {
        if (l.T.K == r.T.K || l.T.K == K.Null || r.T.K == K.Null || (l.T.IsText && r.T.IsText)) return (l, r);
        if (l.T.K == K.Date) return (l, Convert(r, TT.Date, 0, true));
        if (r.T.K == K.Date) return (Convert(l, TT.Date, 0, true), r);
        if (l.T.IsText) return (Convert(l, r.T, 0, false), r);
        if (r.T.IsText) return (l, Convert(r, l.T, 0, false));
        return (l, r);
    }

    string Compare(E l, E r, string op)
    {
        (l, r) = Unify(l, r);
        return l.T.IsText && r.T.IsText ? $"({l.Sql} {op} {r.Sql} COLLATE NOCASE)" : $"({l.Sql} {op} {r.Sql})";
    }

    public string Bool(BooleanExpression b, Scope? sc)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
                string op = c.ComparisonType switch
                {
                    BooleanComparisonType.Equals => "=", BooleanComparisonType.GreaterThan => ">", BooleanComparisonType.LessThan => "<",
                    BooleanComparisonType.GreaterThanOrEqualTo or BooleanComparisonType.NotLessThan => ">=",
                    BooleanComparisonType.LessThanOrEqualTo or BooleanComparisonType.NotGreaterThan => "<=",
                    _ => "<>",
                };
                return Compare(Scalar(c.FirstExpression, sc), Scalar(c.SecondExpression, sc), op);
            case BooleanBinaryExpression bb:
                return $"({Bool(bb.FirstExpression, sc)} {(bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? "AND" : "OR")} {Bool(bb.SecondExpression, sc)})";
            case BooleanNotExpression n: return $"(NOT {Bool(n.Expression, sc)})";
            case BooleanParenthesisExpression p: return $"({Bool(p.Expression, sc)})";
            case BooleanIsNullExpression n: return $"({Scalar(n.Expression, sc).Sql} IS {(n.IsNot ? "NOT " : "")}NULL)";
            case LikePredicate l:
            {
                var a = ToStr(Scalar(l.FirstExpression, sc));
                var p = ToStr(Scalar(l.SecondExpression, sc));
                string esc = l.EscapeExpression == null ? "" : " ESCAPE " + Scalar(l.EscapeExpression, sc).Sql;
                return $"({a.Sql} {(l.NotDefined ? "NOT " : "")}LIKE {p.Sql}{esc})";
            }
            case InPredicate i:
            {
                var x = Scalar(i.Expression, sc);
                string not = i.NotDefined ? "NOT " : "";
                if (i.Subquery != null)
                {
                    var q = Query(i.Subquery.QueryExpression, sc, false);
                    var (lx, _) = Unify(x, new E("", q.Cols[0].T));
                    return $"({lx.Sql}{(lx.T.IsText && q.Cols[0].T.IsText ? " COLLATE NOCASE" : "")} {not}IN ({q.Sql}))";
                }
                var vals = i.Values.Select(v => Scalar(v, sc)).ToList();
                var t = vals.Aggregate(x.T, (acc, v) => TT.Higher(acc, v.T));
                var cx = Convert(x, t, 0, false);
                var items = vals.Select(v => Convert(v, t, 0, false).Sql);
                return $"({cx.Sql}{(t.IsText ? " COLLATE NOCASE" : "")} {not}IN ({string.Join(", ", items)}))";
            }
            case ExistsPredicate e: return $"EXISTS ({Query(e.Subquery.QueryExpression, sc, false).Sql})";
            case BooleanTernaryExpression t:
            {
                var x = Scalar(t.FirstExpression, sc);
                string between = $"({Compare(x, Scalar(t.SecondExpression, sc), ">=")} AND {Compare(x, Scalar(t.ThirdExpression, sc), "<=")})";
                return t.TernaryExpressionType == BooleanTernaryExpressionType.Between ? between : $"(NOT {between})";
            }
            default: throw Unsupported(b);
        }
    }

    E ToStr(E e) => e.T.IsText ? e : Convert(e, TT.Str, 0, true);
    E ToDate(E e) => e.T.K == K.Date ? e : Convert(e, TT.Date, 0, true);
    E ToNum(E e, TT t) => e.T.IsText ? Convert(e, t, 0, true) : e;

    E StrFn(string fn, IList<ScalarExpression> args, Scope? sc, int nStr)
    {
        var a = args.Select((p, i) => i < nStr ? ToStr(Scalar(p, sc)) : ToNum(Scalar(p, sc), TT.Int)).ToList();
        return new E($"{fn}({string.Join(", ", a.Select(x => x.Sql))})", TT.Str);
    }

    static string PartName(ScalarExpression e) => e switch
    {
        ColumnReferenceExpression c when c.MultiPartIdentifier?.Identifiers.Count == 1 => Lit(c.MultiPartIdentifier.Identifiers[0].Value),
        Literal l => Lit(l.Value),
        _ => throw Err(155, "Invalid datepart."),
    };

    E Function(FunctionCall f, Scope? sc)
    {
        string name = f.FunctionName.Value.ToUpperInvariant();
        if (f.CallTarget is MultiPartIdentifierCallTarget && Session.Functions.TryGetValue(f.FunctionName.Value, out var udf)
            && udf.ReturnType is ScalarFunctionReturnType rt && (udf.StatementList.Statements is [BeginEndBlockStatement blk] ? blk.StatementList.Statements : udf.StatementList.Statements) is [ReturnStatement { Expression: { } body }])
        {
            var saved = udfArgs;
            udfArgs = new(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < udf.Parameters.Count; i++)
            {
                var a = Convert(Scalar(f.Parameters[i], sc), TT.FromDataType(udf.Parameters[i].DataType), 0, true, true);
                udfArgs[udf.Parameters[i].VariableName.Value] = new E($"({a.Sql})", a.T);
            }
            try { return Convert(Scalar(body, null), TT.FromDataType(rt.DataType), 0, true, true); }
            finally { udfArgs = saved; }
        }
        if (f.CallTarget != null)
            throw Err(4121, $"Cannot find either column \"{(f.CallTarget as MultiPartIdentifierCallTarget)?.MultiPartIdentifier.Identifiers[^1].Value}\" or the user-defined function or aggregate \"{f.FunctionName.Value}\", or the name is ambiguous.");
        var ps = f.Parameters;
        E A(int i) => Scalar(ps[i], sc);
        void Need(int min, int max)
        {
            if (ps.Count < min || ps.Count > max)
                throw Err(174, $"The {name.ToLowerInvariant()} function requires {min} argument(s).");
        }
        string distinct = f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "";
        string over = "";
        if (f.OverClause is { } o)
        {
            var parts = new List<string>();
            if (o.Partitions.Count > 0) parts.Add("PARTITION BY " + string.Join(", ", o.Partitions.Select(p => Scalar(p, sc).Sql)));
            if (o.OrderByClause != null)
                parts.Add("ORDER BY " + string.Join(", ", o.OrderByClause.OrderByElements.Select(x =>
                {
                    var e = Scalar(x.Expression, sc);
                    return e.Sql + (e.T.IsText ? " COLLATE NOCASE" : "") + (x.SortOrder == SortOrder.Descending ? " DESC" : "");
                })));
            if (o.WindowFrameClause != null) throw Unsupported(o.WindowFrameClause);
            over = $" OVER ({string.Join(" ", parts)})";
        }
        switch (name)
        {
            case "COUNT": case "COUNT_BIG":
                Need(1, 1);
                string arg = ps[0] is ColumnReferenceExpression { ColumnType: ColumnType.Wildcard } ? "*" : distinct + A(0).Sql;
                return new E($"count({arg}){over}", name == "COUNT" ? TT.Int : TT.BigInt);
            case "SUM": case "AVG": case "MIN": case "MAX":
            {
                Need(1, 1);
                var a = A(0);
                if (name is "SUM" or "AVG" && (a.T.IsText || a.T.K is K.Date or K.Bit))
                    throw Err(8117, $"Operand data type {a.T.SqlName} is invalid for {name.ToLowerInvariant()} operator.");
                var t = name switch
                {
                    "SUM" => a.T.K == K.Decimal ? TT.Dec(38, a.T.S) : a.T,
                    "AVG" => a.T.K == K.Decimal ? TT.Dec(38, Math.Max(6, (int)a.T.S)) : a.T,
                    _ => a.T,
                };
                string sql = $"{name.ToLowerInvariant()}({distinct}{a.Sql}){over}";
                return new E(name == "AVG" && t.K is K.Int or K.BigInt ? $"CAST({sql} AS INTEGER)" : sql, t);
            }
            case "ROW_NUMBER": case "RANK": case "DENSE_RANK":
                return new E($"{name.ToLowerInvariant()}(){over}", TT.BigInt);
            // SYSDATETIME gives the same datetime value as GETDATE here, while SQL Server's
            // SYSDATETIME is datetime2(7), with more fractional digits.
            case "GETDATE": case "SYSDATETIME": case "CURRENT_TIMESTAMP": return Now();
            case "GETUTCDATE": case "SYSUTCDATETIME": return new E("tsql_utcnow()", TT.Date);
            case "NEWID": return new E("tsql_newid()", TT.Guid);
            case "DATEADD":
            {
                Need(3, 3);
                var d = ToDate(A(2));
                return new E($"tsql_dateadd({PartName(ps[0])}, {ToNum(A(1), TT.Int).Sql}, {d.Sql})", d.T);
            }
            case "DATEDIFF": Need(3, 3); return new E($"tsql_datediff({PartName(ps[0])}, {ToDate(A(1)).Sql}, {ToDate(A(2)).Sql})", TT.Int);
            case "DATEPART": Need(2, 2); return new E($"tsql_datepart({PartName(ps[0])}, {ToDate(A(1)).Sql})", TT.Int);
            case "DATENAME": Need(2, 2); return new E($"tsql_datename({PartName(ps[0])}, {ToDate(A(1)).Sql})", TT.Str);
            case "YEAR": case "MONTH": case "DAY":
                Need(1, 1); return new E($"tsql_datepart('{name.ToLowerInvariant()}', {ToDate(A(0)).Sql})", TT.Int);
            case "FORMAT":
            {
                Need(2, 3);
                var v = A(0);
                return new E($"tsql_format({v.Sql}, {ToStr(A(1)).Sql}, {(ps.Count > 2 ? ToStr(A(2)).Sql : "NULL")}, {(v.T.K == K.Date ? 1 : 0)})", TT.Str);
            }
            case "ISNULL":
            {
                Need(2, 2);
                var a = A(0);
                var t = a.T.K == K.Null ? A(1).T : a.T;
                return new E($"ifnull({a.Sql}, {Convert(A(1), t, 0, true).Sql})", t);
            }
            case "SUBSTRING": Need(3, 3); return StrFn("tsql_substring", ps, sc, 1);
            case "LEFT": Need(2, 2); return StrFn("tsql_left", ps, sc, 1);
            case "RIGHT": Need(2, 2); return StrFn("tsql_right", ps, sc, 1);
            case "REPLACE": Need(3, 3); return StrFn("tsql_replace", ps, sc, 3);
            case "UPPER": case "LOWER": Need(1, 1); return StrFn("tsql_" + name.ToLowerInvariant(), ps, sc, 1);
            case "LTRIM": case "RTRIM": case "TRIM": Need(1, 1); return StrFn(name.ToLowerInvariant(), ps, sc, 1);
            case "REPLICATE": Need(2, 2); return StrFn("tsql_replicate", ps, sc, 1);
            case "SPACE": Need(1, 1); return new E($"tsql_replicate(' ', {ToNum(A(0), TT.Int).Sql})", TT.Str);
            case "LEN": Need(1, 1); return new E($"tsql_len({ToStr(A(0)).Sql})", TT.Int);
            // SQLite turns text into its UTF-8 bytes, so DATALENGTH(N'abc') is 3 here, while SQL
            // Server counts two bytes per nvarchar character and gives 6.
            case "DATALENGTH": Need(1, 1); return new E($"(length(CAST({A(0).Sql} AS BLOB)))", TT.Int);
            case "CHARINDEX":
                Need(2, 3);
                return new E($"tsql_charindex({ToStr(A(0)).Sql}, {ToStr(A(1)).Sql}, {(ps.Count > 2 ? ToNum(A(2), TT.Int).Sql : "1")})", TT.Int);
            case "CONCAT":
                return new E($"tsql_concat({string.Join(", ", ps.Select(p => ToStr(Scalar(p, sc)).Sql))})", TT.Str);
            case "ROUND":
            {
                Need(2, 3);
                var a = ToNum(A(0), TT.Float);
                return new E($"tsql_round({a.Sql}, {ToNum(A(1), TT.Int).Sql}, {(ps.Count > 2 ? A(2).Sql : "0")})", a.T);
            }
            case "ABS": { Need(1, 1); var a = ToNum(A(0), TT.Float); return new E($"abs({a.Sql})", a.T); }
            case "FLOOR": case "CEILING":
            {
                Need(1, 1);
                var a = ToNum(A(0), TT.Float);
                return new E($"tsql_{name.ToLowerInvariant()}({a.Sql})", a.T.K == K.Decimal ? TT.Dec(a.T.P, 0) : a.T);
            }
            case "ISDATE": Need(1, 1); return new E($"tsql_isdate({A(0).Sql})", TT.Int);
            case "ISNUMERIC": Need(1, 1); return new E($"tsql_isnumeric({A(0).Sql})", TT.Int);
            case "STR": Need(1, 3); return new E($"tsql_str({ToNum(A(0), TT.Float).Sql}, {(ps.Count > 1 ? A(1).Sql : "NULL")}, {(ps.Count > 2 ? A(2).Sql : "NULL")})", TT.Str);
            case "SCOPE_IDENTITY": return new E(Param(session.LastIdentity), TT.Dec(38, 0));
            case "ERROR_MESSAGE": return new E(Param(session.LastErrorMessage), TT.Str);
            case "ERROR_NUMBER": return new E(Param(session.LastErrorNumber), TT.Int);
            case "DB_NAME": return new E(Param(session.Database), TT.Str);
            // These always give 'sa' here, while SQL Server reports the actual client host, login,
            // database user or application name.
            case "HOST_NAME": case "SUSER_NAME": case "SUSER_SNAME": case "USER_NAME": case "APP_NAME": return new E("'sa'", TT.Str);
            case "OBJECT_ID":
            {
                Need(1, 2);
                string n = (session.Eval(ps[0], env, out _) as string ?? "").Replace("tempdb..", "").Split('.')[^1].Trim('[', ']');
                // Any table that is found gives 1, and the second argument (the object type) is
                // ignored, while SQL Server gives the object's own id and checks the type.
                return new E(Param(session.FindTable(n) == null ? null : 1L), TT.Int);
            }
            default: throw Err(195, $"'{f.FunctionName.Value}' is not a recognized built-in function name.");
        }
    }
}
