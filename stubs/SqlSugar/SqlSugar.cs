// Stand-in for the SqlSugar ORM: a small replacement that does the real work over MariaDB (MySqlConnector).
// Only the members the site calls are here. Table = entity class name (the generic type), column = property name.
// Queries read the rows of their tables and join, filter, group, order and page in memory (see Engine.cs);
// writes are parameterised SQL.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlSugar
{
    public enum DbType { MySql, SqlServer }
    public enum JoinType { Inner, Left, Right }
    public enum OrderByType { Asc, Desc }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }
        public DbType DbType { get; set; }
        public bool IsAutoCloseConnection { get; set; }
    }

    public class SugarParameter
    {
        public SugarParameter(string name, object value) { ParameterName = name; Value = value; }
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    /// <summary>SQL functions for query expressions (NULL on either side gives false).</summary>
    public static class SqlFunc
    {
        /// <summary>
        /// These compute their result directly, because queries here filter rows in memory;
        /// SqlSugar's own SqlFunc methods exist only to be translated to SQL and throw if called
        /// outside an expression.
        /// </summary>
        public static bool Contains(string thisValue, string parameterValue) { return Sql.Like(thisValue, parameterValue, "Contains"); }
        public static bool StartsWith(string thisValue, string parameterValue) { return Sql.Like(thisValue, parameterValue, "StartsWith"); }
        public static bool Between(object value, object start, object end) { return Sql.Cmp(ExpressionType.GreaterThanOrEqual, value, start) && Sql.Cmp(ExpressionType.LessThanOrEqual, value, end); }
        public static bool IsNullOrEmpty(object thisValue) { return thisValue == null || thisValue is DBNull || thisValue.ToString().TrimEnd(' ').Length == 0; }
    }

    public class SqlSugarClient
    {
        internal readonly string Conn;

        /// <summary>Takes a SQL Server connection string (Data Source, Initial Catalog, User ID, Password) and connects to MariaDB with it.</summary>
        public SqlSugarClient(ConnectionConfig config)
        {
            // config.DbType and IsAutoCloseConnection are never read, so DbType.SqlServer still
            // gives a MariaDB connection; SqlSugar itself picks its database provider from DbType.
            var b = new DbConnectionStringBuilder { ConnectionString = config.ConnectionString };
            Func<string[], string> get = keys => keys.Where(b.ContainsKey).Select(k => Convert.ToString(b[k])).FirstOrDefault();
            var host = (get(new[] { "Data Source", "Server", "Address", "Addr" }) ?? "").Trim();
            var m = new MySqlConnectionStringBuilder();
            if (host.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase)) host = host.Substring(4);
            if (host.Contains(",")) { m.Port = uint.Parse(host.Substring(host.IndexOf(',') + 1).Trim()); host = host.Substring(0, host.IndexOf(',')); }
            if (host.Contains("\\")) host = host.Substring(0, host.IndexOf('\\'));   // named instance
            m.Server = host == "" || host == "." || host == "(local)" ? "localhost" : host;
            m.Database = get(new[] { "Initial Catalog", "Database" });
            m.UserID = get(new[] { "User ID", "UID", "User" });
            m.Password = get(new[] { "Password", "PWD" });
            m.CharacterSet = "utf8mb4";
            m.AllowUserVariables = true;
            m.ConvertZeroDateTime = true;
            Conn = m.ConnectionString;
        }

        public SugarQueryable<T> Queryable<T>() { return new SugarQueryable<T>(new Query(Conn, new[] { typeof(T) }, null)); }
        public SugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, bool>> joinExpression) { return new SugarQueryable<T, T2>(Q(joinExpression)); }
        public SugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, object[]>> joinExpression) { return new SugarQueryable<T, T2>(Q(joinExpression)); }
        public SugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, bool>> joinExpression) { return new SugarQueryable<T, T2, T3>(Q(joinExpression)); }
        public SugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, object[]>> joinExpression) { return new SugarQueryable<T, T2, T3>(Q(joinExpression)); }
        public SugarQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression) { return new SugarQueryable<T, T2, T3, T4>(Q(joinExpression)); }
        public SugarQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(Expression<Func<T, T2, T3, T4, object[]>> joinExpression) { return new SugarQueryable<T, T2, T3, T4>(Q(joinExpression)); }
        public SugarQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression) { return new SugarQueryable<T, T2, T3, T4, T5>(Q(joinExpression)); }
        public SugarQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(Expression<Func<T, T2, T3, T4, T5, object[]>> joinExpression) { return new SugarQueryable<T, T2, T3, T4, T5>(Q(joinExpression)); }
        Query Q(LambdaExpression join) { return new Query(Conn, join.Parameters.Select(p => p.Type).ToArray(), join); }

        public Insertable<T> Insertable<T>(T insertObj) { return new Insertable<T>(Conn, new List<T> { insertObj }); }
        public Insertable<T> Insertable<T>(T[] insertObjs) { return new Insertable<T>(Conn, insertObjs); }
        public Insertable<T> Insertable<T>(List<T> insertObjs) { return new Insertable<T>(Conn, insertObjs); }
        public Updateable<T> Updateable<T>() { return new Updateable<T>(Conn, default(T)); }
        public Updateable<T> Updateable<T>(T updateObj) { return new Updateable<T>(Conn, updateObj); }
        public Deleteable<T> Deleteable<T>() { return new Deleteable<T>(Conn); }
        public AdoProvider Ado { get { return new AdoProvider(Conn); } }
        public DbFirstProvider DbFirst { get { return new DbFirstProvider(Conn); } }
    }

    /// <summary>A query over one entity or over a projected type.</summary>
    public class SugarQueryable<T>
    {
        internal readonly Query Q;
        internal SugarQueryable(Query q) { Q = q; }

        public SugarQueryable<T> Where(Expression<Func<T, bool>> expression) { Q.AddWhere(expression); return this; }
        public SugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public SugarQueryable<T> OrderBy(string orderFileds) { Q.AddSort(typeof(T), orderFileds); return this; }
        public SugarQueryable<T> GroupBy(Expression<Func<T, object>> expression) { Q.AddGroup(expression); return this; }
        public SugarQueryable<T> In<TField>(Expression<Func<T, object>> expression, IEnumerable<TField> inValues) { Q.AddIn(expression, inValues); return this; }
        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression) { return Q.AddSelect<TResult>(expression); }
        public SugarQueryable<T> Take(int num) { Q.AddTake(num); return this; }

        public List<T> ToList() { return Q.Run().Cast<T>().ToList(); }
        /// <summary>
        /// Counts the loaded rows in memory rather than sending SELECT COUNT as SqlSugar does; the
        /// number is the same.
        /// </summary>
        public int Count() { return Q.Run().Count; }
        /// <summary>The first row, or null/default when there is none.</summary>
        public T First() { return ToList().FirstOrDefault(); }
        public T First(Expression<Func<T, bool>> expression) { return Where(expression).First(); }
        /// <summary>Page pageIndex (from 1) of pageSize rows; totalNumber gets the count of all rows.</summary>
        public List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber)
        {
            // Pages after loading every row, where SqlSugar pages in SQL. With pageIndex 3 and
            // pageSize 20, rows 40 to 59 of the full list come back, and a pageIndex below 1 acts
            // as 1.
            var all = ToList();
            totalNumber = all.Count;
            return all.Skip((Math.Max(pageIndex, 1) - 1) * pageSize).Take(pageSize).ToList();
        }
    }

    // Joined queries: each level takes lambdas over its first 1..n entities (parameters map to entities by position).
    public class SugarQueryable<T, T2> : SugarQueryable<T>
    {
        internal SugarQueryable(Query q) : base(q) { }
        public new SugarQueryable<T, T2> Where(Expression<Func<T, bool>> expression) { Q.AddWhere(expression); return this; }
        public SugarQueryable<T, T2> Where(Expression<Func<T, T2, bool>> expression) { Q.AddWhere(expression); return this; }
        public new SugarQueryable<T, T2> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public SugarQueryable<T, T2> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public new SugarQueryable<T, T2> GroupBy(Expression<Func<T, object>> expression) { Q.AddGroup(expression); return this; }
        public SugarQueryable<T, T2> GroupBy(Expression<Func<T, T2, object>> expression) { Q.AddGroup(expression); return this; }
        public new SugarQueryable<T, T2> In<TField>(Expression<Func<T, object>> expression, IEnumerable<TField> inValues) { Q.AddIn(expression, inValues); return this; }
        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) { return Q.AddSelect<TResult>(expression); }
    }

    public class SugarQueryable<T, T2, T3> : SugarQueryable<T, T2>
    {
        internal SugarQueryable(Query q) : base(q) { }
        public new SugarQueryable<T, T2, T3> Where(Expression<Func<T, bool>> expression) { Q.AddWhere(expression); return this; }
        public new SugarQueryable<T, T2, T3> Where(Expression<Func<T, T2, bool>> expression) { Q.AddWhere(expression); return this; }
        public SugarQueryable<T, T2, T3> Where(Expression<Func<T, T2, T3, bool>> expression) { Q.AddWhere(expression); return this; }
        public new SugarQueryable<T, T2, T3> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public new SugarQueryable<T, T2, T3> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public SugarQueryable<T, T2, T3> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public new SugarQueryable<T, T2, T3> GroupBy(Expression<Func<T, object>> expression) { Q.AddGroup(expression); return this; }
        public new SugarQueryable<T, T2, T3> GroupBy(Expression<Func<T, T2, object>> expression) { Q.AddGroup(expression); return this; }
        public SugarQueryable<T, T2, T3> GroupBy(Expression<Func<T, T2, T3, object>> expression) { Q.AddGroup(expression); return this; }
        public new SugarQueryable<T, T2, T3> In<TField>(Expression<Func<T, object>> expression, IEnumerable<TField> inValues) { Q.AddIn(expression, inValues); return this; }
        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) { return Q.AddSelect<TResult>(expression); }
    }

    public class SugarQueryable<T, T2, T3, T4> : SugarQueryable<T, T2, T3>
    {
        internal SugarQueryable(Query q) : base(q) { }
        public new SugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, bool>> expression) { Q.AddWhere(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, T2, bool>> expression) { Q.AddWhere(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, T2, T3, bool>> expression) { Q.AddWhere(expression); return this; }
        public SugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, T2, T3, T4, bool>> expression) { Q.AddWhere(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public new SugarQueryable<T, T2, T3, T4> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public new SugarQueryable<T, T2, T3, T4> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public SugarQueryable<T, T2, T3, T4> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public new SugarQueryable<T, T2, T3, T4> GroupBy(Expression<Func<T, object>> expression) { Q.AddGroup(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4> GroupBy(Expression<Func<T, T2, object>> expression) { Q.AddGroup(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4> GroupBy(Expression<Func<T, T2, T3, object>> expression) { Q.AddGroup(expression); return this; }
        public SugarQueryable<T, T2, T3, T4> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression) { Q.AddGroup(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4> In<TField>(Expression<Func<T, object>> expression, IEnumerable<TField> inValues) { Q.AddIn(expression, inValues); return this; }
        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) { return Q.AddSelect<TResult>(expression); }
    }

    public class SugarQueryable<T, T2, T3, T4, T5> : SugarQueryable<T, T2, T3, T4>
    {
        internal SugarQueryable(Query q) : base(q) { }
        public new SugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, bool>> expression) { Q.AddWhere(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, bool>> expression) { Q.AddWhere(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, T3, bool>> expression) { Q.AddWhere(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, T3, T4, bool>> expression) { Q.AddWhere(expression); return this; }
        public SugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression) { Q.AddWhere(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public new SugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public new SugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public new SugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public SugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc) { Q.AddSort(expression, type); return this; }
        public new SugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, object>> expression) { Q.AddGroup(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, object>> expression) { Q.AddGroup(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, T3, object>> expression) { Q.AddGroup(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression) { Q.AddGroup(expression); return this; }
        public SugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression) { Q.AddGroup(expression); return this; }
        public new SugarQueryable<T, T2, T3, T4, T5> In<TField>(Expression<Func<T, object>> expression, IEnumerable<TField> inValues) { Q.AddIn(expression, inValues); return this; }
        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) { return Q.AddSelect<TResult>(expression); }
    }

    /// <summary>INSERT of one or more entities into the table named after T; auto-increment columns are left to the database.</summary>
    public class Insertable<T>
    {
        readonly string conn;
        readonly IList<T> items;
        internal Insertable(string conn, IList<T> items) { this.conn = conn; this.items = items; }

        public int ExecuteCommand()
        {
            if (items.Count == 0) return 0;
            using (var c = Db.Open(conn))
            {
                var tb = Db.Meta(c, typeof(T).Name);
                var map = tb.Map(typeof(T)).Where(kv => !kv.Value.Identity).ToList();
                var args = new List<object>();
                var rows = items.Select(it => "(" + string.Join(",", map.Select(kv => { args.Add(Db.Val(kv.Key.GetValue(it, null), kv.Value)); return "@p" + (args.Count - 1); })) + ")").ToList();
                return Db.Exec(c, null, "INSERT INTO " + Db.Q(tb.Name) + " (" + string.Join(",", map.Select(kv => Db.Q(kv.Value.Name))) + ") VALUES " + string.Join(",", rows), args);
            }
        }
    }

    /// <summary>
    /// UPDATE of the table named after T: the whole entity by primary key, or the columns given to UpdateColumns,
    /// on the rows WhereColumns (entity values) or Where (a condition tested on every row) chooses.
    /// </summary>
    public class Updateable<T>
    {
        readonly string conn;
        readonly T entity;
        List<KeyValuePair<string, Expression>> columns, whereColumns;
        LambdaExpression setLambda, where;
        internal Updateable(string conn, T entity) { this.conn = conn; this.entity = entity; }

        /// <summary>`it => new {it.a, it.b}` (values from the entity), `it => new T{a = v}` or `it => it.a == v`.</summary>
        public Updateable<T> UpdateColumns(Expression<Func<T, object>> columns) { setLambda = columns; this.columns = Db.Columns(columns); return this; }
        public Updateable<T> WhereColumns(Expression<Func<T, object>> columns) { whereColumns = Db.Columns(columns); return this; }
        public Updateable<T> Where(Expression<Func<T, bool>> expression) { where = expression; return this; }

        public int ExecuteCommand()
        {
            using (var c = Db.Open(conn))
            {
                var tb = Db.Meta(c, typeof(T).Name);
                var sets = columns != null
                    ? columns.Select(kv => new KeyValuePair<Col, object>(Column(tb, kv.Key), Rw.Compile(setLambda, kv.Value).F(new object[] { entity }))).ToList()
                    : tb.Map(typeof(T)).Where(kv => !kv.Value.Identity && !kv.Value.Key).Select(kv => new KeyValuePair<Col, object>(kv.Value, kv.Key.GetValue(entity, null))).ToList();
                if (sets.Count == 0) return 0;
                var args = sets.Select(kv => Db.Val(kv.Value, kv.Key)).ToList();
                var prefix = "UPDATE " + Db.Q(tb.Name) + " SET " + string.Join(",", sets.Select((kv, i) => Db.Q(kv.Key.Name) + "=@p" + i));
                List<List<KeyValuePair<Col, object>>> matches;
                if (where != null) matches = Db.Match(c, tb, typeof(T), where);
                else
                {
                    var keys = whereColumns != null ? whereColumns.Select(kv => Column(tb, kv.Key)).ToList() : tb.Keys;
                    if (keys.Count == 0) throw new InvalidOperationException("SqlSugar stand-in: table " + tb.Name + " has no primary key; use Where or WhereColumns");
                    matches = new List<List<KeyValuePair<Col, object>>> { keys.Select(k => new KeyValuePair<Col, object>(k, Value(k))).ToList() };
                }
                return Db.Run(c, matches, prefix, args);
            }
        }

        static Col Column(Table tb, string name)
        {
            var col = tb.Find(name);
            if (col == null) throw new ArgumentException("SqlSugar stand-in: no column " + name + " in " + tb.Name);
            return col;
        }

        object Value(Col col)
        {
            var p = typeof(T).GetProperties().FirstOrDefault(x => string.Equals(x.Name, col.Name, StringComparison.OrdinalIgnoreCase));
            if (p == null) throw new ArgumentException("SqlSugar stand-in: " + typeof(T).Name + " has no property for " + col.Name);
            return p.GetValue(entity, null);
        }
    }

    /// <summary>DELETE from the table named after T: rows a condition keeps, or rows by primary key.</summary>
    public class Deleteable<T>
    {
        readonly string conn;
        LambdaExpression where;
        object[] keys;
        internal Deleteable(string conn) { this.conn = conn; }

        public Deleteable<T> Where(Expression<Func<T, bool>> expression) { where = expression; return this; }
        public Deleteable<T> In<PkType>(params PkType[] primaryKeyValues) { keys = primaryKeyValues.Cast<object>().ToArray(); return this; }

        public int ExecuteCommand()
        {
            using (var c = Db.Open(conn))
            {
                var tb = Db.Meta(c, typeof(T).Name);
                var prefix = "DELETE FROM " + Db.Q(tb.Name);
                if (where != null) return Db.Run(c, Db.Match(c, tb, typeof(T), where), prefix, new List<object>());
                if (keys == null) throw new InvalidOperationException("SqlSugar stand-in: Deleteable needs Where or In");
                if (tb.Keys.Count != 1) throw new InvalidOperationException("SqlSugar stand-in: In needs one primary key column in " + tb.Name);
                if (keys.Length == 0) return 0;
                return Db.Exec(c, null, prefix + " WHERE " + Db.Q(tb.Keys[0].Name) + " IN (" + string.Join(",", keys.Select((k, i) => "@p" + i)) + ")", keys);
            }
        }
    }

    public class AdoProvider
    {
        readonly string conn;
        internal AdoProvider(string conn) { this.conn = conn; }

        /// <summary>Runs the SQL as it is, except that T-SQL `exec Name @a=@a,@b=@b` becomes `CALL Name(@a,@b)`.</summary>
        public DataTable GetDataTable(string sql, params SugarParameter[] parameters)
        {
            var exec = Regex.Match(sql, @"^\s*exec(?:ute)?\s+([\w.\[\]`]+)\s*(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (exec.Success)
            {
                var name = exec.Groups[1].Value.Replace("[", "").Replace("]", "").Replace("`", "");
                if (name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) name = name.Substring(4);
                var args = exec.Groups[2].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Substring(a.IndexOf('=') + 1).Trim());
                sql = "CALL " + name + "(" + string.Join(",", args) + ")";
            }
            var dt = new DataTable();
            using (var c = Db.Open(conn))
            using (var cmd = new MySqlCommand(sql, c))
            {
                foreach (var p in parameters ?? new SugarParameter[0])
                    cmd.Parameters.AddWithValue(p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName, p.Value ?? DBNull.Value);
                using (var r = cmd.ExecuteReader())
                {
                    for (int i = 0; i < r.FieldCount; i++) dt.Columns.Add(r.GetName(i), r.GetFieldType(i));
                    var vals = new object[r.FieldCount];
                    while (r.Read()) { r.GetValues(vals); dt.Rows.Add(vals); }
                }
            }
            return dt;
        }
    }

    public class DbFirstProvider
    {
        readonly string conn;
        string[] tables = new string[0];
        internal DbFirstProvider(string conn) { this.conn = conn; }

        public DbFirstProvider Where(params string[] tableNames) { tables = tableNames; return this; }

        /// <summary>Writes directoryPath + table + ".cs" for each table: a class with one property per column.</summary>
        public void CreateClassFile(string directoryPath, string nameSpace)
        {
            // Without a call to Where no file is written, because tables starts empty; SqlSugar's
            // DbFirst generates classes for every table when no filter is given.
            using (var c = Db.Open(conn))
                foreach (var name in tables)
                {
                    var tb = Db.Meta(c, name);
                    var s = new StringBuilder();
                    s.Append("using System;\n\nnamespace ").Append(nameSpace).Append("\n{\n    public class ").Append(name)
                     .Append("\n    {\n        public ").Append(name).Append("()\n        {\n        }\n");
                    foreach (var col in tb.Cols)
                    {
                        // Only integer and decimal/float column types get numeric properties here:
                        // bigint becomes int and decimals are always nullable, while every other
                        // type, dates included, becomes string. SqlSugar maps bigint to long and
                        // date columns to DateTime.
                        var t = new[] { "int", "smallint", "tinyint", "mediumint", "bigint" }.Contains(col.Type) ? (col.Nullable ? "int?" : "int")
                            : new[] { "decimal", "numeric", "float", "double", "real" }.Contains(col.Type) ? "decimal?" : "string";
                        s.Append("\n        public ").Append(t).Append(" ").Append(col.Name).Append(" { get; set; }\n");
                    }
                    s.Append("    }\n}\n");
                    var dir = directoryPath.EndsWith("\\") || directoryPath.EndsWith("/") ? directoryPath : directoryPath + Path.DirectorySeparatorChar;
                    File.WriteAllText(dir + name + ".cs", s.ToString(), new UTF8Encoding(false));
                }
        }
    }
}
