using System;
using System.Data;

namespace Light.Model {

	/// <summary>
	/// This class represents a database column, it defines the properties of a column like
	/// Its name, datatype, size, precision, scale, primarykey and identity information.
	/// 
	/// The Write and Read method are used to provide access to property/field data.
	/// </summary>
	public abstract class AbstractColumn : IEquatable<AbstractColumn>
	{

        #region Private fields

        private string name;
        private DbType dbType;
        private int size;
        private byte precision;
        private byte scale;
        private bool primaryKey;
        private bool autoIncrement;
        private bool concurrency;

        #endregion

        #region Properties

        /// <summary>
        /// Returns true if this column's value can be written, i.e.: Can be set to a value
        /// </summary>
        public abstract bool Writeable {get;}

        /// <summary>
        /// Returns true if this column's value can be read
        /// </summary>
        public abstract bool Readable {get;}

        /// <summary>
        /// Returns the type of the property or field behind this column
        /// </summary>
        public abstract Type MemberType {get;}

        #endregion

        #region Abstract methods

        /// <summary>
        ///  Sets this Column's associated value
        /// </summary>
        /// <param name="target">The target object being modified</param>
        /// <param name="value">The Column's new value</param>
        public abstract void Write(object target, object value);

        /// <summary>
        /// Returns the value of this column.
        /// </summary>
        /// <param name="source">The source object being read</param>
        public abstract object Read(object source);
        #endregion

        #region Constructors

        /// <summary>
        /// Shorter constructors chain down with size 0, precision 0, scale 0 and concurrency false
        /// as defaults.
        /// </summary>
        internal AbstractColumn(string name, DbType dbtype, bool primaryKey, bool autoIncr)
            : this(name, dbtype, 0, primaryKey, autoIncr) { }

        internal AbstractColumn(string name, DbType dbtype, int size, bool primaryKey, bool autoIncr)
            : this(name, dbtype, size, 0, 0, primaryKey, autoIncr) { }

        internal AbstractColumn(string name, DbType dbtype, int size, byte precision, byte scale, bool primaryKey, bool autoIncr)
            : this(name, dbtype, size, precision, scale, primaryKey, autoIncr, false) { }

        /// <summary>
        /// All column metadata is fixed here; there are no setters, so a column cannot change after
        /// construction.
        /// </summary>
        internal AbstractColumn(string name, DbType dbtype, int size, byte precision, byte scale, bool primaryKey, bool autoIncr, bool concurrency)
		{
			this.name = name;
			dbType = dbtype;
			this.size = size;
			this.precision = precision;
			this.scale = scale;
			this.primaryKey = primaryKey;
			autoIncrement = autoIncr;
            this.concurrency = concurrency;
        }

        #endregion

        #region Identity tests

        public override bool Equals(object obj)
        {
            if (obj is AbstractColumn)
                return Equals((AbstractColumn)obj);
            else
                return false;
        }

        /// <summary>
        /// Precision, scale and concurrency are not compared, so two columns differing only in
        /// those are equal.
        /// </summary>
        public bool Equals(AbstractColumn other)
        {
            if (other == null)
                return false;
            // Name is compared case-sensitively and must not be null, or this throws.
            return name.Equals(other.name) &&
                   dbType.Equals(other.dbType) &&
                   size.Equals(other.size) &&
                   primaryKey.Equals(other.primaryKey) &&
                   autoIncrement.Equals(other.autoIncrement);
        }

        public override int GetHashCode()
        {
            // Uses the same fields as Equals, keeping equal columns on equal hash codes; a null
            // name throws here too.
            return name.GetHashCode() ^ dbType.GetHashCode() ^ size.GetHashCode() ^ primaryKey.GetHashCode() ^ autoIncrement.GetHashCode();
        }
        #endregion

        #region Properties

        public string Name
        {
            get
            {
                return name;
            }
        }

        public DbType DBType
        {
            get
            {
                return dbType;
            }
        }

        public int Size
        {
            get
            {
                return size;
            }
        }

        public byte Precision
        {
            get
            {
                return precision;
            }
        }

        public byte Scale
        {
            get
            {
                return scale;
            }
        }

        public bool PrimaryKey
        {
            get
            {
                return primaryKey;
            }
        }

        public bool AutoIncrement
        {
            get
            {
                return autoIncrement;
            }
        }

        public bool Concurrency
        {
            get { return this.concurrency; }
        }

        #endregion

    }
}
