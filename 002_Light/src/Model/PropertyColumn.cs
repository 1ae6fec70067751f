/*
 * Binds a column description to a reflected property, reading and writing an entity's value
 * through the property's accessor methods. The constructor chain defaults size, precision and
 * scale to zero and concurrency to false. It passes the identity flag on as the base class's
 * auto-increment flag. The accessors are looked up once, at construction, and they decide both
 * Readable/Writeable and whether Read and Write do anything.
 */
#region Using Directives

using System;
using System.Data;
using System.Reflection;

#endregion

namespace Light.Model {

	class PropertyColumn : AbstractColumn {

        #region Private Fields

        private PropertyInfo property;
        private MethodInfo getter;
        private MethodInfo setter;

        #endregion

		#region Constructors
        internal PropertyColumn(PropertyInfo property, string name, DbType dbtype, bool primaryKey, bool identity)
            : this(property, name, dbtype, 0, primaryKey, identity) { }

        internal PropertyColumn(PropertyInfo property, string name, DbType dbtype, int size, bool primaryKey, bool identity)
            : this(property, name, dbtype, size, 0, 0, primaryKey, identity) { }

        internal PropertyColumn(PropertyInfo property, string name, DbType dbtype, int size, byte precision, byte scale, bool primaryKey, bool identity)
            : this(property, name, dbtype, size, precision, scale, primaryKey, identity, false) { }

        internal PropertyColumn(PropertyInfo property, string name, DbType dbtype, int size, byte precision, byte scale, bool primaryKey, bool identity, bool concurrency)
			: base(name, dbtype,size, precision, scale, primaryKey, identity, concurrency) {
			this.property = property;
            // Passing true also finds non-public accessors; when an accessor is absent, its field
            // stays null.
            this.getter = property.GetGetMethod(true);
            this.setter = property.GetSetMethod(true);
		}
		#endregion

		#region Properties

        public override bool Writeable
        {
            get { return setter != null; }
        }

        public override bool Readable
        {
            get { return getter != null; }
        }

        public override Type MemberType
        {
            get { return property.PropertyType; }
        }
		#endregion

		#region Write / Read

        public override void Write(Object target, Object value)
        {
            // For a property without a setter, Write silently does nothing rather than raising an
            // error.
            if (!Writeable)
                return;
            setter.Invoke(target, new object[] { value });
        }

		public override Object Read(Object source) {
            // Without a getter Read returns null, which a caller cannot tell apart from a property
            // whose value is null.
            if (!Readable)
                return null;
			return getter.Invoke(source, null);
		}
		#endregion
	}
}
