// Stand-in for the SqlSugar ORM: a small replacement that does the real work over MariaDB (MySqlConnector).
// This file holds the engine: table metadata from information_schema, reading rows into objects,
// the in-memory query (joins, filters, grouping, ordering) and the rewriting of expression trees
// so that they follow SQL's NULL rules.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MySqlConnector;

namespace SqlSugar
{
    /// <summary>A column of a table as information_schema describes it.</summary>
    internal sealed class Col
    {
        public string Name, Type;
        public bool Key, Identity, Nullable;
        public int Ordinal;
    }

    /// <summary>A table: its real name and its columns in ordinal order.</summary>
    internal sealed class Table
    {
        public string Name;
        public List<Col> Cols = new List<Col>();
        public List<Col> Keys { get { return Cols.Where(c => c.Key).ToList(); } }
        public Col Find(string name) { return Cols.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)); }

        /// <summary>The public read/write properties of t that name a column of this table.</summary>
        public List<KeyValuePair<PropertyInfo, Col>> Map(Type t)
        {
            return t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                .Select(p => new KeyValuePair<PropertyInfo, Col>(p, Find(p.Name))).Where(kv => kv.Value != null).ToList();
        }
    }

    /// <summary>Database access shared by the client's parts.</summary>
    internal static class Db
    {
        static readonly ConcurrentDictionary<string, Table> tables = new ConcurrentDictionary<string, Table>();
        static readonly string[] nonText = { "date", "datetime", "timestamp", "time", "year", "int", "bigint", "smallint",
            "tinyint", "mediumint", "decimal", "numeric", "float", "double", "real", "bit" };

        public static string Q(string name) { return "`" + name.Replace("`", "``") + "`"; }

        public static MySqlConnection Open(string conn)
        {
            var c = new MySqlConnection(conn);
            c.Open();
            return c;
        }

        /// <summary>Columns, keys and auto-increment columns of a table (name matched without regard to case), cached.</summary>
        public static Table Meta(MySqlConnection c, string name)
        {
            // Unlike SqlSugar, which takes the table name, primary keys and identity columns from
            // the entity class and its SugarTable and SugarColumn attributes, this stub uses only
            // the class name. It matches that name to a table without regard to case and reads
            // keys and auto-increment flags from information_schema. The result is cached per
            // connection string and lower-cased name for the life of the process, so later schema
            // changes are not seen.
            return tables.GetOrAdd(c.ConnectionString + "\n" + name.ToLowerInvariant(), _ =>
            {
                var found = new Dictionary<string, Table>();
                using (var cmd = new MySqlCommand("SELECT TABLE_NAME, COLUMN_NAME, COLUMN_KEY, EXTRA, DATA_TYPE, IS_NULLABLE FROM information_schema.COLUMNS " +
                    "WHERE TABLE_SCHEMA = DATABASE() AND LOWER(TABLE_NAME) = LOWER(@t) ORDER BY TABLE_NAME, ORDINAL_POSITION", c))
                {
                    cmd.Parameters.AddWithValue("@t", name);
                    using (var r = cmd.ExecuteReader())
                        while (r.Read())
                        {
                            Table tb;
                            if (!found.TryGetValue(r.GetString(0), out tb)) found[r.GetString(0)] = tb = new Table { Name = r.GetString(0) };
                            tb.Cols.Add(new Col
                            {
                                Name = r.GetString(1), Key = r.GetString(2) == "PRI", Identity = r.GetString(3).Contains("auto_increment"),
                                Type = r.GetString(4).ToLowerInvariant(), Nullable = r.GetString(5) == "YES", Ordinal = tb.Cols.Count
                            });
                        }
                }
                if (found.Count == 0) throw new InvalidOperationException("SqlSugar stand-in: table '" + name + "' not found in database " + c.Database);
                Table exact;
                return found.TryGetValue(name, out exact) ? exact : found.Values.First();
            });
        }

        /// <summary>Reads every row of t's table into new t objects; raws (if given) gets each row's column values.</summary>
        public static List<object> Read(MySqlConnection c, Type t, List<object[]> raws = null)
        {
            var tb = Meta(c, t.Name);
            // Properties are matched to columns by property name alone, without regard to case;
            // SqlSugar's SugarColumn settings such as ColumnName or IsIgnore have no effect here.
            var map = tb.Map(t);
            var list = new List<object>();
            using (var cmd = new MySqlCommand("SELECT " + string.Join(",", tb.Cols.Select(x => Q(x.Name))) + " FROM " + Q(tb.Name), c))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    var vals = new object[tb.Cols.Count];
                    r.GetValues(vals);
                    var o = Activator.CreateInstance(t);
                    foreach (var kv in map) kv.Key.SetValue(o, Sql.To(vals[kv.Value.Ordinal], kv.Key.PropertyType, kv.Value.Type));
                    list.Add(o);
                    if (raws != null) raws.Add(vals);
                }
            return list;
        }

        /// <summary>A value as a parameter for column col: null becomes NULL, and so does a blank string for a date or number column.</summary>
        public static object Val(object v, Col col)
        {
            var s = v as string;
            if (v == null || (s != null && s.Trim().Length == 0 && nonText.Contains(col.Type))) return DBNull.Value;
            return v;
        }

        /// <summary>Runs a statement whose parameters are @p0, @p1, ... taken from args; returns the rows affected.</summary>
        public static int Exec(MySqlConnection c, MySqlTransaction tx, string sql, IList<object> args)
        {
            using (var cmd = new MySqlCommand(sql, c, tx))
            {
                for (int i = 0; i < args.Count; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The rows of t's table that the predicate keeps, each as the column values that identify it:
        /// its primary key, or (no key) all its original values, one entry per distinct row.
        /// </summary>
        public static List<List<KeyValuePair<Col, object>>> Match(MySqlConnection c, Table tb, Type t, LambdaExpression where)
        {
            var raws = new List<object[]>();
            // SqlSugar translates the where-expression into SQL and sends one UPDATE or DELETE to
            // the server. This stub instead reads the whole table and tests each row in memory
            // with the rewritten predicate. It then identifies each hit by its primary key, or by
            // all its column values when the table has none.
            var rows = Read(c, t, raws);
            var test = Rw.Compile(where, null, true).P;
            var keys = tb.Keys;
            var hits = Enumerable.Range(0, rows.Count).Where(i => test(new[] { rows[i] })).Select(i => raws[i]);
            if (keys.Count == 0) hits = hits.GroupBy(r => Sql.Key(r.Select(v => Sql.Key(v) ?? "\0").ToArray())).Select(g => g.First());
            var use = keys.Count > 0 ? keys : tb.Cols;
            return hits.Select(r => use.Select(k => new KeyValuePair<Col, object>(k, r[k.Ordinal])).ToList()).ToList();
        }

        /// <summary>Runs "prefix + condition" once per matched row in one transaction (NULL-safe equality); returns the rows affected.</summary>
        public static int Run(MySqlConnection c, List<List<KeyValuePair<Col, object>>> matches, string prefix, List<object> setArgs)
        {
            int n = 0;
            // Instead of a single statement for the whole set, one statement runs per matched row.
            // Every statement runs inside one transaction, so the returned count is the sum of
            // their affected rows.
            using (var tx = c.BeginTransaction())
            {
                foreach (var m in matches)
                {
                    var args = new List<object>(setArgs);
                    var cond = string.Join(" AND ", m.Select(kv => { args.Add(Val(kv.Value, kv.Key)); return Q(kv.Key.Name) + " <=> @p" + (args.Count - 1); }));
                    n += Exec(c, tx, prefix + " WHERE " + cond, args);
                }
                tx.Commit();
            }
            return n;
        }

        /// <summary>Names (and value expressions) of `new {it.a}`, `new T{a = v}`, `it => it.a == v` or `it => it.a`.</summary>
        public static List<KeyValuePair<string, Expression>> Columns(LambdaExpression lam)
        {
            var body = Rw.Strip(lam.Body);
            var res = new List<KeyValuePair<string, Expression>>();
            if (body is NewExpression ne && ne.Members != null)
                for (int i = 0; i < ne.Members.Count; i++) res.Add(new KeyValuePair<string, Expression>(ne.Members[i].Name, ne.Arguments[i]));
            else if (body is MemberInitExpression mi)
                res.AddRange(mi.Bindings.OfType<MemberAssignment>().Select(b => new KeyValuePair<string, Expression>(b.Member.Name, b.Expression)));
            else if (body is MemberExpression me)
                res.Add(new KeyValuePair<string, Expression>(me.Member.Name, me));
            else
                foreach (var part in Rw.Split(body))
                {
                    var eq = part as BinaryExpression;
                    var left = eq == null ? null : Rw.Strip(eq.Left) as MemberExpression;
                    if (eq == null || eq.NodeType != ExpressionType.Equal || left == null) throw new NotSupportedException("SqlSugar stand-in: columns " + lam);
                    res.Add(new KeyValuePair<string, Expression>(left.Member.Name, eq.Right));
                }
            return res;
        }
    }

    /// <summary>One compiled piece of a lambda over a row (object[] of entities, or of one projected value).</summary>
    internal sealed class Fn
    {
        public Func<object[], object> F;
        public Func<object[], bool> P;
        public int Min, Max;                           // lowest and highest row slot the piece reads (-1: none)
        public Func<object[], object> KeyNew, KeyOld;  // equi-join: value from the table joined now / from the tables before it
    }

    /// <summary>
    /// Rewrites a lambda into one over a row array and gives it SQL's NULL rules: member access or a method call on
    /// null gives null/default, a comparison with a NULL side is false, string equality ignores case and trailing
    /// spaces, string Contains/StartsWith/EndsWith ignore case, `x == null` is IS NULL.
    /// </summary>
    internal sealed class Rw : ExpressionVisitor
    {
        static readonly ParameterExpression Row = Expression.Parameter(typeof(object[]), "row");
        static readonly ExpressionType[] comparisons = { ExpressionType.Equal, ExpressionType.NotEqual, ExpressionType.LessThan,
            ExpressionType.LessThanOrEqual, ExpressionType.GreaterThan, ExpressionType.GreaterThanOrEqual };
        readonly IList<ParameterExpression> ps;
        int min = int.MaxValue, max = -1;

        Rw(LambdaExpression lam) { ps = lam.Parameters; }

        public static Fn Compile(LambdaExpression lam, Expression body = null, bool pred = false)
        {
            var rw = new Rw(lam);
            body = body ?? lam.Body;
            var e = pred ? rw.Visit(body) : body.Type == typeof(object) ? rw.Box(body) : Expression.Convert(rw.Visit(body), typeof(object));
            var fn = new Fn { Min = rw.max < 0 ? -1 : rw.min, Max = rw.max };
            if (pred) fn.P = Expression.Lambda<Func<object[], bool>>(e, Row).Compile();
            else fn.F = Expression.Lambda<Func<object[], object>>(e, Row).Compile();
            return fn;
        }

        public static Expression Strip(Expression e)
        {
            while (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked || e.NodeType == ExpressionType.Quote)
                e = ((UnaryExpression)e).Operand;
            return e;
        }

        /// <summary>The parts of an AND chain.</summary>
        public static IEnumerable<Expression> Split(Expression e)
        {
            return e.NodeType == ExpressionType.AndAlso ? Split(((BinaryExpression)e).Left).Concat(Split(((BinaryExpression)e).Right)) : new[] { e };
        }

        static bool MayBeNull(Expression e) { return !e.Type.IsValueType && !(e is ConstantExpression c && c.Value != null); }

        // target == null ? ifNull : make(target), evaluating target once
        static Expression Guard(Expression target, Func<Expression, Expression> make, Expression ifNull)
        {
            if (!MayBeNull(target)) return make(target);
            var v = Expression.Variable(target.Type);
            return Expression.Block(ifNull.Type, new[] { v }, Expression.Assign(v, target),
                Expression.Condition(Expression.ReferenceEqual(v, Expression.Constant(null)), ifNull, make(v), ifNull.Type));
        }

        /// <summary>The value as object; a value-type member of a missing (null) object boxes to null, not to 0.</summary>
        Expression Box(Expression e)
        {
            while ((e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked)
                && (e.Type == typeof(object) || Nullable.GetUnderlyingType(e.Type) != null))
                e = ((UnaryExpression)e).Operand;
            var m = e as MemberExpression;
            if (m != null && m.Expression != null && m.Type.IsValueType)
                return Guard(Visit(m.Expression), t => Expression.Convert(m.Update(t), typeof(object)), Expression.Constant(null));
            var x = Visit(e);
            return x.Type == typeof(object) ? x : Expression.Convert(x, typeof(object));
        }

        protected override Expression VisitParameter(ParameterExpression p)
        {
            int i = ps.IndexOf(p);
            if (i < 0) return p;
            min = Math.Min(min, i);
            max = Math.Max(max, i);
            return Expression.Convert(Expression.ArrayIndex(Row, Expression.Constant(i)), p.Type);
        }

        protected override Expression VisitMember(MemberExpression m)
        {
            return m.Expression == null ? m : Guard(Visit(m.Expression), t => m.Update(t), Expression.Default(m.Type));
        }

        protected override Expression VisitMethodCall(MethodCallExpression c)
        {
            var mi = c.Method;
            if (mi.DeclaringType == typeof(string) && c.Object != null && c.Arguments.Count == 1 && c.Arguments[0].Type == typeof(string)
                && (mi.Name == "Contains" || mi.Name == "StartsWith" || mi.Name == "EndsWith"))
                return Expression.Call(typeof(Sql).GetMethod("Like"), Visit(c.Object), Visit(c.Arguments[0]), Expression.Constant(mi.Name));
            if (mi.Name == "Contains" && mi.DeclaringType != typeof(string) && c.Arguments.Count == (c.Object == null ? 2 : 1))
            {
                var coll = c.Object ?? c.Arguments[0];
                if (typeof(IEnumerable).IsAssignableFrom(coll.Type) && coll.Type != typeof(string))
                    return Expression.Call(typeof(Sql).GetMethod("In"), Expression.Convert(Visit(coll), typeof(IEnumerable)), Box(c.Arguments[c.Arguments.Count - 1]));
            }
            if (c.Object == null) return base.VisitMethodCall(c);
            var args = Visit(c.Arguments);
            return Guard(Visit(c.Object), t => Expression.Call(t, mi, args), Expression.Default(mi.ReturnType));
        }

        protected override Expression VisitBinary(BinaryExpression b)
        {
            if (!comparisons.Contains(b.NodeType)) return base.VisitBinary(b);
            bool ln = Strip(b.Left) is ConstantExpression lc && lc.Value == null, rn = Strip(b.Right) is ConstantExpression rc && rc.Value == null;
            if (ln || rn)
            {
                var isNull = Expression.ReferenceEqual(Box(ln ? b.Right : b.Left), Expression.Constant(null));
                return b.NodeType == ExpressionType.Equal ? isNull : b.NodeType == ExpressionType.NotEqual ? Expression.Not(isNull) : (Expression)Expression.Constant(false);
            }
            return Expression.Call(typeof(Sql).GetMethod("Cmp"), Expression.Constant(b.NodeType), Box(b.Left), Box(b.Right));
        }

        protected override Expression VisitUnary(UnaryExpression u)
        {
            if (u.NodeType == ExpressionType.Convert && (u.Type == typeof(object) || Nullable.GetUnderlyingType(u.Type) == u.Operand.Type))
            {
                var boxed = Box(u.Operand);
                return u.Type == typeof(object) ? boxed : Expression.Convert(boxed, u.Type);
            }
            return base.VisitUnary(u);
        }
    }

    /// <summary>SQL semantics used by the compiled expressions and by the engine.</summary>
    internal static class Sql
    {
        static bool IsNum(object v)
        {
            return v is int || v is long || v is decimal || v is double || v is float || v is short || v is byte
                || v is uint || v is ulong || v is ushort || v is sbyte || v is Enum || v is bool;
        }

        static decimal? Num(object v)
        {
            if (v is bool) return (bool)v ? 1 : 0;
            if (v is string) { decimal d; return decimal.TryParse(((string)v).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : (decimal?)null; }
            try { return Convert.ToDecimal(v, CultureInfo.InvariantCulture); } catch (OverflowException) { return null; }
        }

        static DateTime? Date(object v)
        {
            if (v is DateTime) return (DateTime)v;
            var s = v as string;
            if (s == null) return null;
            if (s.Trim().Length == 0) return new DateTime(1900, 1, 1);   // SQL Server reads '' as 1900-01-01
            DateTime d;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : (DateTime?)null;
        }

        /// <summary>Compares as SQL would; null when either side is NULL or the values cannot be compared.</summary>
        public static int? Compare(object a, object b)
        {
            if (a == null || b == null || a is DBNull || b is DBNull) return null;
            if (a is string && b is string)
                return string.Compare(((string)a).TrimEnd(' '), ((string)b).TrimEnd(' '), StringComparison.OrdinalIgnoreCase);
            if (a is DateTime || b is DateTime)
            {
                var da = Date(a); var db = Date(b);
                return da == null || db == null ? null : (int?)da.Value.CompareTo(db.Value);
            }
            if ((IsNum(a) || a is string) && (IsNum(b) || b is string))
            {
                var na = Num(a); var nb = Num(b);
                if (na != null && nb != null) return na.Value.CompareTo(nb.Value);
                if (a is double || b is double || a is float || b is float) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
                return null;
            }
            if (a.GetType() == b.GetType() && a is IComparable) return ((IComparable)a).CompareTo(b);
            return a.Equals(b) ? 0 : (int?)null;
        }

        public static bool Cmp(ExpressionType op, object a, object b)
        {
            var c = Compare(a, b);
            if (c == null) return false;
            switch (op)
            {
                case ExpressionType.Equal: return c == 0;
                case ExpressionType.NotEqual: return c != 0;
                case ExpressionType.LessThan: return c < 0;
                case ExpressionType.LessThanOrEqual: return c <= 0;
                case ExpressionType.GreaterThan: return c > 0;
                default: return c >= 0;
            }
        }

        /// <summary>LIKE '%p%' / 'p%' / '%p' without regard to case; NULL on either side is false.</summary>
        public static bool Like(string s, string p, string how)
        {
            if (s == null || p == null) return false;
            if (how == "StartsWith") return s.StartsWith(p, StringComparison.OrdinalIgnoreCase);
            if (how == "EndsWith") return s.TrimEnd(' ').EndsWith(p, StringComparison.OrdinalIgnoreCase);
            return s.IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>value IN (list): SQL equality with any item; NULL is in nothing.</summary>
        public static bool In(IEnumerable list, object v)
        {
            if (list == null || v == null) return false;
            foreach (var x in list) if (Compare(x, v) == 0) return true;
            return false;
        }

        /// <summary>A string that is equal for values SQL finds equal (null for NULL): for hashing joins, grouping and distinct rows.</summary>
        public static string Key(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is string) return "s" + ((string)v).TrimEnd(' ').ToUpperInvariant();
            if (v is DateTime) return "d" + ((DateTime)v).Ticks;
            if (IsNum(v)) { var n = Num(v); return n != null ? "n" + n.Value.ToString("G29", CultureInfo.InvariantCulture) : "f" + Convert.ToDouble(v).ToString("R"); }
            if (v is object[]) return "(" + string.Join("\u0001", (object[])v) + ")";
            var t = v.GetType();
            if (t.IsPrimitive || v is Guid || v is TimeSpan || v is byte[]) return "o" + (v is byte[] ? Convert.ToBase64String((byte[])v) : v.ToString());
            return "(" + string.Join("\u0001", t.GetProperties().Select(p => Key(p.GetValue(v, null)) ?? "\0")) + ")";
        }

        /// <summary>A database value converted to a property type; NULL gives null or the type's default.</summary>
        public static object To(object v, Type t, string dbType = null)
        {
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (v is string && ((string)v).Trim().Length == 0 && u != typeof(string)) v = null;
            if (v == null || v is DBNull) return t.IsValueType && u == t ? Activator.CreateInstance(t) : null;
            if (u.IsInstanceOfType(v)) return v;
            if (u == typeof(string))
            {
                if (v is DateTime) return ((DateTime)v).ToString(dbType == "date" ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                if (v is byte[]) return System.Text.Encoding.UTF8.GetString((byte[])v);
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            if (u == typeof(bool)) return v is string ? ((string)v).Trim() == "1" || ((string)v).Trim().Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(v);
            if (u == typeof(Guid)) return Guid.Parse(v.ToString());
            if (u.IsEnum) return Enum.ToObject(u, Convert.ToInt64(v));
            if (u == typeof(DateTime)) return Date(v) ?? (object)DateTime.MinValue;
            return Convert.ChangeType(v, u, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A query: the entity types, how they are joined, and the steps that follow (where, order, group, select, take),
    /// run in memory over all rows of the tables.
    /// </summary>
    internal sealed class Query
    {
        const int Where = 0, Sort = 1, Group = 2, Select = 3, Take = 4;
        sealed class Op { public int Kind, N; public List<Fn> Parts = new List<Fn>(); public List<bool> Desc = new List<bool>(); }

        readonly string conn;
        readonly Type[] types;
        readonly JoinType[] joins;
        readonly List<Fn>[] on;       // join conditions that apply when table k joins
        readonly List<Op> ops = new List<Op>();

        public Query(string conn, Type[] types, LambdaExpression join)
        {
            this.conn = conn;
            this.types = types;
            joins = new JoinType[types.Length];
            on = types.Select(_ => new List<Fn>()).ToArray();
            if (join == null) return;
            var body = Rw.Strip(join.Body);
            if (body is NewArrayExpression arr)   // new object[]{ JoinType.Left, a.x == b.y, JoinType.Inner, ... }: the k-th condition joins table k
            {
                int k = 0;
                foreach (var item in arr.Expressions.Select(Rw.Strip))
                {
                    if (item.Type == typeof(JoinType))
                        joins[++k] = item is ConstantExpression c ? (JoinType)c.Value : (JoinType)Expression.Lambda(item).Compile().DynamicInvoke();
                    else
                        foreach (var part in Rw.Split(item)) on[Math.Max(k, 1)].Add(Cond(join, part, Math.Max(k, 1)));
                }
            }
            else   // a bool expression: inner joins, each part applies once all tables it reads are joined
                foreach (var part in Rw.Split(body))
                {
                    var f = Cond(join, part, -1);
                    on[Math.Max(f.Max, 0)].Add(f);
                }
        }

        static Fn Cond(LambdaExpression lam, Expression part, int k)
        {
            var f = Rw.Compile(lam, part, true);
            if (k < 0) k = Math.Max(f.Max, 0);
            var b = part as BinaryExpression;
            if (k > 0 && b != null && b.NodeType == ExpressionType.Equal)
            {
                var l = Rw.Compile(lam, Expression.Convert(b.Left, typeof(object))); var r = Rw.Compile(lam, Expression.Convert(b.Right, typeof(object)));
                if (l.Min == k && l.Max == k && r.Min >= 0 && r.Max < k) { f.KeyNew = l.F; f.KeyOld = r.F; }
                else if (r.Min == k && r.Max == k && l.Min >= 0 && l.Max < k) { f.KeyNew = r.F; f.KeyOld = l.F; }
            }
            return f;
        }

        Op Add(int kind)
        {
            var op = new Op { Kind = kind };
            ops.Add(op);
            return op;
        }

        public void AddWhere(LambdaExpression e) { Add(Where).Parts.AddRange(Rw.Split(e.Body).Select(p => Rw.Compile(e, p, true))); }

        public void AddIn(LambdaExpression field, IEnumerable values)
        {
            var f = Rw.Compile(field);
            var list = values.Cast<object>().ToList();
            Add(Where).Parts.Add(new Fn { P = r => Sql.In(list, f.F(r)), Min = f.Min, Max = f.Max });
        }

        public void AddSort(LambdaExpression e, OrderByType type) { AddSort(Rw.Compile(e), type == OrderByType.Desc); }

        /// <summary>"rq desc,ontime desc": properties of the row's (first) type.</summary>
        public void AddSort(Type rowType, string text)
        {
            // SqlSugar pastes an OrderBy string into the SQL ORDER BY clause as written. This stub
            // only understands comma-separated property names of the first entity type, each
            // optionally followed by desc. Any prefix up to the last dot and any brackets or
            // backticks are dropped. A name that is no property throws ArgumentException, so SQL
            // functions or expressions in the text are not supported.
            foreach (var item in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var words = item.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                var name = words[0].Substring(words[0].LastIndexOf('.') + 1).Trim('[', ']', '`');
                var p = rowType.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (p == null) throw new ArgumentException("SqlSugar stand-in: no column " + name + " in " + rowType.Name);
                AddSort(new Fn { F = r => r[0] == null ? null : p.GetValue(r[0], null) }, words.Length > 1 && words[1].Equals("desc", StringComparison.OrdinalIgnoreCase));
            }
        }

        void AddSort(Fn key, bool desc)
        {
            var op = ops.Count > 0 && ops[ops.Count - 1].Kind == Sort ? ops[ops.Count - 1] : Add(Sort);   // OrderBy after OrderBy: then by
            op.Parts.Add(key);
            op.Desc.Add(desc);
        }

        public void AddGroup(LambdaExpression e) { Add(Group).Parts.Add(Rw.Compile(e)); }
        public void AddTake(int n) { Add(Take).N = n; }

        public SugarQueryable<TResult> AddSelect<TResult>(LambdaExpression e)
        {
            Add(Select).Parts.Add(Rw.Compile(e));
            return new SugarQueryable<TResult>(this);
        }

        /// <summary>Runs the query: reads the tables, joins them and applies every step in order.</summary>
        public List<object> Run()
        {
            // SqlSugar sends one SELECT with its joins, WHERE, ORDER BY, GROUP BY and LIMIT to the
            // server. This stub instead reads every row of every table involved and runs each step
            // in memory, in the order the steps were added. The results follow the Sql class's
            // rules for NULL, case and trailing spaces rather than the server's collation, and
            // Take only trims rows after all of them have been read.
            var data = new List<List<object>>();
            using (var c = Db.Open(conn))
                foreach (var t in types) data.Add(Db.Read(c, t));
            // Leading Where steps are applied while joining (not with a right join, which brings rows back).
            int lead = ops.TakeWhile(o => o.Kind == Where || o.Kind == Sort).Count();
            var early = joins.Contains(JoinType.Right) ? new List<Op>() : ops.Take(lead).Where(o => o.Kind == Where).ToList();
            var pushed = early.SelectMany(o => o.Parts).ToList();
            var rows = Join(data, pushed);
            foreach (var op in ops.Where(o => !early.Contains(o)))
            {
                var o = op;
                if (o.Kind == Where) rows = rows.Where(r => o.Parts.All(p => p.P(r))).ToList();
                else if (o.Kind == Select) rows = rows.Select(r => new[] { o.Parts[0].F(r) }).ToList();
                else if (o.Kind == Take) rows = rows.Take(o.N).ToList();
                else if (o.Kind == Group) rows = rows.GroupBy(r => Sql.Key(o.Parts[0].F(r))).Select(g => g.First()).ToList();   // first row of each group
                else
                    rows = rows.Select(r => new KeyValuePair<object[], object[]>(r, o.Parts.Select(p => p.F(r)).ToArray())).ToList()
                        .OrderBy(kv => kv.Value, Comparer<object[]>.Create((x, y) =>
                        {
                            for (int i = 0; i < x.Length; i++)
                            {
                                int c = x[i] == null ? (y[i] == null ? 0 : -1) : y[i] == null ? 1 : Sql.Compare(x[i], y[i]) ?? 0;   // NULLs first
                                if (c != 0) return o.Desc[i] ? -c : c;
                            }
                            return 0;
                        })).Select(kv => kv.Key).ToList();
            }
            return rows.Select(r => r[0]).ToList();
        }

        List<object[]> Join(List<List<object>> data, List<Fn> pushed)
        {
            int n = types.Length;
            Func<object[], int, bool> keep = (t, k) => pushed.All(p => Math.Max(p.Max, 0) != k || p.P(t));
            var rows = new List<object[]>();
            foreach (var x in data[0])
            {
                var t = new object[n];
                t[0] = x;
                if (on[0].All(p => p.P(t)) && keep(t, 0)) rows.Add(t);
            }
            for (int k = 1; k < n; k++)
            {
                var jt = joins[k];
                var hash = on[k].FirstOrDefault(p => p.KeyNew != null);
                var alone = jt == JoinType.Right ? new List<Fn>() : on[k].Where(p => p != hash && p.Min == k && p.Max == k).ToList();
                var rest = on[k].Where(p => p != hash && !alone.Contains(p)).ToList();
                var scratch = new object[n];
                var cand = data[k].Where(x => { scratch[k] = x; return alone.All(p => p.P(scratch)); }).ToList();
                var index = new Dictionary<string, List<int>>();
                if (hash != null)
                    for (int i = 0; i < cand.Count; i++)
                    {
                        scratch[k] = cand[i];
                        var key = Sql.Key(hash.KeyNew(scratch));
                        List<int> l;
                        if (key == null) continue;
                        if (!index.TryGetValue(key, out l)) index[key] = l = new List<int>();
                        l.Add(i);
                    }
                var all = Enumerable.Range(0, cand.Count).ToList();
                var matched = new bool[cand.Count];
                var next = new List<object[]>();
                foreach (var t in rows)
                {
                    List<int> idx = all;
                    // With an equality join condition, only candidates whose Sql.Key matches are
                    // tried; a NULL key on either side matches nothing, as in SQL.
                    if (hash != null) { var key = Sql.Key(hash.KeyOld(t)); if (key == null || !index.TryGetValue(key, out idx)) idx = new List<int>(); }
                    bool any = false;
                    foreach (var i in idx)
                    {
                        t[k] = cand[i];
                        if (!rest.All(p => p.P(t))) continue;
                        next.Add((object[])t.Clone());
                        matched[i] = any = true;
                    }
                    t[k] = null;
                    if (!any && jt == JoinType.Left) next.Add(t);   // the missing side reads as NULLs
                }
                if (jt == JoinType.Right)
                    for (int i = 0; i < cand.Count; i++)
                        if (!matched[i]) { var t = new object[n]; t[k] = cand[i]; next.Add(t); }
                rows = next.Where(t => keep(t, k)).ToList();
            }
            return rows;
        }
    }
}
