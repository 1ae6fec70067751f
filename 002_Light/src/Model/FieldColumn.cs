/*
 * Binds a column description to a reflected field, so that column values are copied straight to
 * and from an entity object's field through FieldInfo. The constructor chain fills an omitted
 * size, precision and scale with zero, and concurrency with false. It then hands everything to the
 * base class, which keeps the column metadata. This class keeps only the FieldInfo.
 */
#region Using Directives

using System.Data;
using System.Reflection;

#endregion

namespace Light.Model
{
    internal class FieldColumn : AbstractColumn
    {
        #region Private Fields

        /// <summary>
        /// The reflected field behind this column; every read, every write and the MemberType query
        /// go through it.
        /// </summary>
        private FieldInfo field;

        #endregion

        #region Constructors

        internal FieldColumn(FieldInfo field, string name, DbType dbtype, bool primaryKey, bool autoIncr)
            : this(field, name, dbtype, 0, primaryKey, autoIncr) { }

        internal FieldColumn(FieldInfo field, string name, DbType dbtype, int size, bool primaryKey, bool autoIncr)
            : this(field, name, dbtype, size, 0, 0, primaryKey, autoIncr) { }

        internal FieldColumn(FieldInfo field, string name, DbType dbtype, int size, byte precision, byte scale, bool primaryKey, bool autoIncr)
            : this(field, name, dbtype, size, precision, scale, primaryKey, autoIncr, false) { }

        internal FieldColumn(FieldInfo field, string name, DbType dbtype, int size, byte precision, byte scale, bool primaryKey, bool autoIncr, bool concurrency)
            : base(name, dbtype, size, precision, scale, primaryKey, autoIncr, concurrency)
        {
            this.field = field;
        }
        #endregion

        #region Properties

        /// <summary>
        /// A field has no accessors that could be missing, so the column reports itself writeable
        /// and readable without any check.
        /// </summary>
        public override bool Writeable
        {
            get { return true; }
        }

        public override bool Readable
        {
            get { return true; }
        }

        public override System.Type MemberType
        {
            get { return field.FieldType; }
        }
        #endregion

        #region Write/Read

        public override void Write(object target, object value)
        {
            field.SetValue(target, value);
        }

        public override object Read(object source)
        {
            return field.GetValue(source);
        }

        #endregion
    }
}
