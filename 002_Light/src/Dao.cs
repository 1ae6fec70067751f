using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Light.Model;

namespace Light
{
    /// <summary>
    /// Reads and writes mapped objects over an open connection. Every value crosses as a
    /// parameter; what differs between databases (quoting, parameter names, the identity just
    /// inserted) is left to the subclasses. Disposing closes the connection.
    /// </summary>
    public abstract class Dao : IDisposable
    {
        #region Private fields

        private static QueueCache cache = new QueueCache(50);
        private IDbConnection connection;

        #endregion

        #region Constructors

        protected Dao(IDbConnection connection)
        {
            this.connection = connection;
        }

        #endregion

        #region Database specifics

        /// <summary>
        /// Quotes a table, schema or column name.
        /// </summary>
        protected abstract string Quote(string name);

        /// <summary>
        /// Gives the name under which a column's value is passed as a parameter.
        /// </summary>
        protected abstract string ParameterName(string name);

        /// <summary>
        /// A statement that selects the identity that the last insert made.
        /// </summary>
        protected abstract string IdentityQuery { get; }

        #endregion

        #region Tables

        /// <summary>
        /// Gets a type's table from the cache, building it when it is not there.
        /// </summary>
        internal static Table GetTable(Type type)
        {
            lock (cache)
            {
                Table table = (Table)cache.Get(type.FullName);
                if (table == null)
                {
                    table = TableFactory.Build(type);
                    cache.Put(type.FullName, table);
                }
                return table;
            }
        }

        private string TableName(Table table)
        {
            if (string.IsNullOrEmpty(table.Schema))
                return Quote(table.Name);
            return Quote(table.Schema) + "." + Quote(table.Name);
        }

        #endregion

        #region Reading

        /// <summary>
        /// Returns the object whose key is id, or null when no row has it.
        /// </summary>
        public T Find<T>(object id) where T : class
        {
            AbstractColumn key = GetTable(typeof(T)).KeyColumns[0];
            Query query = new Query(Quote(key.Name) + " = " + ParameterName(key.Name));
            query.AddParam(ParameterName(key.Name), key.DBType, key.Size, key.Precision, key.Scale, id);
            List<T> list = Select<T>(query);
            return list.Count == 0 ? null : list[0];
        }

        public List<T> Select<T>() where T : class
        {
            return Select<T>(Query.Null);
        }

