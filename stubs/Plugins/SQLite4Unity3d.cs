// Small replacement of the SQLite4Unity3d plugin: the members DataService and the model classes
// use, handing the SQLite work on to sqlite-net-pcl. Table names are the class names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SQLite4Unity3d
{
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1, ReadWrite = 2, Create = 4
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute { }

    /// <summary>Reads the table anew at each enumeration; LINQ does the rest.</summary>
    public class TableQuery<T> : IEnumerable<T> where T : new()
    {
        readonly SQLiteConnection connection;
        internal TableQuery(SQLiteConnection connection) { this.connection = connection; }
        /// <summary>
        /// sqlite-net turns Where and OrderBy into SQL, but here every row is loaded first and LINQ
        /// then filters in memory.
        /// </summary>
        public IEnumerator<T> GetEnumerator() { return connection.Query<T>("select * from " + typeof(T).Name).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SQLiteConnection
    {
        readonly SQLite.SQLiteConnection connection;

        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags)
        {
            connection = new SQLite.SQLiteConnection(databasePath, (SQLite.SQLiteOpenFlags)(int)openFlags);
        }

        public int Execute(string query, params object[] args) { return connection.Execute(query, args); }

        public List<T> Query<T>(string query, params object[] args) where T : new() { return connection.Query<T>(query, args); }

        public TableQuery<T> Table<T>() where T : new() { return new TableQuery<T>(this); }

        public void BeginTransaction() { connection.BeginTransaction(); }

        public void Commit() { connection.Commit(); }

        public void Rollback() { connection.Rollback(); }

        public int DeleteAll<T>() { return connection.Execute("delete from " + typeof(T).Name); }

        /// <summary>Inserts every property but those marked AutoIncrement, as parameters.</summary>
        public int Insert(object obj)
        {
            var columns = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetCustomAttribute<AutoIncrementAttribute>() == null).ToList();
            string sql = "insert into " + obj.GetType().Name + "(" + string.Join(",", columns.Select(p => p.Name)) +
                         ") values (" + string.Join(",", columns.Select(p => "?")) + ")";
            // Unlike sqlite-net, the new row id is not written back into the AutoIncrement
            // property of obj after the insert.
            return connection.Execute(sql, columns.Select(p => p.GetValue(obj)).ToArray());
        }

        public int InsertAll(IEnumerable objects)
        {
            int count = 0;
            connection.RunInTransaction(() => { foreach (var o in objects) count += Insert(o); });
            return count;
        }
    }
}
