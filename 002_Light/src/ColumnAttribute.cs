using System;
using System.Data;

namespace Light
{
    /// <summary>
    /// Maps a property or a field to a column. An empty Name is replaced by the member name when
    /// the table is built.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class ColumnAttribute : Attribute
    {
        private string name;
        private DbType dbType;
        private int size;
        private byte precision;
        private byte scale;
        private bool primaryKey;
        private bool autoIncrement;
        private bool concurrency;

        public ColumnAttribute(DbType dbType) : this(null, dbType) { }
        public ColumnAttribute(string name, DbType dbType)
        {
            this.name = name;
            this.dbType = dbType;
        }

        public string Name { get { return name; } set { name = value; } }
        public DbType DBType { get { return dbType; } set { dbType = value; } }
        public int Size { get { return size; } set { size = value; } }
        public byte Precision { get { return precision; } set { precision = value; } }
        public byte Scale { get { return scale; } set { scale = value; } }
        public bool PrimaryKey { get { return primaryKey; } set { primaryKey = value; } }

        /// <summary>
        /// The database sets this column's value on insert (an identity).
        /// </summary>
        public bool AutoIncrement { get { return autoIncrement; } set { autoIncrement = value; } }

        /// <summary>
        /// Updates and deletes also match the row on this column's value.
        /// </summary>
        public bool Concurrency { get { return concurrency; } set { concurrency = value; } }
    }
}