        /// <summary>
        /// Returns the objects of the rows that the query's where clause picks, in the order of
        /// its order clause; a null query returns every row.
        /// </summary>
        public List<T> Select<T>(Query query) where T : class
        {
            Table table = GetTable(typeof(T));
            IDbCommand command = connection.CreateCommand();
            StringBuilder sql = new StringBuilder("SELECT ");
            for (int i = 0; i < table.Columns.Length; i++)
                sql.Append(i == 0 ? "" : ", ").Append(Quote(table.Columns[i].Name));
            sql.Append(" FROM ").Append(TableName(table));
            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Where))
                    sql.Append(" WHERE ").Append(query.Where);
                if (!string.IsNullOrEmpty(query.Order))
                    sql.Append(" ORDER BY ").Append(query.Order);
                foreach (Parameter p in query.Parameters)
                    AddParameter(command, p);
            }
            command.CommandText = sql.ToString();

            List<T> list = new List<T>();
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    T item = (T)Activator.CreateInstance(typeof(T), true);
                    for (int i = 0; i < table.Columns.Length; i++)
                        table.Columns[i].Write(item, ToMemberType(reader.GetValue(i), table.Columns[i].MemberType));
                    Loaded(item);
                    Fire(table, item, Actions.AfterActivate);
                    list.Add(item);
                }
            }
            return list;
        }

        #endregion

        #region Writing

        /// <summary>
        /// Inserts every readable column but the AutoIncrement one, whose new value is written
        /// back into the object. Returns the rows affected.
        /// </summary>
        public int Insert<T>(T entity)
        {
            Table table = Writeable(typeof(T));
            Fire(table, entity, Actions.BeforeInsert);
            IDbCommand command = connection.CreateCommand();
            StringBuilder columns = new StringBuilder();
            StringBuilder values = new StringBuilder();
            foreach (AbstractColumn column in table.Columns)
            {
                if (column == table.AutoIncrementColumn || !column.Readable)
                    continue;
                string separator = columns.Length == 0 ? "" : ", ";
                columns.Append(separator).Append(Quote(column.Name));
                values.Append(separator).Append(ParameterName(column.Name));
                AddParameter(command, column, entity);
            }
            command.CommandText = "INSERT INTO " + TableName(table) + " (" + columns + ") VALUES (" + values + ")";

            int rows;
            AbstractColumn identity = table.AutoIncrementColumn;
            if (identity == null)
                rows = command.ExecuteNonQuery();
            else
            {
                command.CommandText += "; " + IdentityQuery;
                object value;
                IDataReader reader = command.ExecuteReader();
                try
                {
                    reader.Read();
                    value = reader.GetValue(0);
                }
                finally
                {
                    reader.Close();
                }
                rows = reader.RecordsAffected;
                identity.Write(entity, ToMemberType(value, identity.MemberType));
            }
            Loaded(entity);
            Fire(table, entity, Actions.AfterInsert);
            return rows;
        }

        /// <summary>
        /// Sets the writeable columns that are not keys on the row found by the key and
        /// Concurrency columns. Returns the rows affected.
        /// </summary>
        public int Update<T>(T entity)
        {
            Table table = Writeable(typeof(T));
            Fire(table, entity, Actions.BeforeUpdate);
            IDbCommand command = connection.CreateCommand();
            StringBuilder set = new StringBuilder();
            foreach (AbstractColumn column in table.Columns)
            {
                if (column.PrimaryKey || column == table.AutoIncrementColumn || !column.Writeable || !column.Readable)
                    continue;
                set.Append(set.Length == 0 ? "" : ", ").Append(Quote(column.Name)).Append(" = ").Append(ParameterName(column.Name));
                AddParameter(command, column, entity);
            }
            command.CommandText = "UPDATE " + TableName(table) + " SET " + set + Where(table, command, entity);
            int rows = command.ExecuteNonQuery();
            Loaded(entity);
            Fire(table, entity, Actions.AfterUpdate);
            return rows;
        }

        /// <summary>
        /// Deletes the row found by the key and Concurrency columns. Returns the rows affected.
        /// </summary>
        public int Delete<T>(T entity)
        {
            Table table = Writeable(typeof(T));
            Fire(table, entity, Actions.BeforeDelete);
            IDbCommand command = connection.CreateCommand();
            command.CommandText = "DELETE FROM " + TableName(table) + Where(table, command, entity);
            int rows = command.ExecuteNonQuery();
            Fire(table, entity, Actions.AfterDelete);
            return rows;
        }

        #endregion

        #region Helpers

        private static Table Writeable(Type type)
        {
            Table table = GetTable(type);
            if (table.ReadOnly)
                throw new LightException("Table " + table.Name + " is read-only.");
            return table;
        }

        /// <summary>
        /// Builds the where clause on the key and Concurrency columns, adding the parameters that
        /// the command does not hold yet.
        /// </summary>
        private string Where(Table table, IDbCommand command, object entity)
        {
            StringBuilder where = new StringBuilder();
            foreach (AbstractColumn column in table.Columns)
            {
                if (!column.PrimaryKey && !column.Concurrency)
                    continue;
                where.Append(where.Length == 0 ? " WHERE " : " AND ").Append(Quote(column.Name)).Append(" = ").Append(ParameterName(column.Name));
                if (!command.Parameters.Contains(ParameterName(column.Name)))
                    AddParameter(command, column, entity);
            }
            return where.ToString();
        }

        private static void Fire(Table table, object entity, Actions action)
        {
            foreach (Trigger trigger in table.Triggers)
                trigger.Fire(entity, action);
        }

        private static void Loaded(object entity)
        {
            EntityBase entityBase = entity as EntityBase;
            if (entityBase != null)
                entityBase.TakeSnapshot();
        }

        private void AddParameter(IDbCommand command, AbstractColumn column, object entity)
        {
            Parameter p = new Parameter();
            p.ParameterName = ParameterName(column.Name);
            p.DbType = column.DBType;
            p.Size = column.Size;
            p.Precision = column.Precision;
            p.Scale = column.Scale;
            p.Value = column.Read(entity);
            AddParameter(command, p);
        }

        private static void AddParameter(IDbCommand command, Parameter p)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = p.ParameterName;
            parameter.DbType = p.DbType;
            if (p.Size > 0)
                parameter.Size = p.Size;
            parameter.Precision = p.Precision;
            parameter.Scale = p.Scale;
            parameter.Value = p.Value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// DBNull reads as null, and other values are converted to the member's type.
        /// </summary>
        private static object ToMemberType(object value, Type type)
        {
            if (value == null || value is DBNull)
                return null;
            return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            connection.Close();
        }

        #endregion
    }
}
